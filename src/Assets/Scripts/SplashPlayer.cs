/*
 * Plays a splash sequence before loading the init scene. Awake logs an analytics event and lists
 * the top-level PNG files in data/splash. Start shows each one in turn on the Image named splash:
 * it fades in over 1 s, holds 3 s and fades out over 1 s, about 5 s per image. The camera
 * background takes the image's bottom-left pixel colour. The static helpers read a file's bytes,
 * decode them into a Texture2D and wrap that in a Sprite.
 */
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class SplashPlayer : MonoBehaviour
{
    string[] files;

    public void Awake()
    {
        Analytics.CustomEvent("EnterSplashScreen");
        files = Directory.GetFiles(PathUtils.GetPath("data/splash/"), "*.png", SearchOption.TopDirectoryOnly);
    }

    IEnumerator Start()
    {
        for (int i = 0; i < files.Length; i++)
        {
            // Rebuilds the relative path from the bare file name and resolves it through PathUtils
            // again.
            var fileName = "data/splash/" + Path.GetFileName(files[i]);
            var splashSprite = GetSprite(PathUtils.GetPath(fileName));


            var image = GameObject.Find("splash").GetComponent<Image>();

            image.sprite = splashSprite;
            image.color = Color.white;

            // GetPixel(0,0) is the bottom-left texel, so the area outside the image blends with
            // that corner.
            Camera.main.backgroundColor = splashSprite.texture.GetPixel(0,0);


            // Alpha is set to 0 instantly and a frame passes before the 1 s fade-in starts, so the
            // new sprite never flashes at full opacity.
            image.CrossFadeAlpha(0f, 0f, true);
            yield return null;
            image.CrossFadeAlpha(1f, 1f, true);

            yield return new WaitForSeconds(3f);

            image.CrossFadeAlpha(0f, 1f, true);

            yield return new WaitForSeconds(1f);
        }





        yield return null;

        Application.LoadLevel("init");
    }




    public static Sprite GetSprite(string filename)
    {
        var texture = LoadTexturePNG(filename);
        if (texture == null) return null;
        // Pivot at the bottom-left corner, 100 pixels per unit, full-rect mesh, no border.
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero, 100f, 0,
            SpriteMeshType.FullRect, new Vector4(0, 0, 0, 0));
    }


    public static byte[] LoadBytes(string path)
    {
        FileInfo fileInfo = new FileInfo(path);
        FileStream fileStream = File.OpenRead(path);
        BinaryReader binaryReader = new BinaryReader(fileStream);
        // Reads the whole file in one call; the length is cast to int.
        var fileContent = binaryReader.ReadBytes((int)fileInfo.Length);
        binaryReader.Close();
        return fileContent;
    }

    public static Texture2D LoadTexturePNG(string path, TextureFormat format = TextureFormat.RGBA32, bool isRepeat = true, bool isMipMap = false, bool compressed = false, int maxsize = -1)
    {

        byte[] fileContent = LoadBytes(path);

        // Starts as a 1x1 texture; LoadImage resizes it to the PNG's dimensions.
        Texture2D tex2D = new Texture2D(1, 1, format, isMipMap);
        tex2D.wrapMode = isRepeat ? TextureWrapMode.Repeat : TextureWrapMode.Clamp;
        tex2D.LoadImage(fileContent);

        return tex2D;
    }
}
