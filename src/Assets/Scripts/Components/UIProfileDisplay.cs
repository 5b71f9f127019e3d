/*
 * Shows the current profile's name as a localized label and opens the profile select window on
 * request.
 */
using GartaLin.Classes;
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Services;
using GartaLin.Utils;

namespace GartaLin.Components
{
    class UIProfileDisplay : MonoBehaviour
    {
        public static UIProfileDisplay instance;
        Text text;

        public void Awake()
        {
            instance = this;
            text = GetComponentInChildren<Text>();
            text.text = string.Empty;
        }


        public void Refresh()
        {
            // When there is no current profile, the label is cleared instead of formatted.
            var profile = UserProfileManager.GetInstance().GetCurrentProfile(false);

            text.text = profile == null ? string.Empty : GetProfileString(profile.name);
        }

        private string GetProfileString(string name)
        {
            // The localized "ui.profile.display" string supplies the layout, and the name fills
            // {0}.
            return string.Format(TR._("ui.profile.display"), name);
        }

        public void SelectProfile()
        {
            SoundManager.GetInstance().PlaySound("assign");
            UIProfileSelectWindow.instance.Show();
            UIProfileSelectWindow.instance.RefreshState();
        }
    }
}
