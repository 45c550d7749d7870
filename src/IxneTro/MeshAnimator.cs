/*
 * Plays a MeshAnimationAsset as a flip-book through the MeshFilter on its object, one mesh per frame
 * at the asset's frame rate. The asset is either held or loaded on demand from its resource path.
 * Play, frame and stop callbacks go to Delegate or, while it is null, to the IMeshAnimatorDelegate
 * components on the same object.
 */
using System.Collections;
using UnityEngine;

namespace IxneTro
{

	/// <summary>
	/// Keeps a frame index, playing and complete flags, and a version counter. Play and Play(index)
	/// go through Begin, and Update turns elapsed time into Step calls at the asset's frame rate,
	/// or 30 when that is not positive. Each Step advances, loops or completes, then notifies.
	/// Every change to index or play state outside the plain advance in Step bumps m_Version, which
	/// stops Update's catch-up loop, so a delegate that restarts or jumps from a callback is not
	/// stepped further in that frame. Async animators have no asset until Load fills m_LoadedAsset,
	/// either at once from Resources or after MeshLoader finishes.
	/// </summary>
	public class MeshAnimator : MonoBehaviour
	{

		#region Fields

		[SerializeField] protected MeshAnimationAsset m_AnimationAsset;
		[SerializeField] protected string m_AnimationAssetPath;
		/// <summary>
		/// Extra passes after the first; negative loops forever. With 2, Step wraps twice (count 0
		/// to 1, then 1 to 2) and completes at the end of the third pass.
		/// </summary>
		[SerializeField] protected int m_Loop;

		/// <summary>
		/// An animation set at runtime; while null, the serialized or loaded asset is used.
		/// </summary>
		[System.NonSerialized] protected MeshAnimationAsset m_Animation;
		[System.NonSerialized] protected MeshAnimationAsset m_LoadedAsset;
		/// <summary>
		/// Set once the path has been sent to MeshLoader, so repeated Load calls do not queue it
		/// again; Unload clears it, which also makes a waiting LoadCoroutine end without storing a
		/// result.
		/// </summary>
		[System.NonSerialized] protected bool m_IsLoadRequested;
		[System.NonSerialized] protected MeshFilter m_MeshFilter;
		[System.NonSerialized] protected int m_Index;
		[System.NonSerialized] protected int m_LoopCount;
		[System.NonSerialized] protected float m_Time;
		[System.NonSerialized] protected bool m_IsPlaying;
		[System.NonSerialized] protected bool m_IsComplete;
		[System.NonSerialized] protected int m_Version;

		#endregion

		#region Properties

		public IMeshAnimatorDelegate Delegate { get; set; }

		public MeshAnimationAsset Animation
		{
			get { return m_Animation ? m_Animation : AnimationAsset; }
			set
			{
				m_Animation = value;
				// Setting an animation rewinds to the first mesh and leaves playback stopped,
				// without notifying delegates.
				m_Index = 0;
				m_IsPlaying = false;
				m_IsComplete = false;
				m_Version++;
				Show();
			}
		}

		public MeshAnimationAsset AnimationAsset { get { return IsAsync ? m_LoadedAsset : m_AnimationAsset; } }
		public string AnimationAssetPath { get { return m_AnimationAssetPath; } }
		public bool IsAsync { get { return !string.IsNullOrEmpty(m_AnimationAssetPath); } }
		public bool IsLoaded { get { return !IsAsync || m_LoadedAsset; } }

		public int Loop
		{
			get { return m_Loop; }
			set { m_Loop = value; }
		}

		public bool IsPlaying { get { return m_IsPlaying; } }
		public bool IsComplete { get { return m_IsComplete; } }

		public int CurrentIndex { get { return m_Index; } }
		public int LastIndex
		{
			get
			{
				MeshAnimationAsset animation = Animation;
				// Is 0 for a missing or empty asset, so every clamp keeps the index at 0 in that
				// case.
				return animation && animation.Meshes != null && animation.Meshes.Length > 0 ? animation.Meshes.Length - 1 : 0;
			}
		}
		public int CurrentFrame { get { return CurrentIndex; } }
		public int LastFrame { get { return LastIndex; } }

		protected MeshFilter MeshFilter
		{
			get
			{
				m_MeshFilter = m_MeshFilter ?? GetComponent<MeshFilter>();
				return m_MeshFilter;
			}
		}

		#endregion

		#region Playback

		public void Play()
		{
			// A running play is not restarted, and a completed one starts again from 0; otherwise
			// play resumes at the current index, for example after Stop().
			if (m_IsPlaying) {
				return;
			}
			if (m_IsComplete) {
				m_Index = 0;
			}
			Begin();
		}

		public void Play(int index)
		{
			// Out-of-range indices are clamped: with 10 meshes, Play(15) starts at 9 and Play(-1)
			// at 0.
			m_Index = Mathf.Clamp(index, 0, LastIndex);
			Begin();
		}

		public void Stop()
		{
			m_IsPlaying = false;
			// Index and IsComplete are left as they are, so a later Play() resumes from here.
			m_Version++;
			NotifyStop();
		}

		public void Stop(int index)
		{
			m_Index = Mathf.Clamp(index, 0, LastIndex);
			m_IsPlaying = false;
			// Stopping on the last index counts as complete, so the next Play() starts again from
			// 0.
			m_IsComplete = m_Index == LastIndex;
			m_Version++;
			Show();
			NotifyStop();
		}

		public void Jump(int index)
		{
			m_Index = Mathf.Clamp(index, 0, LastIndex);
			m_IsPlaying = false;
			m_IsComplete = false;
			m_Version++;
			Show();
		}

		protected void Begin()
		{
			m_IsPlaying = true;
			m_IsComplete = false;
			m_LoopCount = 0;
			m_Time = 0f;
			m_Version++;
			Show();
			// Only a play callback is raised; the starting frame gets no frame callback, so
			// delegates first see a frame at the first Step.
			NotifyPlay();
		}

		protected void Step()
		{
			if (m_Index < LastIndex) {
				m_Index++;
			}
			else if (m_Loop < 0 || m_LoopCount < m_Loop) {
				// Infinite loops (negative) never count passes; finite ones count each wrap back
				// to 0.
				m_LoopCount += m_Loop < 0 ? 0 : 1;
				m_Index = 0;
			}
			else {
				// Completion raises only a stop callback, never a frame callback for the final
				// state.
				m_IsPlaying = false;
				m_IsComplete = true;
				m_Version++;
				NotifyStop();
				return;
			}
			Show();
			NotifyFrame();
		}

		protected void Show()
		{
			MeshAnimationAsset animation = Animation;
			if (MeshFilter) {
				// A missing asset or an index past the mesh list clears the mesh, which is what an
				// async animator shows before its asset has loaded.
				MeshFilter.mesh = animation && animation.Meshes != null && m_Index < animation.Meshes.Length ? animation.Meshes[m_Index] : null;
			}
		}

		#endregion

		#region Loading

		public Coroutine Load()
		{
			return Load(0);
		}

		public Coroutine Load(int priority)
		{
			// Non-async or already loaded animators return null; without a MeshLoader instance the
			// asset is loaded synchronously from Resources.
			if (IsLoaded) {
				return null;
			}
			MeshLoader loader = MeshLoader.Instance;
			if (!loader) {
				m_LoadedAsset = Resources.Load<MeshAnimationAsset>(m_AnimationAssetPath);
				Show();
				return null;
			}
			if (!m_IsLoadRequested) {
				m_IsLoadRequested = true;
				loader.Load(m_AnimationAssetPath, priority);
			}
			// Each call starts its own coroutine, all waiting on the same single request.
			return StartCoroutine(LoadCoroutine(loader));
		}

		public void Unload()
		{
			if (!IsAsync) {
				return;
			}
			if (m_IsLoadRequested && MeshLoader.Instance) {
				MeshLoader.Instance.Unload(m_AnimationAssetPath);
			}
			m_IsLoadRequested = false;
			m_LoadedAsset = null;
			Show();
		}

		protected IEnumerator LoadCoroutine(MeshLoader loader)
		{
			// Waiting ends early if Unload cleared the request or the loader was destroyed, and
			// only a request that is still active stores what the loader found.
			while (m_IsLoadRequested && loader && loader.IsLoading(m_AnimationAssetPath)) {
				yield return null;
			}
			if (m_IsLoadRequested && loader) {
				m_LoadedAsset = loader.Find(m_AnimationAssetPath);
				Show();
			}
		}

		#endregion

		#region Delegate

		protected IMeshAnimatorDelegate[] FindDelegates()
		{
			// An explicit Delegate replaces the object's components entirely; the components are
			// looked up again on every notification.
			return Delegate != null ? new IMeshAnimatorDelegate[] { Delegate } : GetComponents<IMeshAnimatorDelegate>();
		}

		protected void NotifyPlay()
		{
			foreach (IMeshAnimatorDelegate target in FindDelegates()) {
				target.OnMeshAnimatorPlay(this);
			}
		}

		protected void NotifyFrame()
		{
			foreach (IMeshAnimatorDelegate target in FindDelegates()) {
				target.OnMeshAnimatorFrame(this);
			}
		}

		protected void NotifyStop()
		{
			foreach (IMeshAnimatorDelegate target in FindDelegates()) {
				target.OnMeshAnimatorStop(this);
			}
		}

		#endregion

		#region MonoBehaviour

		protected void Awake()
		{
			if (Animation) {
				Show();
			}
		}

		protected void Update()
		{
			if (!m_IsPlaying) {
				return;
			}
			MeshAnimationAsset animation = Animation;
			// Example: at 24 fps each frame lasts about 0.0417 s, so a 0.1 s delta runs two Steps
			// and carries about 0.0167 s over.
			float duration = 1f / (animation && animation.FrameRate > 0 ? animation.FrameRate : 30);
			int version = m_Version;
			m_Time += Time.deltaTime;
			// The loop ends early when a Step completes playback or when a delegate callback bumps
			// m_Version.
			while (m_IsPlaying && version == m_Version && m_Time >= duration) {
				m_Time -= duration;
				Step();
			}
		}

		#endregion

	}

}
