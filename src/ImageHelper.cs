/*
 * Downloads an image from a URL into a Sprite for a callback, caching it as PNG in Unity's
 * temporary cache folder so later calls with the same URL read from disk instead of the network.
 * LoadImage names the cache file with UrlHash and downloads only when that file is missing. It
 * then always loads the texture from the file via LoadByIO before creating the sprite. A null or
 * empty URL, or a failed download, ends the coroutine without calling the action.
 */
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class ImageHelper
{
    public static IEnumerator LoadImage(string url, System.Action<Sprite> action)
    {
        if (string.IsNullOrEmpty(url))
        {
            yield break;
        }

        string path = url;

        if (!path.Contains("http"))
        {
            path = "http://" + url;
        }

        // The cache file is named after the last path segment of the URL plus a hash of the
        // whole URL, so two URLs that end alike get separate cached files.
        string[] strings = url.Split('/');
        string fileName = strings[strings.Length - 1] + "_" + UrlHash(url);

        //防止文件名太长，保存不了
        int lengthLimit = 100;
        // Keeping the tail preserves the 32-character hash that keeps cache files apart.
        if (fileName.Length > lengthLimit)
            fileName = fileName.Substring(fileName.Length - lengthLimit);

        string savePath = Application.temporaryCachePath + "/" + fileName;

        Texture2D texture2D = null;
        if (!File.Exists(savePath))
        {
            Debug.Log("Load Net: " + path);
#pragma warning disable CS0618 // 类型或成员已过时
            WWW www = new WWW(path);
#pragma warning restore CS0618 // 类型或成员已过时
            yield return www;
            if (www == null || !string.IsNullOrEmpty(www.error))
            {
                yield break;
            }

            texture2D = www.texture;
            var bytes = texture2D.EncodeToPNG();
            File.WriteAllBytes(savePath, bytes);

            Debug.Log("Load Net Success: " + path);


        }

        if (File.Exists(savePath))
        {
            Debug.Log("Load File: " + savePath);
            texture2D = LoadByIO(savePath);
        }

        Sprite m_sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0, 0));
        if (action != null)
        {
            action(m_sprite);
        }
    }

    private static string UrlHash(string url)
    {
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(url));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }

    /// <summary>
    /// Texture2D.LoadImage replaces the 300x372 starting size with the decoded image's own
    /// dimensions.
    /// </summary>
    private static Texture2D LoadByIO(string savePath)
    {
        double StartTime = Time.time;

        FileStream files = new FileStream(savePath, FileMode.Open, FileAccess.Read);
        files.Seek(0, SeekOrigin.Begin);
        byte[] bytes = new byte[files.Length];
        files.Read(bytes, 0, (int)files.Length);
        files.Close();
        files.Dispose();
        files = null;
        int width = 300;
        int height = 372;
        Texture2D Tex2D = new Texture2D(width, height, TextureFormat.RGBA32, false);
        Tex2D.LoadImage(bytes);
        return Tex2D;
    }
}
