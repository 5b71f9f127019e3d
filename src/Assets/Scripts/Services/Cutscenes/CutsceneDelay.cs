/*
 * Cutscene whose final step only waits for delay seconds, 5 by default, and does nothing else.
 */
using System.Collections;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Classes.CharacterActions;
using GartaLin;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Cutscenes
{
	public class CutsceneDelay : Cutscene
	{
		public float delay = 5.0f;

		private void Awake()
		{

		}

		public override IEnumerator RunSceneFinal ()
		{
			yield return new WaitForSeconds (delay);
		}
	}
}
