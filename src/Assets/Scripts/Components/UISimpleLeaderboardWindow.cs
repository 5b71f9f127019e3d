/*
 * A compact leaderboard showing five score records for the current level. The records come from
 * UILeaderboardWindow's score board and are written into three parallel text columns, with the
 * current player's row in bold.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Classes;
using uFrame.Kernel;
using GartaLin.Services;

namespace GartaLin.Components
{
    public class UISimpleLeaderboardWindow : BaseWindow
    {
        public static UISimpleLeaderboardWindow instance;

        public Text[] profileColumn;
        public Text[] timeColumn;
        public Text[] scoreColumn;

        public override void Awake()
        {
            base.Awake();
            gameObject.SetActive(false);
            instance = this;


        }

        public override void Show ()
	    {
	        // The table is filled before base.Show, so the window appears with up-to-date data.
	        var records = UILeaderboardWindow.GetScoreBoard(uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel);

            FillTable(records);

            base.Show();
        }

        public void FillTable(UILeaderboardWindow.sScoreRecord[] records)
        {
            // Expects at least five records and at least five Texts in each column, otherwise an
            // IndexOutOfRangeException is thrown. Times are formatted by
            // UILeaderboardWindow.FormatTime.
            for (int i = 0; i < 5; i++)
            {
                profileColumn[i].text = records[i].profile;
                profileColumn[i].fontStyle = (records[i].current) ? FontStyle.Bold : FontStyle.Normal;

                timeColumn[i].text = UILeaderboardWindow.FormatTime(records[i].time);
                timeColumn[i].fontStyle = (records[i].current) ? FontStyle.Bold : FontStyle.Normal;

                scoreColumn[i].text = records[i].score.ToString();
                scoreColumn[i].fontStyle = (records[i].current) ? FontStyle.Bold : FontStyle.Normal;
            }
        }
    }
}
