/*
 * Tracks castle parts bought with stars. Stars left are the map's star total minus the amount
 * spent so far. Both the spent total and each part's unlocked flag live in the current profile
 * under keys passed through its MODE_PREFIX. A purchase updates both, saves the profile and
 * publishes the new remainder.
 */
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine;
using uFrame.Kernel;

namespace GartaLin.Components
{
    /// <summary>
    /// Замок: части покупаются за собранные на уровнях звезды, купленные хранятся в профиле.
    /// </summary>
    public class CastleController : MonoBehaviour
    {
        public static CastleController instance;

        public ParticleSystem fx;

        public void Awake()
        {
            // The static instance points to whichever controller ran Awake last.
            instance = this;
        }

        private UserProfile Profile
        {
            get { return UserProfileManager.GetInstance().GetCurrentProfile(); }
        }

        /// <summary>Звезды, оставшиеся после покупок.</summary>
        public int Rest
        {
            // For example, 12 stars earned with 5 spent leaves 7.
            get { return UIGlobalMapWindow.GetStarsCount(Profile) - Profile.GetStorageInt(Profile.MODE_PREFIX("castle_spent")); }
        }

        public bool IsUnlocked(string name)
        {
            return Profile.GetStorageBool(Profile.MODE_PREFIX("castle_" + name));
        }

        public bool TryBuy(string name, int price)
        {
            // A part that is already owned costs nothing again, and a purchase that would take
            // Rest below zero is refused.
            if (IsUnlocked(name) || Rest < price)
            {
                return false;
            }
            var profile = Profile;
            profile.storage[profile.MODE_PREFIX("castle_" + name)] = true;
            // The spent total is read again and increased by the price, so Rest drops by exactly
            // that price.
            profile.storage[profile.MODE_PREFIX("castle_spent")] = profile.GetStorageInt(profile.MODE_PREFIX("castle_spent")) + price;
            UserProfileManager.GetInstance().Save();
            // Published after saving, with Rest recalculated from the updated profile.
            uFrame.Kernel.uFrameKernel.Instance.Publish(new UpdateStarRestEvent { rest = Rest });
            return true;
        }

        public void ShowFX(Vector3 position)
        {
            SoundManager.GetInstance().PlaySound("building_upgrade");
            fx.transform.position = position;
            fx.Play(true);
        }
    }
}
