// Stands in for UnityEngine.Mesh and UnityEngine.MeshFilter: vertex positions and colours only.
namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        public Color[] colors = new Color[0];
        internal MeshFilter owner;

        public Mesh()
        {
        }

        public Mesh(Mesh source)
        {
            verts = source.vertices;
            colors = (Color[])source.colors.Clone();
        }

        public int vertexCount => verts.Length;

        // Returns a copy; changes apply only when written back.
        public Vector3[] vertices
        {
            get { return (Vector3[])verts.Clone(); }
            set { verts = (Vector3[])value.Clone(); }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        // The first access gives this filter its own copy, which then is its shared mesh too.
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null || sharedMesh.owner != this)
                {
                    sharedMesh = sharedMesh == null ? new Mesh() : new Mesh(sharedMesh);
                    sharedMesh.owner = this;
                }
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }
}
