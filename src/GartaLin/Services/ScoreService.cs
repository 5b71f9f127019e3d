/*
 * Keeps per-level best results in the current profile's storage each time a ScoreData event
 * arrives. Keys are built per level by the static helpers and passed through the profile's
 * MODE_PREFIX. Each record is updated by its own rule: more points, more stars, or a shorter time.
 */
using GartaLin.Classes;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Services
{
    /// <summary>
    /// Итог уровня: звезды, время и очки.
    /// </summary>
    public class ScoreData
    {
        public int starsCount;
        public int time;
        public int pointsCount;
    }

    /// <summary>
    /// Очки за сделанное на уровне.
    /// </summary>
    public class PushScoreCmd
    {
        public int score;
    }

    /// <summary>
    /// Лучшие результаты уровней в профиле: больше очков и звезд, меньше времени.
    /// </summary>
    public class ScoreService : SystemServiceMonoBehavior
    {
        public static string GetKeyBestTimeRecord(int level)
        {
            return "best_time_" + level;
        }

        public static string GetKeyBestStarsRecord(int level)
        {
            return "best_stars_" + level;
        }

        public static string GetKeyBestPointsRecord(int level)
        {
            return "best_points_" + level;
        }

        public override void Setup()
        {
            base.Setup();

            this.OnEvent<ScoreData>().Subscribe(x =>
            {
                var level = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;
                var profile = UserProfileManager.GetInstance().GetCurrentProfile();
                var points = profile.MODE_PREFIX(GetKeyBestPointsRecord(level));
                var stars = profile.MODE_PREFIX(GetKeyBestStarsRecord(level));
                var time = profile.MODE_PREFIX(GetKeyBestTimeRecord(level));

                // The ContainsKey check means the first result for a level is stored even when it
                // is zero or negative. After that, only higher points replace it.
                if (!profile.storage.ContainsKey(points) || x.pointsCount > profile.GetStorageInt(points))
                {
                    profile.storage[points] = x.pointsCount;
                }
                // Stars are written only when strictly greater than the stored value.
                if (x.starsCount > profile.GetStorageInt(stars))
                {
                    profile.storage[stars] = x.starsCount;
                }
                // A stored time of 0 means no record yet, and a non-positive time is never saved.
                // Example: with 0 stored, 95 is saved; 80 then replaces it, and 120 does not.
                if (x.time > 0 && (profile.GetStorageInt(time) == 0 || x.time < profile.GetStorageInt(time)))
                {
                    profile.storage[time] = x.time;
                }
            });
        }
    }
}
