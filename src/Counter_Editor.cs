/*
 * Edits a uGUI character image. Two sliders move the image within plus or minus its size. A scale
 * panel previews a width and height typed into input fields; ApplyScale keeps that size and
 * CancelScale restores the last kept one. ScaleOpen must run first, because it records the size
 * that the width and height handlers scale from and that CancelScale restores. A keep-scale toggle
 * decides whether changing one dimension changes the other by the same factor. A PNG picked
 * through a file browser becomes the image's sprite and sets its size, and both sliders are
 * re-centred on it.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using AnotherFileBrowser.Windows;

public class Counter_Editor : MonoBehaviour
{
    #region Character
    [SerializeField] private Image scaleToggler;
    [SerializeField] private Sprite scaleActive, scaleInactive;
    [SerializeField] private Image character;
    [SerializeField] private Slider sliderX, sliderY;
    [SerializeField] private Button positionReset;
    /// <summary>
    /// origin* is the size OriginScale restores; it starts at 364x512 and is replaced by each
    /// loaded texture's size. prev* tracks the previewed size and curr* the size to return to on
    /// cancel.
    /// </summary>
    private float
        originWidth = 364f,
        originHeight = 512f,
        prevWidth,
        prevHeight,
        currWidth,
        currHeight;

    [SerializeField] private TMP_Text prevText, currText, originText;
    #endregion

    private bool keepScale = false;

    private void OnEnable()
    {
        // The slider range is plus or minus the current size; for example, 364x512 gives X from
        // -364 to 364 and Y from -512 to 512.
        var size = character.rectTransform.sizeDelta;

        float width = size.x, height = size.y;

        sliderX.minValue = -width;
        sliderY.minValue = -height;
        sliderX.maxValue = width;
        sliderY.maxValue = height;
        sliderX.value = 0;
        sliderY.value = 0;

        // Listeners are added each time the component is enabled and removed in OnDisable.
        sliderX.onValueChanged.AddListener((_) => PositionChange());
        sliderY.onValueChanged.AddListener((_) => PositionChange());
        positionReset.onClick.AddListener(ResetPosition);
    }

    private void OnDisable()
    {
        // RemoveAllListeners removes only listeners added from script, not those set in the
        // Inspector.
        sliderX.onValueChanged.RemoveAllListeners();
        sliderY.onValueChanged.RemoveAllListeners();
        positionReset.onClick.RemoveAllListeners();
    }

    #region character
    void PositionChange()
    {
        // Slider values are used directly as the local position, so 0,0 is the parent's local
        // origin.
        character.rectTransform.localPosition = new(sliderX.value, sliderY.value);
    }

    void ResetPosition()
    {
        // When the value changes, onValueChanged runs PositionChange, which moves the image back.
        sliderX.value = 0f;
        sliderY.value = 0f;
    }

    public void ScaleOpen()
    {
        // Preview and current start equal, which is why the preview label below prints the curr
        // values.
        currWidth = character.rectTransform.sizeDelta.x;
        currHeight = character.rectTransform.sizeDelta.y;

        prevHeight = currHeight;
        prevWidth = currWidth;

        currText.text = $"Current {currWidth}x{currHeight}";
        prevText.text = $"Preview {currWidth}x{currHeight}";
        originText.text = $"Original {originWidth}x{originHeight}";
    }

    public void WidthChange(string value)
    {
        if (!string.IsNullOrEmpty(value) && float.TryParse(value, out float newWidth))
        {
            // A zero previous width would make the factor a division by zero, so input is ignored
            // until ScaleOpen or OriginScale has set a nonzero width.
            if (prevWidth != 0)
            {
                // Example: preview 364x512 and input 182 give a factor of 0.5. With keepScale the
                // result is 182x256; without it, 182x512.
                float factor = newWidth / prevWidth;
                float newHeight = prevHeight * factor;

                prevWidth = newWidth;
                prevHeight = keepScale ? newHeight : prevHeight;

                character.rectTransform.sizeDelta = new(newWidth, keepScale ? newHeight : prevHeight);

                prevText.text = $"Preview {prevWidth}x{prevHeight}";
            }
        }
    }

    public void HeightChange(string value)
    {
        if (!string.IsNullOrEmpty(value) && float.TryParse(value, out float newHeight))
        {
            if (prevHeight != 0)
            {
                // Mirror of WidthChange: with keepScale, preview 364x512 and input 256 give a
                // factor of 0.5 and a width of 182.
                float factor = newHeight / prevHeight;
                float newWidth = prevWidth * factor;

                prevWidth = keepScale ? newWidth : prevWidth;
                prevHeight = newHeight;

                character.rectTransform.sizeDelta = new(keepScale ? newWidth : prevWidth, newHeight);

                prevText.text = $"Preview {prevWidth}x{prevHeight}";
            }
        }
    }

    public void CancelScale()
    {
        // Restores the size recorded by ScaleOpen or ApplyScale, undoing any preview.
        character.rectTransform.sizeDelta = new(currWidth, currHeight);
    }

    public void OriginScale()
    {
        // Only previews the original size; ApplyScale must follow to keep it.
        prevWidth = originWidth;
        prevHeight = originHeight;

        character.rectTransform.sizeDelta = new(originWidth, originHeight);
        prevText.text = $"Preview {prevWidth}x{prevHeight}";
    }

    /// <summary>
    /// Keeps the previewed size as the current size, then fits the slider range to that size.
    /// </summary>
    public void ApplyScale()
    {
        // Reads the kept size back from the RectTransform, so whatever preview is showing becomes
        // current.
        currWidth = character.rectTransform.sizeDelta.x;
        currHeight = character.rectTransform.sizeDelta.y;

        sliderX.maxValue = currWidth;
        sliderY.maxValue = currHeight;

        sliderX.minValue = -currWidth;
        sliderY.minValue = -currHeight;
    }

    public void ScaleToggle()
    {
        // Affects only later width or height edits, not the size already shown.
        keepScale = !keepScale;

        scaleToggler.sprite = keepScale ? scaleActive : scaleInactive;
    }

    public void OpenFileBrowser()
    {
        BrowserProperties bp = new BrowserProperties();
        bp.filter = "PNG files | *.png";
        bp.filterIndex = 0;

        new FileBrowser().OpenFileBrowser(bp, path => StartCoroutine(LoadImage(path)));
    }

    IEnumerator LoadImage(string path)
    {
        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(path))
        {
            yield return uwr.SendWebRequest();

            // On a connection or protocol error the message is logged and the image is left as it
            // was.
            if (uwr.result == UnityWebRequest.Result.ConnectionError || uwr.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log(uwr.error);
                yield break;
            }

            var texture = DownloadHandlerTexture.GetContent(uwr);
            // The sprite covers the whole texture, with its pivot at the centre.
            var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

            character.sprite = sprite;

            // The loaded texture's size becomes the new origin, so OriginScale afterwards restores
            // this image's native size.
            originWidth = texture.width;
            originHeight = texture.height;

            character.rectTransform.sizeDelta = new(originWidth, originHeight);

            sliderX.maxValue = originWidth;
            sliderX.minValue = -originWidth;
            sliderX.value = 0;

            sliderY.maxValue = originHeight;
            sliderY.minValue = -originHeight;
            sliderY.value = 0;
        }
    }
    #endregion
}
