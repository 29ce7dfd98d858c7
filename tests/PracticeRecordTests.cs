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

            PracticeShogiData.SetLose();
            Assert.Equal(1, PracticeShogiData.GetPlayerLose());
            Assert.Equal(1, PracticeShogiData.GetLose());
            Assert.True(PracticeShogiData.GetRating() > 654.05f);

            Game.NewRun();
            Assert.Equal(2, PracticeShogiData.GetPlayerWin());
            Assert.Equal(1, PracticeShogiData.GetPlayerLose());
            Assert.Equal(1, PracticeShogiData.AccountNum());
            PracticeSetting.PracticeMode = false;
        }
    }
}
