/*
 * Saves either of two assigned textures as a PNG in the user's Downloads folder, as card.png or
 * counter.png. Each texture is first copied into a readable Texture2D through a temporary render
 * texture, then encoded, written and destroyed.
 */
using System;
using System.IO;
using UnityEngine;

public class ImageDownloader : MonoBehaviour
{
    [SerializeField] private string fileName;

    [SerializeField] private Texture cardTexture, counterTexture;

    public void DownloadNewCard()
    {
        var thisTexture = TextureTo2D(cardTexture);

        // The file name is fixed, so each save replaces the previous file of the same name.
        string filePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads"), "card.png");

        File.WriteAllBytes(filePath, thisTexture.EncodeToPNG());
        Destroy(thisTexture);
    }

    public void DownloadNewCounter()
    {
        var thisTexture = TextureTo2D(counterTexture);

        string filePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads"), "counter.png");

        File.WriteAllBytes(filePath, thisTexture.EncodeToPNG());
        Destroy(thisTexture);
    }

    private Texture2D TextureTo2D(Texture texture)
    {
        Texture2D texture2d = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);
        RenderTexture currentRT = new RenderTexture(texture.width, texture.height, 0, RenderTextureFormat.ARGB32);
        // ReadPixels copies from whichever render texture is active, so currentRT is made active
        // here and reset to null afterwards.
        RenderTexture.active = currentRT;

        Graphics.Blit(texture, currentRT);
        texture2d.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
        // Commits the pixels just read into the texture before it is returned.
        texture2d.Apply();
        RenderTexture.active = null;
        currentRT.Release();
        // The temporary render texture is freed here; the returned Texture2D is destroyed by the
        // caller after encoding.
        Destroy(currentRT);

        return texture2d;
    }
}
