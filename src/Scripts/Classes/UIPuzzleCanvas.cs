/*
 * Labels a puzzle scene from its name and, on Back, loads the map scene through the preloader.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Utils;

namespace GartaLin.Classes
{
    public class UIPuzzleCanvas : MonoBehaviour
    {
		public TextMesh textMesh;

        public void Awake()
        {
			// The scene name needs a number after its first underscore; puzzle_3 gives the key
			// puzzle_name_3.
			int idx = int.Parse(Application.loadedLevelName.Split('_')[1]);

			textMesh.text = TR._("puzzle_name_"+idx);
        }

        public void Back()
        {
			if(GartaLin.Services.PreloaderService.instance!=null)
			{
				GartaLin.Services.PreloaderService.instance.LoadScene(GartaLin.Components.UIGlobalMapWindow.GetMapScene());
			}
        }
	}
}
