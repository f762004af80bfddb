// Stand-in for UnityEngine.Material and Shader: a material holds its shader, colour and main texture.
namespace UnityEngine
{
    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;

        internal Material() { }
    }

    public class Shader : Object
    {
        Shader() { }
    }
}
