/*
 * Sets the Windows desktop wallpaper. The image is copied to a temporary file, the style is
 * written under the current user's Control Panel\Desktop registry key, and the system is then
 * asked to use the copy. Returns true only when SystemParametersInfo reports success. Any
 * exception is logged to the Unity console, and false is returned.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace GartaLin.Classes
{
    public class WallpapersWin32
    {

        [DllImport("user32.dll", EntryPoint = "SystemParametersInfo")]
        public static extern int SystemParametersInfo(uint action, uint uParam, string vParam, uint winIni);


        /// <summary>
        /// Action code for setting the desktop wallpaper.
        /// </summary>
        public static readonly uint SPI_SETDESKWALLPAPER = 20;
        /// <summary>
        /// Combined with SPIF_SENDWININICHANGE, this saves the change to the user profile and tells
        /// running windows about it.
        /// </summary>
        public static readonly uint SPIF_UPDATEINIFILE = 0x1;
        public static readonly uint SPIF_SENDWININICHANGE = 0x2;

        public enum Style : int
        {
            Tiled,
            Centered,
            Stretched
        }

        public static bool Set(string filePath, Style style)
        {
            bool success = false;
            try
            {
                // GetTempFileName returns a full path, so Combine yields that path itself, and the
                // image is copied to that name plus ".jpg".
                string tempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetTempFileName() + ".jpg");
                File.Copy(filePath, tempPath);

                using var key = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop", true);

                // The WallpaperStyle/TileWallpaper pairs are 2/0 for stretched, 1/0 for centered
                // and 1/1 for tiled. Any other value gets the tiled pair.
                switch (style)
                {
                    case Style.Stretched:
                        key.SetValue(@"WallpaperStyle", 2.ToString());
                        key.SetValue(@"TileWallpaper", 0.ToString());
                        break;
                    case Style.Centered:
                        key.SetValue(@"WallpaperStyle", 1.ToString());
                        key.SetValue(@"TileWallpaper", 0.ToString());
                        break;
                    case Style.Tiled:
                    default:
                        key.SetValue(@"WallpaperStyle", 1.ToString());
                        key.SetValue(@"TileWallpaper", 1.ToString());
                        break;
                }
               
               // A nonzero return means the call succeeded.
               success = SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, tempPath, SPIF_UPDATEINIFILE | SPIF_SENDWININICHANGE) != 0;
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.Log(ex);
            }

            return success;
        }

         
    }
}
