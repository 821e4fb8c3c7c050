// Stands in for UnityEngine.Renderer and the legacy ParticleRenderer.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public Material sharedMaterial;

        // The first access gives this renderer its own copy, which then is its shared material too.
        public Material material
        {
            get
            {
                if (sharedMaterial == null || sharedMaterial.owner != this)
                {
                    sharedMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
                    sharedMaterial.owner = this;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }
    }

    public class ParticleRenderer : Renderer
    {
    }
}
