// Stands in for UnityEngine.Material: keeps colour, shader and textures.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        public Shader shader;
        public Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        internal Renderer owner;

        /// <summary>
        /// Unity's Material has no parameterless constructor; this stub allows one, leaving shader
        /// null.
        /// </summary>
        public Material()
        {
        }

        public Material(Material source)
        {
            color = source.color;
            shader = source.shader;
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public void SetTexture(string name, Texture texture)
        {
            textures[name] = texture;
        }
    }
}
