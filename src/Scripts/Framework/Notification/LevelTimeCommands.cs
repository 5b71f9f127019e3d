/*
 * Message classes: two carry a float time, and one is an empty day-left notice.
 */
using UnityEngine;
using uFrame.Kernel;
using GartaLin.Classes;

namespace GartaLin.Services
{
    public class PushDayTimeCmd
    {
        public float time;
    }

    public class PushLevelTimeCmd
    {
        public float time;
    }

    public class DayLeftEvent
    {

    }


}
