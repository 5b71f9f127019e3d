/*
 * Attributes for settings properties that convert between a property's value and a list of display
 * strings. Each BaseOption subclass lists its possible strings, writes a chosen string into the
 * property through reflection, and reads the current value back as one of those strings.
 * OptionBinding ties one attribute to its property and target object and forwards these calls. The
 * fullscreen, display and resolution options set delayFlag, which OptionBinding reports through
 * IsDelay.
 */
using UnityEngine;
using System.Reflection;
using System;
using System.Linq;

namespace GartaLin.Classes 
{
    [AttributeUsage(AttributeTargets.Property)]
    public class BaseOption : System.Attribute
    {
        /// <summary>
        /// Set only by subclass constructors; it stays false in the base class.
        /// </summary>
        protected bool delayFlag;
        private string name;
        private string tag;

        public BaseOption(string tag, string name)
        {
            this.tag = tag;
            this.name = name;
        }

        public bool GetDelayFlag()
        {
            return this.delayFlag;
        }

        public string GetTag()
        {
            return tag;
        }

        public string GetName()
        {
            return name;
        }

        public virtual string[] GetPossibleValues()
        {
            return new string[0];
        }

        public virtual void SetStringValue(PropertyInfo info, object obj, string value)
        {
        }

        public virtual string GetCurrentValue(PropertyInfo info, object obj)
        {
            // The default shows the property value through its ToString.
            return info.GetValue(obj, null).ToString();
        }

        public virtual void PostApply(PropertyInfo info, object obj)
        {
            
        }
    }

    public class BoolOption : BaseOption
    {
        private bool[] valuesMap = new bool[] { true, false };
        private string[] possibleValues = new string[] { "_OPTION_ON", "_OPTION_OFF" };

        public BoolOption(string tag, string name) : base(tag, name)
        {
        }

        public override string[] GetPossibleValues()
        {
            return possibleValues;
        }

        public override void SetStringValue(PropertyInfo info, object obj, string value)
        {
            base.SetStringValue(info, obj, value);
            // An unknown string falls back to index 0, which stores true.
            var idx = Array.IndexOf(possibleValues, value);
            if (idx < 0)
            {
                idx = 0;
            }

            info.SetValue(obj, valuesMap[idx], null);
        }

        public override string GetCurrentValue(PropertyInfo info, object obj)
        {
            var val = (bool)info.GetValue(obj, null);
            if (val == true)
            {
                return possibleValues[0];
            }
            else
            {
                return possibleValues[1];
            }
        }
    }

    public class FullscreenOption : BoolOption
    {
        public FullscreenOption(string tag, string name) : base(tag, name)
        {
            this.delayFlag = true;
        }
    }

    public class VolumeOption : BaseOption
    {
        /// <summary>
        /// The ten steps "0"–"10" map to property values 0–100 in steps of 10.
        /// </summary>
        private int[] valuesMap = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
        private string[] possibleValues = new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10" };

        public VolumeOption(string tag, string name) : base(tag, name)
        {
        }

        public override string[] GetPossibleValues()
        {
            return possibleValues;
        }

        public override void SetStringValue(PropertyInfo info, object obj, string value)
        {
            base.SetStringValue(info, obj, value);
            var idx = Array.IndexOf(possibleValues, value);
            if (idx < 0)
            {
                idx = 0;
            }

            // E.g., "7" stores 70, and an unknown string stores 0.
            info.SetValue(obj, valuesMap[idx] * 10, null);
        }

        public override string GetCurrentValue(PropertyInfo info, object obj)
        {
            // Divides by 10 and rounds, e.g., 73 gives 7 and shows "7"; a value with no matching
            // step shows "0".
            var val = Mathf.RoundToInt((float)info.GetValue(obj, null) / 10f);
            var idx = Array.IndexOf(valuesMap, val);

            if (idx < 0)
            {
                idx = 0;
            }

            return possibleValues[idx];
        }
    }

    public class DisplayOption : BaseOption
    {
        public DisplayOption(string tag, string name) : base(tag, name)
        {
            this.delayFlag = true;
        }

        public override string[] GetPossibleValues()
        {
            var result = new System.Collections.Generic.List<string>();
            // One entry per connected display, given as its index; e.g., two displays give "0" and
            // "1".
            for (var i = 0; i < Display.displays.Length; i++)
            {
                result.Add(i.ToString());
            }

            return result.ToArray();
        }

        public override void SetStringValue(PropertyInfo info, object obj, string value)
        {
            base.SetStringValue(info, obj, value);
            // Int32.Parse throws FormatException on a non-numeric string.
            info.SetValue(obj, Int32.Parse(value), null);
        }

        public override string GetCurrentValue(PropertyInfo info, object obj)
        {
            return ((int)info.GetValue(obj, null)).ToString();
        }

        public override void PostApply(PropertyInfo info, object obj)
        {
            // Reads the value and writes it back unchanged, so the property setter runs again with
            // the same value.
            info.SetValue(obj, Int32.Parse(GetCurrentValue(info, obj)), null);
        }
    }

    public class ResolutionOption : BaseOption
    {
        public ResolutionOption(string tag, string name) : base(tag, name)
        {
            this.delayFlag = true;
        }

        public override string[] GetPossibleValues()
        {
            // Keeps only resolutions wider than 1000 and taller than 760, formatted like
            // "1280x800".
            return Screen.resolutions.Where(x => x.width > 1000 && x.height > 760).Select(x => x.width + "x" + x.height).ToArray();
        }

        public override void SetStringValue(PropertyInfo info, object obj, string value)
        {
            base.SetStringValue(info, obj, value);
            // The string is stored as given, without checking it against GetPossibleValues.
            info.SetValue(obj, value, null);
        }

        public override string GetCurrentValue(PropertyInfo info, object obj)
        {
            return (string)info.GetValue(obj, null);
        }
    }

    public class QualityOption : BaseOption
    {
        private int[] valuesMap = new int[] { 0, 1, 2, 3, 4 };
        private string[] possibleValues = new string[] { "_OPTION_Q_LOWEST", "_OPTION_Q_LOW", "_OPTION_Q_NORMAL", "_OPTION_Q_HIGH", "_OPTION_Q_ULTRA" };

        public QualityOption(string tag, string name) : base(tag, name)
        {
        }

        public override string[] GetPossibleValues()
        {
            return possibleValues;
        }

        public override void SetStringValue(PropertyInfo info, object obj, string value)
        {
            base.SetStringValue(info, obj, value);
            // An unknown string falls back to the lowest quality, index 0.
            var idx = Array.IndexOf(possibleValues, value);
            if (idx < 0)
            {
                idx = 0;
            }

            info.SetValue(obj, valuesMap[idx], null);
        }

        public override string GetCurrentValue(PropertyInfo info, object obj)
        {
            // Values outside 0–4 are shown as the lowest quality.
            var val = (int)info.GetValue(obj, null);
            var idx = Array.IndexOf(valuesMap, val);

            if (idx < 0)
            {
                idx = 0;
            }

            return possibleValues[idx];
        }
    }

    /// <summary>
    /// Pairs one attributed property with the object that holds it, so callers can read and set it
    /// by string without reflection.
    /// </summary>
    public class OptionBinding
    {
        public PropertyInfo info;
        public BaseOption attribute;
        public object target;
        public object latestValue;

        public OptionBinding(PropertyInfo info, BaseOption attribute, object target)
        {
            this.info = info;
            this.attribute = attribute;
            this.target = target;
        }

        public string GetCurrentValue()
        {
            return attribute.GetCurrentValue(info, target);
        }

        public void SetValue(string value)
        {
            attribute.SetStringValue(info, target, value);
        }

        public bool IsDelay()
        {
            return attribute.GetDelayFlag() == true;
        }

        public virtual void PostApply()
        {
            this.attribute.PostApply(this.info, target);
        }
    }
}
