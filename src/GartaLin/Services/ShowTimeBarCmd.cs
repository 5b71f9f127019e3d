/*
 * Message type carrying the ITaskTarget whose time bar should be shown.
 */
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Services
{
    public class ShowTimeBarCmd
    {
        public ITaskTarget target;
    }
}
