// Stand-in for Unity's TextEditor and GUIContent: copy and paste go through Engine.Clipboard.
namespace UnityEngine
{
    public class GUIContent
    {
        public string text;

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    public class TextEditor
    {
        public GUIContent content = new GUIContent("");

        public void SelectAll()
        {
        }

        public void Copy()
        {
            Engine.Clipboard = content.text;
        }

        public void Paste()
        {
            content = new GUIContent(Engine.Clipboard);
        }
    }
}
