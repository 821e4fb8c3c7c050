// Stands in for Unity's asset types without content: Sprite, Texture, Texture2D, Cubemap, Shader, AudioClip.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        // The PNG signature alone: there are no pixels to encode.
        public byte[] EncodeToPNG() => new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 };
    }

    public class Cubemap : Texture
    {
    }

    public class Shader : Object
    {
    }

    public class AudioClip : Object
    {
    }
}
