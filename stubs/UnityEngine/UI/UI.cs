// Stand-in for UnityEngine.UI's Graphic, Image, Text, Selectable, Button and InputField: plain data, nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        Material m_Material;

        // Unity hands out a default UI material when none is set; here each graphic gets its own on first use.
        public Material material
        {
            get => m_Material ??= new Material(Shader.Find("UI/Default"));
            set => m_Material = value;
        }

        public RectTransform rectTransform => GetComponent<RectTransform>();
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
    }

    // Setting `text` shows it in `textComponent`, as typing into the field does in Unity.
    public class InputField : Selectable
    {
        public Text textComponent;
        string current = "";

        public string text
        {
            get => current;
            set
            {
                current = value;
                if (textComponent != null)
                {
                    textComponent.text = value;
                }
            }
        }
    }
}
