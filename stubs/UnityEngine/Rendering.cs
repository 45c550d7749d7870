// Stand-in for the Unity engine's rendering: renderers with world bounds and visibility, meshes, materials and shader globals.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		internal static readonly List<Renderer> s_All = new List<Renderer>();

		private bool m_Enabled = true;
		private Material m_Material;
		private bool m_OwnsMaterial;
		private readonly MaterialPropertyBlock m_Block = new MaterialPropertyBlock();

		public Renderer()
		{
			s_All.Add(this);
		}

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		// Set by the visibility step after LateUpdate; a clone starts unseen.
		[field: System.NonSerialized]
		public bool isVisible { get; internal set; }

		// The world box of the MeshFilter's mesh, or a zero-size box at the object's position.
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh mesh = filter != null ? filter.sharedMesh : null;
				if (mesh == null) return new Bounds(transform.position, Vector3.zero);
				return EngineServices.WorldBox(transform, mesh.bounds.center, mesh.bounds.size);
			}
		}

		public Material sharedMaterial
		{
			get { return m_Material; }
			set { m_Material = value; m_OwnsMaterial = false; }
		}

		// The renderer's own copy, made on first use.
		public Material material
		{
			get
			{
				if (!m_OwnsMaterial)
				{
					m_Material = m_Material != null ? new Material(m_Material) : new Material((Shader)null);
					m_Material.name += " (Instance)";
					m_OwnsMaterial = true;
				}
				return m_Material;
			}
			set { sharedMaterial = value; }
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			m_Block.CopyFrom(properties);
		}

		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			dest.CopyFrom(m_Block);
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		// The stand-in shares the mesh instead of copying it.
		public Mesh mesh
		{
			get { return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public class Mesh : Object
	{
		private Vector3[] m_Vertices = new Vector3[0];
		private Color[] m_Colors = new Color[0];

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; RecalculateBounds(); }
		}

		// Stored only: nothing is drawn.
		public int[] triangles { get; set; }

		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = value != null ? (Color[])value.Clone() : new Color[0]; }
		}

		public Bounds bounds { get; set; }

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Vector3 lo = m_Vertices[0], hi = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				lo = Vector3.Min(lo, v);
				hi = Vector3.Max(hi, v);
			}
			bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
		}

		/// <summary>
		/// Unity's Optimize reorders the mesh's vertex and index data for rendering. In this stub
		/// it does nothing.
		/// </summary>
		public void Optimize()
		{
		}
	}

	public class Shader : Object
	{
		private static readonly ShaderValues s_Globals = new ShaderValues();

		public static int globalMaximumLOD { get; set; } = int.MaxValue;

		public static void SetGlobalFloat(string name, float value) { s_Globals[name] = value; }

		public static float GetGlobalFloat(string name) { return s_Globals.Get(name, 0f); }

		internal static void ResetGlobals()
		{
			s_Globals.Clear();
			globalMaximumLOD = int.MaxValue;
		}
	}

	public class Material : Object
	{
		private readonly ShaderValues m_Properties = new ShaderValues();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			m_Properties.Add(source.m_Properties);
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return m_Properties.Get("_Color", Color.white); }
			set { SetColor("_Color", value); }
		}

		public void SetFloat(string name, float value) { m_Properties[name] = value; }
		public void SetColor(string name, Color value) { m_Properties[name] = value; }

		public float GetFloat(string name) { return m_Properties.Get(name, 0f); }
	}

	public sealed class MaterialPropertyBlock
	{
		private readonly ShaderValues m_Properties = new ShaderValues();

		public void Clear() { m_Properties.Clear(); }

		public void AddFloat(string name, float value) { SetFloat(name, value); }
		public void AddColor(string name, Color value) { SetColor(name, value); }
		public void SetFloat(string name, float value) { m_Properties[name] = value; }
		public void SetColor(string name, Color value) { m_Properties[name] = value; }

		public float GetFloat(string name) { return m_Properties.Get(name, 0f); }

		public Color GetColor(string name) { return m_Properties.Get(name, default(Color)); }

		internal void CopyFrom(MaterialPropertyBlock other)
		{
			m_Properties.Clear();
			m_Properties.Add(other.m_Properties);
		}
	}

	// Named float and colour values of a material, a property block or the shader globals.
	internal sealed class ShaderValues : Dictionary<string, object>
	{
		public T Get<T>(string name, T fallback)
		{
			object value;
			return TryGetValue(name, out value) && value is T ? (T)value : fallback;
		}

		public void Add(ShaderValues other)
		{
			foreach (KeyValuePair<string, object> p in other) this[p.Key] = p.Value;
		}
	}
}
