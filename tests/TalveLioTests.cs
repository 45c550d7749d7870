/*
 * Tests pooling, attribute and bounds helpers in one test. The nested pool hands out only its
 * preset Element, calling OnDepool or OnRepool on it, and records whatever reaches Cleanup. The
 * test expects an element destroyed after being repooled never reaches Cleanup, while one
 * destroyed while still depooled does.
 */
using System;
using TalveLio;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TalveLioTests
	{
		public class TestPool : MonoBehaviour, IComponentPool
		{
			public IComponentPoolElement CleanedUp;
			public IComponentPoolElement Element;
			public void Cleanup(IComponentPoolElement element) { CleanedUp = element; }
			/// <summary>
			/// Returns the same Element each time, so the test sets Element before every Depool.
			/// </summary>
			public IComponentPoolElement Depool() { Element.OnDepool(this); return Element; }
			public void Repool(IComponentPoolElement element) { element.OnRepool(this); }
		}

		public class PooledThing : AbstractComponentPoolElement<TestPool> { }

		/// <summary>
		/// DisableAttribute finds this by name; returning true reads as disabled.
		/// </summary>
		public static bool NeverDisabled(UnityEngine.Object obj) { return true; }

		[Fact]
		public void J29_PoolAttributesAndBounds()
		{
			Host.Reset();
			TestPool pool = new GameObject().AddComponent<TestPool>();
			PooledThing thing = new GameObject().AddComponent<PooledThing>();
			pool.Element = thing;

			pool.Depool();
			Assert.Same(pool, thing.Pool);
			pool.Repool(thing);
			Assert.Null(thing.Pool);
			GameObject.Destroy(thing.gameObject);
			// One 30 fps frame lets the deferred Destroy take effect before the check.
			Host.Step(1f / 30f);
			Assert.Null(pool.CleanedUp);

			PooledThing lost = new GameObject().AddComponent<PooledThing>();
			pool.Element = lost;
			pool.Depool();
			GameObject.Destroy(lost.gameObject);
			Host.Step(1f / 30f);
			Assert.Same(lost, pool.CleanedUp);

			Assert.Throws<InvalidOperationException>(() => new EnumMaskAttribute(typeof(int)));
			Assert.Equal(typeof(TouchPhaseProbe), new EnumMaskAttribute(typeof(TouchPhaseProbe)).EnumType);

			DisableAttribute disable = new DisableAttribute(typeof(TalveLioTests), "NeverDisabled", true, 2);
			Assert.Equal(2, disable.Indent);
			Assert.True(disable.HideWhenDisabled);
			Assert.True(disable.IsDisabled(null));
			// A name matching no method is expected to read as not disabled.
			Assert.False(new DisableAttribute(typeof(TalveLioTests), "Missing").IsDisabled(null));

			GameObject shown = new GameObject();
			shown.transform.position = new Vector3(3, 4, 0);
			Mesh point = new Mesh();
			point.vertices = new[] { new Vector3(1, 1, 0), new Vector3(1, 1, 0), new Vector3(1, 1, 0) };
			point.triangles = new[] { 0, 1, 2 };
			point.RecalculateBounds();
			shown.AddComponent<MeshFilter>().mesh = point;
			Renderer renderer = shown.AddComponent<MeshRenderer>();
			// All vertices sit at (1,1,0), so the centre is (1,1,0) plus position (3,4,0), giving
			// (4,5,0).
			Assert.Equal(new Vector3(4, 5, 0), renderer.bounds.center);
			Assert.Equal(new Vector3(3, 4, 0), renderer.GetBounds().center);
		}

		public enum TouchPhaseProbe { A, B }
	}
}
