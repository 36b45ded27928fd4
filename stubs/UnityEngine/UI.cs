// Stand-in for Unity's UI components: Text, Image, InputField, Shadow and the vertex helper.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = string.Empty;
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class InputField : MonoBehaviour
    {
        public delegate char OnValidateInput(string a_Text, int a_CharIndex, char a_AddedChar);

        public string text = string.Empty;
        public OnValidateInput onValidateInput;

        /// <summary>
        /// How the host types: onValidateInput decides the character, and '\0' drops it.
        /// </summary>
        public void Type(char a_Char)
        {
            if (onValidateInput != null) { a_Char = onValidateInput(text, text.Length, a_Char); }
            if (a_Char != '\0') { text += a_Char; }
        }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    public class VertexHelper
    {
        private List<UIVertex> m_Vertices = new List<UIVertex>();

        public void GetUIVertexStream(List<UIVertex> a_Stream)
        {
            a_Stream.Clear();
            a_Stream.AddRange(m_Vertices);
        }

        public void Clear() { m_Vertices.Clear(); }

        public void AddUIVertexTriangleStream(List<UIVertex> a_Stream) { m_Vertices.AddRange(a_Stream); }
    }

    public class Shadow : MonoBehaviour
    {
        public bool useGraphicAlpha = true;

        public bool IsActive() { return gameObject.activeInHierarchy; }

        /// <summary>
        /// Empty, so the base class adds no shadow vertices, whereas Unity's Shadow adds offset
        /// copies of them here.
        /// </summary>
        public virtual void ModifyMesh(VertexHelper a_Helper) { }
    }
}
