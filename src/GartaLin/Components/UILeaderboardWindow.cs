using System.Collections.Generic;
using System.Linq;
using GartaLin.Classes;

namespace GartaLin.Components
{
    /// <summary>
    /// Таблица рекордов уровня по профилям.
    /// </summary>
    public class UILeaderboardWindow : BaseWindow
    {
        public struct sScoreRecord
        {
            public string profile;
            public bool current;
            public float time;
            public int score;
        }

        /// <summary>Пять лучших результатов уровня (по очкам, затем по времени); пустые строки - прочерк.</summary>
        public static sScoreRecord[] GetScoreBoard(int level)
        {
            var manager = UserProfileManager.GetInstance();
            var current = manager.GetCurrentProfile(false);
            var records = new List<sScoreRecord>();
            // Only profiles that passed the level are listed. The current flag compares each
            // profile by reference with the current profile.
            foreach (var profile in manager.profiles.Where(x => x.IsLevelPassed(level)))
            {
                records.Add(new sScoreRecord { profile = profile.name, current = profile == current, time = profile.GetTime(level), score = profile.GetScore(level) });
            }
            // Equal scores put the lower time first, e.g. 900 points in 62s ranks above 900 in
            // 75s.
            records = records.OrderByDescending(x => x.score).ThenBy(x => x.time).Take(5).ToList();
            // The result always has exactly five rows. Filler rows have score 0, time 0 and
            // current false.
            while (records.Count < 5)
            {
                records.Add(new sScoreRecord { profile = "-" });
            }
            return records.ToArray();
        }

        public static string FormatTime(float time)
        {
            // Fractions are dropped: 125.7 gives "02:05" and 6000 gives "100:00".
            var seconds = (int)time;
            return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
        }
    }
}
