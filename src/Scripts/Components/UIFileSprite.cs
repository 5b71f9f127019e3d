/*
 * Shows a sprite loaded through SplashPlayer.GetSprite from ce_path, but only when a file exists
 * at path.
 */
using UnityEngine;
using GartaLin;
using UnityEngine.UI;

namespace GartaLin.Components
{
	public class UIFileSprite : MonoBehaviour {

		public string path;
		public string ce_path;

		Image image;

		public void Awake ()
		{
			image=GetComponent<Image>();
			// With no Image on this object the sprite swap is skipped.
			if (image!=null)
			{
				if (System.IO.File.Exists(PathUtils.GetPath(path)))
				{
					image.sprite=SplashPlayer.GetSprite(PathUtils.GetPath(ce_path));
				}
			}
		}
	}

}
