// Stand-in for Unity's UI Toolkit (not Unity itself): a tree of named elements built from a UXML
// file, each with the inline style that the scripts set; layout is the style's width and height.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    public enum DisplayStyle { Flex, None }

    public class StyleBackground
    {
        public Sprite sprite;

        public StyleBackground(Sprite v)
        {
            sprite = v;
        }

        public override string ToString() => sprite.ToString();
    }

    /// <summary>
    /// The style members that the scripts set; null where unset.
    /// </summary>
    public class Style
    {
        public float? width, height, left, bottom;
        public Color? color, unityBackgroundImageTintColor;
        public DisplayStyle? display;
        public StyleBackground backgroundImage;
    }

    public class VisualElement
    {
        private readonly List<VisualElement> children = new List<VisualElement>();

        public string name;
        public Style style = new Style();

        public Rect layout => new Rect(0, 0, style.width ?? 0, style.height ?? 0);

        public IEnumerable<VisualElement> Children() => children;

        public void Add(VisualElement child) => children.Add(child);

        public VisualElement Q(string name) => Q<VisualElement>(name);

        /// <summary>
        /// The first element of type T with this name: the element itself or one of its descendants.
        /// </summary>
        public T Q<T>(string name) where T : VisualElement =>
            this.name == name && this is T self ? self : children.Select(c => c.Q<T>(name)).FirstOrDefault(found => found != null);
    }

    public class Label : VisualElement
    {
        public string text = "";
    }

    public class UIDocument : MonoBehaviour
    {
        private VisualElement root;

        /// <summary>
        /// Stands in for the visual tree asset: the UXML file that the tree is built from.
        /// </summary>
        public string sourceFile;

        public VisualElement rootVisualElement => root ??= Build(XElement.Load(sourceFile));

        private static VisualElement Build(XElement xml)
        {
            var element = xml.Name.LocalName == "Label" ? new Label { text = (string)xml.Attribute("text") ?? "" } : new VisualElement();
            element.name = (string)xml.Attribute("name");

            foreach (Match m in Regex.Matches((string)xml.Attribute("style") ?? "", @"(width|height):\s*([\d.]+)px"))
            {
                if (m.Groups[1].Value == "width")
                    element.style.width = float.Parse(m.Groups[2].Value);
                else
                    element.style.height = float.Parse(m.Groups[2].Value);
            }

            foreach (var child in xml.Elements())
                element.Add(Build(child));

            return element;
        }
    }
}
