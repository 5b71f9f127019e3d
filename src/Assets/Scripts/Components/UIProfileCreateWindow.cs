/*
 * A modal for creating a player profile. The input is filtered as the user types. Create checks
 * the name and rejects duplicates, then creates and selects the profile. It then moves the UI from
 * the profile select window to the mode select window. Errors are reported through the message
 * window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using GartaLin.Classes;
using GartaLin.Services;
using GartaLin.Utils;

namespace GartaLin.Components
{
    public class UIProfileCreateWindow : BaseWindow
    {

        public static UIProfileCreateWindow instance;
        InputField inputField;

        public override void Awake()
        {
            base.Awake();
            // Other windows open this one through the static instance, and the window starts
            // hidden.
            instance = this;
            inputField = GetComponentInChildren<InputField>();
            inputField.onValueChanged.AddListener(OnValueChanged);
            gameObject.SetActive(false);
        }

        void OnValueChanged(string value)
        {
            // Removes every character that is not a word character or a dot, so "my name!" becomes
            // "myname".
            value = Regex.Replace(value, @"[^\w\._\d]", string.Empty);
            // Setting text fires onValueChanged again with the already cleaned value, and this
            // inequality check ends that second pass without another write.
            if (inputField.text!=value) inputField.text = value;
        }

        public override void Show()
        {
            base.Show();
            inputField.text = string.Empty;
            inputField.Select();
        }

        public bool IsValid(string profile)
        {
            // True only for a non-empty name that has at least one character other than a space.
            return !string.IsNullOrEmpty(profile) && profile.Replace(" ","").Length > 0;
        }

        public void Cancel()
        {
            Hide();
        }

        public void Create()
        {
            SoundManager.GetInstance().PlaySound("assign");
            if (IsValid(inputField.text))
            {
                var name = inputField.text.Trim();

                if (UserProfileManager.GetInstance().GetProfile(name) != null)
                {
                    UIMessageWindow.instance.ShowDialog(TR._("ui.message.alreadyexistsprofile"));
                }
                else
                {
                    UserProfileManager.GetInstance().CreateProfile(name);
                    // The profile must be selected before UIProfileSelectWindow.Cancel runs.
                    // Cancel re-reads selectedIndex from the current profile, so this order lets
                    // it pick up the new one.
                    UserProfileManager.GetInstance().SelectProfile(UserProfileManager.GetInstance().GetProfile(name));
                    UIProfileSelectWindow.instance.RefreshState();
                    UIProfileDisplay.instance.Refresh();
                    Hide();
                    UIProfileSelectWindow.instance.Cancel();
                    UIModeSelectWindow.instance.Show();
                }
            }
            else
            {
                UIMessageWindow.instance.ShowDialog(TR._("ui.message.wrongprofilename"));
            }
            
        }
    }
}
