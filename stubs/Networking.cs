// Stand-in for Unity's networking (not Unity itself): a texture request reads a local file at
// once, and the texture is decoded with StbImageSharp.
using System;
using System.IO;
using StbImageSharp;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public Result result = Result.InProgress;
        public string error;

        internal string url;
        internal byte[] data;

        /// <summary>
        /// Reads the file, a plain path or a file:// address; a missing file is a connection error.
        /// </summary>
        public object SendWebRequest()
        {
            try
            {
                data = File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
                result = Result.Success;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
            return null;
        }

        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest { url = uri };
    }

    public static class DownloadHandlerTexture
    {
        public static Texture2D GetContent(UnityWebRequest www)
        {
            var image = ImageResult.FromMemory(www.data, ColorComponents.RedGreenBlueAlpha);
            return new Texture2D(image.Width, image.Height, TextureFormat.ARGB32, false) { pixels = image.Data };
        }
    }
}
