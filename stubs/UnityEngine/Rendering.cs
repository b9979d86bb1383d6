// Stand-in for UnityEngine's rendering types (Renderer family, MeshFilter, Mesh, Material, Shader, Texture, Sprite, Light, Camera): state holders, nothing is drawn; not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        private readonly HashSet<Material> _instances = new HashSet<Material>(ReferenceEqualityComparer.Instance);

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])value.Clone(); }

        public Material material { get => Instance(0); set => sharedMaterial = value; }

        public Material[] materials
        {
            get { for (int i = 0; i < m_Materials.Length; i++) Instance(i); return sharedMaterials; }
            set => sharedMaterials = value;
        }

        // Like Unity, the first access through material/materials gives this renderer its own copy.
        private Material Instance(int i)
        {
            if (i >= m_Materials.Length || m_Materials[i] == null) return null;
            if (!_instances.Contains(m_Materials[i]))
            {
                m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                _instances.Add(m_Materials[i]);
            }
            return m_Materials[i];
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private List<float> m_BlendShapeWeights = new List<float>();

        public float GetBlendShapeWeight(int index) => index < m_BlendShapeWeights.Count ? m_BlendShapeWeights[index] : 0f;

        public void SetBlendShapeWeight(int index, float value)
        {
            while (m_BlendShapeWeights.Count <= index) m_BlendShapeWeights.Add(0f);
            m_BlendShapeWeights[index] = value;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// In this stub, mesh returns the shared Mesh itself, and setting it sets sharedMesh.
        /// Unity's MeshFilter.mesh gives the filter its own copy of the shared mesh on first
        /// access.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Mesh : Object { }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        private Shader() { }

        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name, out int id)) s_Ids[name] = id = s_Ids.Count + 1;
                return id;
            }
        }
    }

    public class Material : Object
    {
        public Shader shader;
        private Dictionary<int, object> _properties = new Dictionary<int, object>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _properties = new Dictionary<int, object>(source._properties);
        }

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => _properties[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => _properties.TryGetValue(nameID, out object v) && v is float f ? f : 0f;

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => _properties[nameID] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => _properties.TryGetValue(nameID, out object v) && v is Color c ? c : default;

        public void SetTexture(string name, Texture value) => _properties[Shader.PropertyToID(name)] = value;
        public Texture GetTexture(string name) => _properties.TryGetValue(Shader.PropertyToID(name), out object v) ? v as Texture : null;
    }

    public class Texture : Object
    {
        protected Texture() { }
        public int width { get; set; }
        public int height { get; set; }
        public int anisoLevel { get; set; } = 1;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        private Sprite() { }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public float spotAngle = 30f;
        public Color color = Color.white;
        public Texture cookie;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
    }
}
