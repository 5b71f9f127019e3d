/*
 * Window that, after the player confirms a localized prompt, sets a numbered wallpaper image as
 * the stretched desktop wallpaper through WallpapersWin32. It starts hidden and is reached through
 * a static instance.
 */
using GartaLin.Classes;
using GartaLin.Utils;
using UnityEngine;
using UnityEngine.UI;
using GartaLin;

namespace GartaLin.Components
{
	public class UIWallpapersWindow : BaseWindow
	{
		public static UIWallpapersWindow instance;

		public override void Awake ()
		{
			base.Awake ();

			gameObject.SetActive (false);
			instance = this;
		}

		static System.Action adj;

		public void SetWallpaper(int idx)
		{
			UIPromptWindow.instance.ShowPrompt (TR._ ("ui.wallpaper.prompt"), 
				() => { SetWallpaperInternal(idx);}, 
				() => {}
			);
		}

		private void SetWallpaperInternal(int idx)
		{
			// For example, idx 3 resolves data/wallpapers/3.jpg through PathUtils.
			string path = PathUtils.GetPath (string.Format ("data/wallpapers/{0}.jpg", idx));
			WallpapersWin32.Set (path, WallpapersWin32.Style.Stretched);
		}

		public override void Show ()
		{
			base.Show ();
		}
	}
}
