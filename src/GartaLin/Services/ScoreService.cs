using uFrame.Kernel;

namespace GartaLin.Services
{
    /// <summary>
    /// Лучшие результаты уровней в профиле: очки, звезды и время.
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
    }
}
