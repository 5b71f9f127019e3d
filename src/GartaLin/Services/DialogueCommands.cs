/*
 * Message types for showing a named dialogue, optionally adding an input layer, and hiding it.
 */
using UnityEngine;
using UnityEngine.UI;
using uFrame.Kernel;
using GartaLin.Components;
using GartaLin.Classes;

namespace GartaLin.Services
{
    public class ShowDialogueCmd
    {
        public string name;
        public bool addInputLayer = true;
    }

    public class HideDialogueCmd
    {
    }
}
