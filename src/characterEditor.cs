/*
 * Moves and resizes a UI Toolkit element named "Character", using the same workflow as the uGUI
 * counter editor. Sliders set its left and bottom style offsets. The scale panel previews a typed
 * width and height, and a loaded PNG becomes its background image and size. ScaleOpen and
 * ApplyScale read the element's computed layout, while the other methods write inline style
 * values. ScaleOpen must run before width or height edits. The origin size starts at 768x1024.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.UIElements;
using UnityEngine.Networking;
using AnotherFileBrowser.Windows;

public class characterEditor : MonoBehaviour
{
	#region character
	[SerializeField] private UnityEngine.UI.Image scaleToggler;
	private bool keepScale = false;
	[SerializeField] private Sprite scaleActive, scaleInactive;
	[SerializeField] private TMP_Text prevText, currText, originText;
	private float
		prevWidth, prevHeight,
		currWidth, currHeight,
		originWidth = 768f,
		originHeight = 1024f;

    [SerializeField] private UnityEngine.UI.Slider sliderX, sliderY;
    [SerializeField] private UIDocument document;
    private VisualElement chara;
    #endregion
    private void OnEnable()
    {
        var root = document.rootVisualElement;

        chara = root.Q<VisualElement>("Character");

        // The starting ranges equal plus or minus the default 768x1024 origin; ApplyScale later
        // fits them to the applied size.
        sliderX.minValue = -768f;
        sliderX.maxValue = 768f;

        sliderY.minValue = -1024f;
        sliderY.maxValue = 1024f;
    }

    #region CharacterTab

    public void HorizontalChange(float value)
    {
        // The slider value is used directly as the left offset in pixels.
        chara.style.left = value;
    }

    public void VerticalChange(float value)
    {
        chara.style.bottom = value;
    }

    public void ResetPosition()
    {
        sliderX.value = 0f;
        sliderY.value = 0f;
    }

    public void ScaleOpen()
    {
        // The layout size is zero before the element has been laid out; that leaves prevWidth or
        // prevHeight at zero, and the width and height handlers then ignore input.
        currWidth = chara.layout.width;
        currHeight = chara.layout.height;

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
            if (prevWidth != 0)
            {
                // Example: with keepScale, preview 768x1024 and input 384 give a factor of 0.5 and
                // a size of 384x512; without keepScale the height stays 1024.
                float factor = newWidth / prevWidth;
                float newHeight = prevHeight * factor;

                prevWidth = newWidth;
                prevHeight = keepScale ? newHeight : prevHeight;

                chara.style.width = newWidth;
                chara.style.height = keepScale ? newHeight : prevHeight;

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
                // Mirror of WidthChange: with keepScale, preview 768x1024 and input height 512
                // give a width of 384.
                float factor = newHeight / prevHeight;
                float newWidth = prevWidth * factor;

                prevWidth = keepScale ? newWidth : prevWidth;
                prevHeight = newHeight;

                chara.style.height = newHeight;
                chara.style.width = keepScale ? newWidth : prevWidth;

                prevText.text = $"Preview {prevWidth}x{prevHeight}";
            }
        }
    }

    public void CancelScale()
    {
        // Restores the size recorded by ScaleOpen or ApplyScale.
        chara.style.height = currHeight;
        chara.style.width = currWidth;
    }

    public void OriginScale()
    {
        // Only previews the original size; ApplyScale must follow to keep it.
        prevWidth = originWidth;
        prevHeight = originHeight;

        chara.style.width = originWidth;
        chara.style.height = originHeight;

        prevText.text = $"Preview {prevWidth}x{prevHeight}";
    }

    public void ApplyScale()
    {
        currHeight = chara.layout.height;
        currWidth = chara.layout.width;

        // The position range becomes plus or minus the applied size.
        sliderX.maxValue = currWidth;
        sliderY.maxValue = currHeight;

        sliderX.minValue = -currWidth;
        sliderY.minValue = -currHeight;
    }

    public void ScaleToggle()
    {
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

            // On a connection or protocol error the message is logged and the element is left as
            // it was.
            if (uwr.result == UnityWebRequest.Result.ConnectionError || uwr.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log(uwr.error);
                yield break;
            }

            var texture = DownloadHandlerTexture.GetContent(uwr);
            var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

            // The whole texture becomes the element's background, and its pixel size becomes the
            // new origin and element size, so OriginScale afterwards restores this native size.
            chara.style.backgroundImage = new StyleBackground(sprite);

            originWidth = texture.width;
            originHeight = texture.height;

            chara.style.width = originWidth;
            chara.style.height = originHeight;
        }
    }
    #endregion
}
