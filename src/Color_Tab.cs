/*
 * Edits two colours of a UI Toolkit preview: the tint of the name holder's background image and
 * the text colour of the name and title labels. Three 0–255 sliders, three numeric input fields
 * and one hex field feed RGB_ToHex or HEX_ToRGB, which convert the value and hand it to
 * ChangeColor. The target byte decides which of the two stored colours receives the result.
 * TargetBack and TargetText switch the target and reload the sliders and hex display from that
 * stored colour. OnEnable must run before any edit, because ChangeColor writes to the elements it
 * looks up.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.UIElements;

public class Color_Tab : MonoBehaviour
{
    #region colors
    [SerializeField] private UnityEngine.UI.Slider[] sliders;
    [SerializeField] private TMP_InputField[] valueTexts;
    [SerializeField] private TMP_Text[] placeHolders;
    [SerializeField] private TMP_InputField hexValue;
    [SerializeField] private TMP_Text hexHolder;

    private string hex = string.Empty;
    /// <summary>
    /// Index 0 holds the background tint and index 1 the text colour; both start white.
    /// </summary>
    private Color[] colors = new Color[] { Color.white, Color.white };
    /// <summary>
    /// 0 selects the background tint; any other value selects the text colour.
    /// </summary>
    private byte target = 0;
    #endregion

    #region preview
    [SerializeField] private TMP_Text[] name_Ult;
    [SerializeField] private UnityEngine.UI.Image background;

    [SerializeField] private UIDocument document;
    private VisualElement nameHolder;
    private Label[] name_Ult2;
    #endregion

    private void OnEnable()
    {
        var root = document.rootVisualElement;

        nameHolder = root.Q("Name_Holder");
        Debug.Log(nameHolder != null);
        name_Ult2 = new Label[]
        {
            root.Q("Name") as Label,
            root.Q("Title") as Label
        };
    }

    #region colour
    public void SliderR(float value)
    {
        // Clearing the typed text lets the placeholder show the slider value instead.
        valueTexts[0].text = string.Empty;
        placeHolders[0].text = value.ToString();

        RGB_ToHex();
    }

    public void InputR(string value)
    {
        // Empty, non-numeric or out-of-range text is ignored.
        if (int.TryParse(value, out int newR) && newR >= 0 && newR <= 255)
        {
            sliders[0].value = newR;
            RGB_ToHex();
        }
    }

    public void SliderG(float value)
    {
        valueTexts[1].text = string.Empty;
        placeHolders[1].text = value.ToString();

        RGB_ToHex();
    }

    public void InputG(string value)
    {
        if (int.TryParse(value, out int newG) && newG >= 0 && newG <= 255)
        {
            sliders[1].value = newG;
            RGB_ToHex();
        }
    }

    public void SliderB(float value)
    {
        valueTexts[2].text = string.Empty;
        placeHolders[2].text = value.ToString();

        RGB_ToHex();
    }

    public void InputB(string value)
    {
        if (int.TryParse(value, out int newB) && newB >= 0 && newB <= 255)
        {
            sliders[2].value = newB;
            RGB_ToHex();
        }
    }

    private void RGB_ToHex()
    {
        // Slider values run from 0 to 255, so dividing by 255 maps them to Color's 0–1 range; for
        // example, 128 becomes about 0.502.
        var newColor = new Color(sliders[0].value / 255, sliders[1].value / 255, sliders[2].value / 255);
        // Gives six hex digits without '#'; for example, (1, 0, 0) gives "FF0000".
        hex = ColorUtility.ToHtmlStringRGB(newColor);
        hexValue.text = string.Empty;
        hexHolder.text = "#" + hex;

        ChangeColor(newColor);
    }

    public void HEX_ToRGB(string value)
    {
        // Text that does not parse leaves the sliders and both colours unchanged.
        if (ColorUtility.TryParseHtmlString(value, out Color newColor))
        {
            // Scales the 0–1 components back to slider units; for example, r 1.0 gives 255.
            sliders[0].value = newColor.r * 255;
            sliders[1].value = newColor.g * 255;
            sliders[2].value = newColor.b * 255;

            ChangeColor(newColor);
        }
    }

    private void ChangeColor(Color newColor)
    {
        if (target == 0)
        {
            // The background tint always gets alpha 0.8, whatever alpha the input had.
            colors[0] = new Color(newColor.r, newColor.g, newColor.b, 0.8f);

            nameHolder.style.unityBackgroundImageTintColor = colors[0];
        }
        else
        {
            // The text colour keeps the input's alpha, which is 1 when the colour comes from the
            // three-argument Color constructor in RGB_ToHex.
            colors[1] = newColor;

            foreach (var element in name_Ult2)
                element.style.color = colors[1];
        }
    }
    #endregion
    /// <summary>
    /// Switches editing to the background tint and loads it into the controls.
    /// </summary>
    public void TargetBack()
    {
        target = 0;

        SetValues();
    }

    public void TargetText()
    {
        target = 1;

        SetValues();
    }

    void SetValues()
    {
        // ToHtmlStringRGB drops alpha, so the background tint's 0.8 does not appear in the hex
        // text.
        if (target == 0)
            hex = ColorUtility.ToHtmlStringRGB(colors[0]);
        else
            hex = ColorUtility.ToHtmlStringRGB(colors[1]);

        hexValue.text = string.Empty;
        hexHolder.text = "#" + hex;

        // Round-trips through the hex string to fill the sliders; the '#' is added because hex
        // holds only the digits.
        if (ColorUtility.TryParseHtmlString('#' + hex, out Color newColor))
        {
            sliders[0].value = newColor.r * 255;
            sliders[1].value = newColor.g * 255;
            sliders[2].value = newColor.b * 255;
        }
    }
}
