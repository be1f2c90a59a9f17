// Stand-in for UnityEngine.Renderer, MeshRenderer and SkinnedMeshRenderer (Unity engine core, a renderer): they hold
// their material and draw nothing. As in Unity, reading `material` gives the renderer its own copy of the shared
// material the first time.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] Material m_sharedMaterial = new Material();
        bool m_instanced;

        public Material sharedMaterial
        {
            get { return m_sharedMaterial; }
            set { m_sharedMaterial = value; m_instanced = false; }
        }

        public Material material
        {
            get
            {
                if (!m_instanced && m_sharedMaterial != null)
                {
                    m_sharedMaterial = new Material(m_sharedMaterial) { name = m_sharedMaterial.name + " (Instance)" };
                    m_instanced = true;
                }
                return m_sharedMaterial;
            }
            set { m_sharedMaterial = value; m_instanced = value != null; }
        }

        /// <summary>Draws nothing, so its bounds are a point at its object's position.</summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }
}
