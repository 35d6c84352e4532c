/*
 * Lets the user pick a PNG through a file browser, loads it in a coroutine with UnityWebRequest,
 * and shows it as a sprite on one UI Image.
 */
using UnityEngine;
using UnityEngine.UI;
using AnotherFileBrowser.Windows;
using System.Collections;
using UnityEngine.Networking;

public class FilePicker : MonoBehaviour
{
    [SerializeField] private Image image;

    [SerializeField] private short width, height;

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

            if (uwr.result == UnityWebRequest.Result.ConnectionError || uwr.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log(uwr.error);
                yield break;
            }

            var texture = DownloadHandlerTexture.GetContent(uwr);
            // The sprite covers the serialized width and height measured from the texture's
            // bottom-left corner, not the texture's own size; 200x300 on a 400x400 texture shows
            // its lower-left part.
            var sprite = Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));

            image.sprite = sprite;
        }
    }
}
