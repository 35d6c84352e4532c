/*
 * Runs the card editor as a console program. The constructor makes every control as a GameObject
 * named after it, in one dictionary. It puts every script on the single Editor object, fills the
 * scripts' fields by reflection and hooks control events to their handlers. Only then does it call
 * OnEnable and Start. Run passes each input line to Act, which finds the control by its first word
 * and drives it, so handlers run as they would for a user. Show prints the card's element tree and
 * each control's state; tests read state through Find, Get and Set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UIElements;

/// <summary>
/// Does the scene's part: builds the editor's objects, sets the components' serialized fields as
/// the scene would, wires the controls that the scripts do not wire themselves, calls OnEnable and
/// then Start, then runs action lines.
/// </summary>
public class Scene
{
    /// <summary>
    /// The names of the tag toggles, in the order they fill DataChanger's tagToggles; tests also
    /// use this list to turn every tag on.
    /// </summary>
    public static readonly string[] Tags = { "Brave", "Calm", "Clever", "Kind", "Loyal", "Lucky", "Quick", "Strong" };

    /// <summary>
    /// Every object Make creates, keyed by name; Act and Show see only these. Make assigns through
    /// the indexer, so a reused name silently replaces the earlier object, and each control name
    /// must be unique.
    /// </summary>
    private readonly Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
    private readonly GameObject editor;
    /// <summary>
    /// Filled in the order Script adds the scripts; OnEnable and Start later run in this order.
    /// </summary>
    private readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();

    /// <summary>
    /// The single UIDocument that every script receives as its document; tests read its tree
    /// through it.
    /// </summary>
    public readonly UIDocument card;

    public Scene()
    {
        // The scripts' object, which holds no control.
        editor = Make("Editor");
        card = editor.AddComponent<UIDocument>();
        // The stub builds the tree lazily from this path the first time rootVisualElement is read,
        // so it has to be set before any script touches the card.
        card.sourceFile = Path.Combine(AppContext.BaseDirectory, "Card.uxml");

        #region tabs
        var tabs = Script<Tab_Group>();
        // Tab1 to Tab4 and View1 to View4, with a button and a view at the same index.
        tabs.buttons = Enumerable.Range(1, 4).Select(i => Add<Button>("Tab" + i)).ToArray();
        tabs.views = Enumerable.Range(1, 4).Select(i => Make("View" + i)).ToArray();
        // The first tab starts shown.
        tabs.buttons[0].interactable = false;
        for (int i = 1; i < 4; i++)
            tabs.views[i].SetActive(false);
        #endregion

        #region colour
        var colors = Script<Color_Tab>();
        var rgb = new[] { "R", "G", "B" };
        var sliders = rgb.Select(c => Range(c, 0, 255)).ToArray();
        // Both colours start white, so the sliders start at 255.
        foreach (var slider in sliders)
            slider.value = 255;
        Set(colors, "sliders", sliders);
        // ToArray creates the three input fields right away, so the Get calls below find RInput,
        // GInput and BInput.
        Set(colors, "valueTexts", rgb.Select(c => Add<TMP_InputField>(c + "Input")).ToArray());
        Set(colors, "placeHolders", rgb.Select(c => Text(c + "Placeholder", "255")).ToArray());
        Set(colors, "hexValue", Add<TMP_InputField>("Hex"));
        Set(colors, "hexHolder", Text("HexPlaceholder", "#FFFFFF"));
        Set(colors, "document", card);

        // Listeners are attached only after the sliders reach 255, so setting those start values
        // called no Color_Tab handler.
        sliders[0].onValueChanged.AddListener(colors.SliderR);
        sliders[1].onValueChanged.AddListener(colors.SliderG);
        sliders[2].onValueChanged.AddListener(colors.SliderB);
        Get<TMP_InputField>("RInput").onEndEdit.AddListener(colors.InputR);
        Get<TMP_InputField>("GInput").onEndEdit.AddListener(colors.InputG);
        Get<TMP_InputField>("BInput").onEndEdit.AddListener(colors.InputB);
        Get<TMP_InputField>("Hex").onEndEdit.AddListener(colors.HEX_ToRGB);
        Click("TargetBack", colors.TargetBack);
        Click("TargetText", colors.TargetText);
        #endregion

        #region data
        var data = Script<DataChanger>();
        // Only the first box starts shown, matching the counter text "Abilities: 1".
        var boxes = Enumerable.Range(1, 3).Select(i => Make("AbilityBox" + i)).ToArray();
        boxes[1].SetActive(false);
        boxes[2].SetActive(false);
        Set(data, "abilityBoxes_editor", boxes);
        Set(data, "abilityCounter", Text("AbilityCounter", "Abilities: 1"));
        Set(data, "categories", new[]
        {
            new Category_Editor { name = "Hero", icon = Blank("HeroIcon", 64, 64), cardColor = new Color(0.2f, 0.4f, 0.8f), newSize = new Vector2(64, 64) },
            new Category_Editor { name = "Rogue", icon = Blank("RogueIcon", 96, 48), cardColor = new Color(0.6f, 0.1f, 0.1f), newSize = new Vector2(96, 48) }
        });
        Set(data, "document", card);
        Set(data, "categoryToggles", new[] { Add<Toggle>("Hero"), Add<Toggle>("Rogue") });
        // DataChanger highlights a tag through the Image beside its toggle.
        Set(data, "tagToggles", Tags.Select(tag => Add<Toggle>(tag)).ToArray());
        foreach (var tag in Tags)
            objects[tag].AddComponent<Image>();

        Input("Name", data.NameChanged);
        Input("Title", data.UltChanged);
        Input("Ability1", data.Name1);
        Input("Ability2", data.Name2);
        Input("Ability3", data.Name3);
        // Range sets minValue to 1 first, which clamps the slider's value from 0 to 1 before this
        // listener exists. The slider therefore starts at 1 and ArrayResize is not called during
        // the build.
        Range("Abilities", 1, 3).onValueChanged.AddListener(data.ArrayResize);
        // These toggles start off; an "off" action on them fires nothing, because the stub toggle
        // fires only on a change.
        Add<Toggle>("Active1").onValueChanged.AddListener(data.Active1);
        Add<Toggle>("Active2").onValueChanged.AddListener(data.Active2);
        Add<Toggle>("Active3").onValueChanged.AddListener(data.Active3);
        #endregion

        #region portraits
        var portrait = Script<characterEditor>();
        Portrait(portrait, "");
        Set(portrait, "document", card);
        // The card portrait uses an empty prefix, so its sliders are plain "X" and "Y", made by
        // Portrait above.
        Get<Slider>("X").onValueChanged.AddListener(portrait.HorizontalChange);
        Get<Slider>("Y").onValueChanged.AddListener(portrait.VerticalChange);
        Click("Reset", portrait.ResetPosition);

        // Counter_Editor wires its own sliders and reset button.
        var counter = Script<Counter_Editor>();
        Portrait(counter, "Counter");
        // 364 by 512 matches the counter render texture below.
        var counterImage = Add<Image>("Counter");
        counterImage.rectTransform.sizeDelta = new Vector2(364, 512);
        Set(counter, "character", counterImage);
        Set(counter, "positionReset", Add<Button>("CounterReset"));

        var picker = Script<FilePicker>();
        Set(picker, "image", Add<Image>("Picture"));
        Set(picker, "width", (short)64);
        Set(picker, "height", (short)64);
        Click("PictureLoad", picker.OpenFileBrowser);
        #endregion

        #region text
        // The script is declared inside the loop, so each lambda and handler binds its own
        // TextChanger. The two instances differ only in isTitle and the prefix of their controls.
        foreach (var kind in new[] { "Title", "Text" })
        {
            var text = Script<TextChanger>();
            text.isTitle = kind == "Title";
            Set(text, "output", Text(kind + "Output", ""));
            Input(kind + "Input", text.InputText);
            Add<Toggle>(kind + "Code").onValueChanged.AddListener(text.ActiveCode);
            Click(kind + "Copy", text.Copy);
        }
        #endregion

        #region saving
        // The renderer is not rebuilt: the card and the counter render into blank textures.
        var saver = Script<ImageDownloader>();
        // The card's and the counter's sizes; the stub textures start with all bytes zero.
        Set(saver, "cardTexture", new RenderTexture(768, 1024, 0, RenderTextureFormat.ARGB32));
        Set(saver, "counterTexture", new RenderTexture(364, 512, 0, RenderTextureFormat.ARGB32));
        Click("SaveCard", saver.DownloadNewCard);
        Click("SaveCounter", saver.DownloadNewCounter);
        #endregion

        // Every script's OnEnable runs before any script's Start. GetMethod also finds private
        // methods, and a script without the method is skipped through the null check.
        foreach (var message in new[] { "OnEnable", "Start" })
        {
            foreach (var script in scripts)
                script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, null);
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for a name Make never used.
    /// </summary>
    public GameObject Find(string name) => objects[name];

    /// <summary>
    /// Gives null when the object has no component of that type.
    /// </summary>
    public T Get<T>(string name) => objects[name].GetComponent<T>();

    /// <summary>
    /// Sets a serialized field, as loading the scene does.
    /// </summary>
    public static void Set(object target, string field, object value)
    {
        // A misspelled field name makes GetField return null, so the call fails with a
        // NullReferenceException rather than being ignored.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    #region building
    /// <summary>
    /// All scripts share one GameObject, so GetComponent on any of them finds its sibling scripts;
    /// tests fetch scripts from "Editor".
    /// </summary>
    private T Script<T>() where T : MonoBehaviour, new()
    {
        var script = editor.AddComponent<T>();
        scripts.Add(script);
        return script;
    }

    private GameObject Make(string name) => objects[name] = new GameObject(name);

    /// <summary>
    /// Each control gets a fresh GameObject holding just this component; later code may add more
    /// components, such as an Image.
    /// </summary>
    private T Add<T>(string name) where T : Component, new() => Make(name).AddComponent<T>();

    private TMP_Text Text(string name, string text)
    {
        var label = Add<TMP_Text>(name);
        label.text = text;
        return label;
    }

    private Slider Range(string name, float min, float max)
    {
        var slider = Add<Slider>(name);
        slider.minValue = min;
        slider.maxValue = max;
        return slider;
    }

    private void Click(string name, Action handler) => Add<Button>(name).onClick.AddListener(handler);

    private void Input(string name, Action<string> handler) => Add<TMP_InputField>(name).onEndEdit.AddListener(handler);

    /// <summary>
    /// Missing art: a blank sprite of the given size.
    /// </summary>
    private static Sprite Blank(string name, int width, int height)
    {
        // The rectangle covers the whole texture, so the stub's bounds check in Sprite.Create
        // always passes here.
        var sprite = Sprite.Create(new Texture2D(width, height, TextureFormat.ARGB32, false), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// The controls that the card's and the counter's portrait editors share, behind a prefix.
    /// </summary>
    private void Portrait(dynamic portrait, string prefix)
    {
        Click(prefix + "Scale", () => portrait.ScaleOpen());
        Click(prefix + "Cancel", () => portrait.CancelScale());
        Click(prefix + "Origin", () => portrait.OriginScale());
        Click(prefix + "Apply", () => portrait.ApplyScale());
        Click(prefix + "Keep", () => portrait.ScaleToggle());
        Click(prefix + "Load", () => portrait.OpenFileBrowser());
        Input(prefix + "Width", value => portrait.WidthChange(value));
        Input(prefix + "Height", value => portrait.HeightChange(value));

        // The Keep button's Image starts on the off sprite, and scaleInactive is that same sprite.
        // The names KeepOff and KeepOn tell the two states apart in Show and in tests.
        var toggler = objects[prefix + "Keep"].AddComponent<Image>();
        toggler.sprite = Blank(prefix + "KeepOff", 32, 32);
        Set(portrait, "scaleToggler", toggler);
        Set(portrait, "scaleActive", Blank(prefix + "KeepOn", 32, 32));
        Set(portrait, "scaleInactive", toggler.sprite);
        Set(portrait, "prevText", Text(prefix + "Preview", ""));
        Set(portrait, "currText", Text(prefix + "Current", ""));
        Set(portrait, "originText", Text(prefix + "Original", ""));
        Set(portrait, "sliderX", Add<Slider>(prefix + "X"));
        Set(portrait, "sliderY", Add<Slider>(prefix + "Y"));
    }
    #endregion

    #region running
    /// <summary>
    /// Runs one action a line; an exception in a handler is printed and the run goes on.
    /// </summary>
    public void Run(TextReader input)
    {
        string line;
        // The file-dialog stub reads its own line from Console.In. When the input is Console.In, a
        // Load action therefore consumes the next line as its path, and Run never treats that line
        // as an action.
        while ((line = input.ReadLine()) != null)
        {
            try
            {
                Act(line);
            }
            catch (Exception e)
            {
                Console.WriteLine($"{e.GetType().Name}: {e.Message}");
            }
        }
    }

    /// <summary>
    /// "CONTROL VALUE": a slider takes a number, a toggle on or off, an input field the rest of the
    /// line, typed, then its edit ends; a button takes no value and is clicked. "show" prints the scene.
    /// </summary>
    private void Act(string line)
    {
        string control = line.Split(' ')[0];
        // "Hex #00FF00" gives control "Hex" and value "#00FF00". A bare "RInput" gives an empty
        // value. Spaces after the first one are kept in the value.
        string value = line.Length > control.Length ? line.Substring(control.Length + 1) : "";

        // A slider value goes through float.Parse, so text like "abc" throws and Run prints the
        // error. A toggle is on only for the exact word "on". Buttons are checked before sliders,
        // toggles and fields.
        if (line == "show")
            Show();
        else if (!objects.TryGetValue(control, out var target) || target.GetComponent<Selectable>() == null)
            Console.WriteLine($"unknown control: {control}");
        else if (!target.GetComponent<Selectable>().interactable)
            Console.WriteLine($"{control} is disabled");
        else if (target.GetComponent<Button>() is Button button)
            button.onClick.Invoke();
        else if (target.GetComponent<Slider>() is Slider slider)
            slider.value = float.Parse(value);
        else if (target.GetComponent<Toggle>() is Toggle toggle)
            toggle.isOn = value == "on";
        else if (target.GetComponent<TMP_InputField>() is TMP_InputField field)
        {
            field.text = value;
            // The text is set first, so the handler sees the same text both in the field and in
            // its argument.
            field.onEndEdit.Invoke(value);
        }
    }

    private void Show()
    {
        foreach (var element in card.rootVisualElement.Children())
            ShowElement(element, "");

        // An object is listed only if at least one part applies, so an active view or the Editor
        // object prints nothing. A part is " (code)" when rich text is off, and size appears only
        // for a non-zero sizeDelta.
        foreach (var target in objects.Values)
        {
            var image = target.GetComponent<Image>();
            var parts = new[]
            {
                target.activeSelf ? null : "inactive",
                target.GetComponent<Selectable>() is { interactable: false } ? "disabled" : null,
                target.GetComponent<Slider>() is Slider s ? $"{s.value} in [{s.minValue}, {s.maxValue}]" : null,
                target.GetComponent<Toggle>() is Toggle t ? (t.isOn ? "on" : "off") : null,
                target.GetComponent<TMP_InputField>() is TMP_InputField f ? $"\"{f.text}\"" : null,
                target.GetComponent<TMP_Text>() is TMP_Text x ? $"\"{x.text}\"" + (x.richText ? "" : " (code)") : null,
                image == null ? null : $"colour {image.color}",
                image?.sprite == null ? null : $"sprite {image.sprite}",
                image == null || image.rectTransform.sizeDelta.Equals(default(Vector2)) ? null
                    : $"size {image.rectTransform.sizeDelta} at {image.rectTransform.localPosition}"
            }.Where(part => part != null);

            if (parts.Any())
                Console.WriteLine($"{target.name}: {string.Join(" ", parts)}");
        }
        // An unset clipboard prints as empty quotes.
        Console.WriteLine($"clipboard: \"{GUIUtility.systemCopyBuffer}\"");
    }

    private static void ShowElement(VisualElement element, string indent)
    {
        // Reads every public field of Style and keeps only those set, so an element prints like
        // "Icon width=64 height=64".
        var styles = typeof(Style).GetFields()
            .Select(field => (field.Name, value: field.GetValue(element.style)))
            .Where(style => style.value != null)
            .Select(style => $" {style.Name}={style.value}");

        Console.WriteLine($"{indent}{element.name}{(element is Label label ? $" \"{label.text}\"" : "")}{string.Concat(styles)}");
        // Each level of depth adds two spaces of indent.
        foreach (var child in element.Children())
            ShowElement(child, indent + "  ");
    }
    #endregion
}
