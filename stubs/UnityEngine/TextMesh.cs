// Stand-in for UnityEngine.TextMesh: 3D text in the scene; it shows its text.
namespace UnityEngine
{
    public class TextMesh : Component, IScreenText
    {
        public string text = "";

        public string ScreenText => text;
    }
}
