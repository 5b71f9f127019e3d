/*
 * Empty class that carries no data, so only its type can matter.
 */
using uFrame.Kernel;
using UnityEngine;
using UniRx;

namespace GartaLin
{
    public class UIResourceManagerShowFXEvent
    {
        

    }   
}
