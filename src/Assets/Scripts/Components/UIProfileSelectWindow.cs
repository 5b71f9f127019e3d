/*
 * A profile picker built on a fixed set of slot objects taken from listTransform's children. Each
 * slot shows one profile, and a mouse click on a slot moves selectedIndex. The buttons create,
 * remove or select the profile at that index through UserProfileManager. selectedIndex is local UI
 * state that is copied back from the manager's current profile on Awake, Cancel and removal.
 * RefreshState has to run after the profile list changes so that slot visibility and button states
 * match it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Services;
using GartaLin.Utils;

namespace GartaLin.Components
{
    public class UIProfileSelectWindow : BaseWindow
    {

        public static UIProfileSelectWindow instance;
        public int selectedIndex = 0;
        public Button createProfileButton;
        public Button removeProfileButton;
        public Button selectProfileButton;
        public Transform listTransform;
        public Transform[] slots;

        public override void Awake()
        {
            base.Awake();
            instance = this;

            // The child count fixes the number of slots, and that number caps how many profiles
            // can be listed.
            slots = new Transform[listTransform.childCount];

            for (int i = 0; i < listTransform.childCount; i++)
            {
                slots[i] = listTransform.GetChild(i);
                slots[i].gameObject.SetActive(false);
            }

            gameObject.SetActive(false);

            var manager = UserProfileManager.GetInstance();

            selectedIndex = manager.GetCurrentProfileIndex();
        }

        public void Cancel()
        {
            // Throws away a click selection that was never confirmed by re-reading the active
            // profile's index.
            selectedIndex = UserProfileManager.instance.GetCurrentProfileIndex();
            RefreshState();
            Hide();
        }

        public void RefreshState()
        {
            var manager = UserProfileManager.GetInstance();

            for (int i = 0; i < slots.Length;i++)
            {
                // Slot i shows profile i, and slots past the profile count are hidden. For
                // example, 2 profiles with 4 slots leave slots 2 and 3 hidden.
                if (i < manager.profiles.Length)
                {
                    slots[i].gameObject.SetActive(true);
                    slots[i].GetComponentInChildren<Text>(true).text = manager.profiles[i].name;
                }
                else
                {
                    slots[i].gameObject.SetActive(false);
                }
            }

            UpdateSelection();

            // Creation needs a free slot. Removal is enabled only when more than one profile
            // exists, so the last profile can never be removed.
            createProfileButton.interactable = (manager.profiles.Length < slots.Length);
            removeProfileButton.interactable = (manager.profiles.Length > 1);
        }

        public void UpdateSelection()
        {
            for (int i = 0; i < slots.Length; i++)
            {
                // Hidden slots are skipped. The selected slot is drawn opaque with black text, and
                // the others at 0.3 alpha with grey text.
                if (slots[i].gameObject.activeSelf)
                {
                    slots[i].GetComponent<Image>().color = new Color(1,1,1,(selectedIndex != i)?0.3f:1);
                    slots[i].GetComponentInChildren<Text>(true).color = (selectedIndex != i) ? Color.grey : Color.black;
                }
            }
        }

        public void Update()
        {
            // This polling only happens while the window is active, because Unity does not call
            // Update on inactive objects.
            if (Input.GetMouseButtonDown(0))
            {
                int slotIdx = GetSlotIndexUnderCursor();
                if (slotIdx > -1)
                {
                    selectedIndex = slotIdx;
                    UpdateSelection();
                }
            }
        }

        public int GetSlotIndexUnderCursor()
        {
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
            pointerEventData.position = Input.mousePosition;
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerEventData, results);
            if (results.Count > 0)
            {
                // Only the topmost raycast hit counts. IndexOf returns -1 unless that hit is one
                // of the slot transforms itself.
                return Array.IndexOf(slots, results[0].gameObject.transform);
            }

            return -1;
        }

        public void OnCreate()
        {
            SoundManager.GetInstance().PlaySound("assign");

            // With more than three profiles, a max-count message is shown instead of opening the
            // create window.
            if (UserProfileManager.GetInstance().profiles.Length > 3)
            {
                UIMessageWindow.instance.ShowDialog(TR._("ui.message.maxprofilecount"));
            }
            else
            {
                UIProfileCreateWindow.instance.Show();
            }

        
        }

        public void OnRemove()
        {
            SoundManager.GetInstance().PlaySound("assign");
            // Acts only when the selected slot holds a profile. The removal runs inside the
            // prompt's OK callback, and cancelling does nothing.
            if (slots[selectedIndex].gameObject.activeSelf)
            {
                UIPromptWindow.instance.ShowPrompt
                    (TR._("ui.message.suredeleteprofile"), delegate()
                {
                    // The selected flag is read before removal, because afterwards selectedIndex
                    // no longer refers to the removed profile.
                    var hasSelection = false;
                    // check if selected index == current profile index
                    if (UserProfileManager.instance.profiles[selectedIndex].selected)
                    {
                        hasSelection = true; 
                    }

                    UserProfileManager.instance.RemoveProfile(selectedIndex);

                    if (hasSelection)
                    {
                        // When the active profile is removed, the first remaining profile becomes
                        // current and the display label is refreshed to show it.
                        UserProfileManager.instance.SelectProfile(UserProfileManager.instance.profiles[0]);
                        selectedIndex = UserProfileManager.instance.GetCurrentProfileIndex();
                        RefreshState();
                        UIProfileDisplay.instance.Refresh();
                    }
                    else
                    {
                        selectedIndex = UserProfileManager.instance.GetCurrentProfileIndex();
                        RefreshState();
                    }
                    
                }, delegate()
                {
          
                });
            }
        }

        public void OnSelect()
        {
            SoundManager.GetInstance().PlaySound("assign");
            // Makes the highlighted slot the current profile and saves the manager state before
            // closing.
            UserProfileManager.instance.SelectProfile(UserProfileManager.instance.profiles[selectedIndex]);
            UIProfileDisplay.instance.Refresh();
			UserProfileManager.GetInstance ().Save ();
            Hide();
        }
    }

}
