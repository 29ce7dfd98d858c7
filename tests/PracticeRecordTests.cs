/*
 * Checks that a practice game's result changes both the player's and the computer's rating and
 * counts. It checks that these records last across Game.NewRun, and that a stored record reads
 * back the same under a culture whose decimal separator is a comma.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class PracticeRecordTests
{
    [Fact]
    public void WinsAndLossesMoveTheRatingsAndOutliveARestart()
    {
        using (var game = new Game())
        {
            PracticeSetting.PracticeMode = true;
            // The EvaluatorLevel preference sets which computer rating the result is scored
            // against, so it is set before every SetWin or SetLose.
            PlayerPrefs.SetInt("EvaluatorLevel", (int)PonanzaQuartette.Search.EvaluatorLevel.Easy);
            PracticeShogiData.SetWin();
            // Both start at 150 (Easy); an even game moves each by K/2 with K = 100 for a new player.
            Assert.Equal(200f, PracticeShogiData.GetPlayerRating(), 2);
            Assert.Equal(100f, PracticeShogiData.GetRating(), 2);
            Assert.Equal(1, PracticeShogiData.GetPlayerWin());
            Assert.Equal(1, PracticeShogiData.GetWin());

            // A first win over a stronger computer pulls the winner most of the way to its rating.
            PlayerPrefs.SetInt("EvaluatorLevel", (int)PonanzaQuartette.Search.EvaluatorLevel.Hard);
            PracticeShogiData.SetWin();
            Assert.Equal(609.28f, PracticeShogiData.GetPlayerRating(), 1);
            Assert.Equal(654.05f, PracticeShogiData.GetRating(), 1);

            // Losing to the Hard computer after two wins counts one loss on each side and lifts
            // the computer's rating above its post-win value.
            PracticeShogiData.SetLose();
            Assert.Equal(1, PracticeShogiData.GetPlayerLose());
            Assert.Equal(1, PracticeShogiData.GetLose());
            Assert.True(PracticeShogiData.GetRating() > 654.05f);

            // After the restart the two wins and one loss remain and only one account record
            // exists, so the restart reloaded the record instead of adding a second one.
            Game.NewRun();
            Assert.Equal(2, PracticeShogiData.GetPlayerWin());
            Assert.Equal(1, PracticeShogiData.GetPlayerLose());
            Assert.Equal(1, PracticeShogiData.AccountNum());
            PracticeSetting.PracticeMode = false;
        }
    }

    [Fact]
    public void RecordsNameTheDanAndKeepTheirPointUnderACommaCulture()
    {
        // Kept so the finally block can put the process culture back for the tests that follow.
        var culture = CultureInfo.CurrentCulture;
        using (var game = new Game())
        {
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                PracticeSetting.PracticeMode = true;
                // The stored rating is written with a point and the record already holds three
                // wins. Under de-DE the comma is the decimal separator, so the asserts require
                // 1700.5 to be read, and written again across NewRun, unchanged.
                PlayerPrefs.SetString("LocalShogiDatas_v125", "guest:guest,1700.5,3,3,3,0,-30,False");
                Game.NewRun();
                Assert.Equal(1700.5f, PracticeShogiData.GetPlayerRating());
                Assert.Equal("三段", PracticeShogiData.GetPlayerDanName());

                PlayerPrefs.SetInt("EvaluatorLevel", (int)PonanzaQuartette.Search.EvaluatorLevel.Hard);
                PracticeShogiData.SetWin();
                float rating = PracticeShogiData.GetPlayerRating();
                Game.NewRun();
                Assert.Equal(rating, PracticeShogiData.GetPlayerRating());
                Assert.Equal(4, PracticeShogiData.GetPlayerWin());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                PracticeSetting.PracticeMode = false;
            }
        }
    }
}
