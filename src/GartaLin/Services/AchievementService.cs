/*
 * Counts gameplay events in the current profile and unlocks achievements from config. Each
 * AchievementCounterEvent adds its count to the profile counter named by ev. Every section of the
 * achievements table whose event key matches is then checked. A section that is still locked and
 * whose counter has reached its count key is unlocked and announced with an
 * AchievementUnlockedEvent.
 */
using GartaLin.Classes;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Services
{
    public class AchievementCounterEvent
    {
        public string ev;
        /// <summary>
        /// Amount added to the counter. The unlock threshold is compared with the accumulated
        /// total, not with this value.
        /// </summary>
        public int count;
    }

    public class AchievementUnlockedEvent
    {
        public string name;
    }

    /// <summary>
    /// Достижения: счетчики событий в профиле; достижение из config/achievements.ini
    /// (секция - имя, ключи event и count) открывается, когда его счетчик дошел до count.
    /// </summary>
    public class AchievementService : SystemServiceMonoBehavior
    {
        public override void Setup()
        {
            base.Setup();
            this.OnEvent<AchievementCounterEvent>().Subscribe(x =>
            {
                var profile = UserProfileManager.GetInstance().GetCurrentProfile();
                profile.IncreaseCounter(x.ev, x.count);
                foreach (var section in ConfigDatabase.instance.GetTable("achievements").Sections)
                {
                    // The count key falls back to "1" when the lookup gives null, so such an
                    // achievement opens on the first matching event.
                    if (section.Keys["event"] == x.ev && !profile.IsAchievementUnlocked(section.SectionName)
                        && profile.GetCounter(x.ev) >= int.Parse(section.Keys["count"] ?? "1"))
                    {
                        profile.UnlockAchievement(section.SectionName);
                        Publish(new AchievementUnlockedEvent { name = section.SectionName });
                    }
                }
            });
        }
    }
}
