/*
 * Swaps the attached Image's sprite for data/logo_ce.png, but only when data/logo.png exists; both
 * are resolved through PathUtils.GetPath.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

namespace GartaLin.Components
{
	public class UIGameLogo : MonoBehaviour {

		Image image;

		public void Awake ()
		{
			image=GetComponent<Image>();
			if (image!=null)
			{
				string path = "data/logo.png";
				string ce_path = "data/logo_ce.png";
				if (File.Exists(PathUtils.GetPath(path)))
				{
					// Logs the resolved path that is about to be loaded.
					Debug.Log(PathUtils.GetPath(ce_path));
					image.sprite=SplashPlayer.GetSprite(PathUtils.GetPath(ce_path));
				}
			}
		}
	}
}
