/*
 * Drives practice games through the scene. The lobby practice button loads the PracticeShogi
 * level, and each test waits for GameSt to reach STM before touching the board. One test plays a
 * move, resigns and checks that the loss is recorded. The other reloads until the player moves
 * second and checks that the computer's first move is reported from the player's side.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PracticeTests
{
    /// <summary>
    /// Leaves the game waiting at STM in the PracticeShogi level; the caller owns and disposes the
    /// returned Game.
    /// </summary>
    static Game StartPractice()
    {
        var game = new Game();
        game.Do("press Native OnPractice");
        game.Do("press PracticeSetting LoadPracticeMode");
        game.Until(() => GlobalManager.GameSt == GlobalManager.State.STM);
        return game;
    }

    [Fact]
    public void PracticeGameFromLobbyToResignation()
    {
        using (var game = StartPractice())
        {
            Assert.Equal("PracticeShogi", Application.loadedLevelName);
            Assert.True(game.Saw("[sound] game_start"));
            int ply = GlobalManager.GetPly().Value;
            // Moves are listed with a sign and two two-digit squares; one of these two pawn pushes
            // is expected among the legal first moves.
            string move = GlobalManager.GetMoves().First(m => m.StartsWith("+7776") || m.StartsWith("+3334"));
            // For "+7776", from is 77 and to is 76.
            int from = int.Parse(move.Substring(1, 2)), to = int.Parse(move.Substring(3, 2));
            game.Do(Game.Tap(from));
            // With 77 selected, the renderer on black76 is hidden while the one on black75 is
            // shown.
            Assert.False(GameObject.Find("black" + to).renderer.enabled);
            Assert.True(GameObject.Find("black" + (to - 1)).renderer.enabled);
            game.Do(Game.Tap(to));
            Assert.NotNull(GameObject.Find("pieceFU_F" + to));
            // Waits two plies: the player's move and the computer's reply.
            game.Until(() => GlobalManager.GetPly() == ply + 2 && GlobalManager.GameSt == GlobalManager.State.STM);
            // Every listed move keeps the "+" sign, so the list is given from the player's side.
            Assert.All(GlobalManager.GetMoves(), m => Assert.StartsWith("+", m));

            game.Do("key escape");
            game.Do("answer 1");
            game.Until(() => game.Saw("もう一度闘いますか"));
            Assert.Equal(1, PracticeShogiData.GetPlayerLose());
            Assert.Equal(1, PlayerPrefs.GetInt("Log.PracticeGuestLose"));
            game.Do("answer 0");
            game.Until(() => Application.loadedLevelName == "Opening");
        }
    }

    [Fact]
    public void SecondPlayerSeesTheComputersFirstMoveTurnedRound()
    {
        using (var game = new Game())
        {
            game.Do("press Native OnPractice");
            game.Do("press PracticeSetting LoadPracticeMode");
            // Reloads the level until GetColor() is 1, failing the test after 40 tries.
            for (int tries = 0; GlobalManager.GetColor() != 1; tries++)
            {
                Assert.True(tries < 40);
                game.Until(() => GlobalManager.GameSt == GlobalManager.State.STM);
                if (GlobalManager.GetColor() == 1) break;
                Application.LoadLevel("PracticeShogi");
                game.Run(0.1f);
            }
            game.Until(() => GlobalManager.GameSt == GlobalManager.State.STM);
            Assert.Equal(1, GlobalManager.GetPly() % 2);
            Assert.NotNull(GameObject.Find("pieceOU_F59"));
            Assert.NotNull(GameObject.Find("pieceOU_E51"));
            Assert.Contains("+7776FU", GlobalManager.GetMoves());
            // Turn flips the sign and maps each square to ten minus its file and rank: 77 becomes
            // 33 and 76 becomes 34. A drop's 00 origin stays 00, and 55 maps to itself.
            Assert.Equal("-3334FU", GlobalManager.Turn("+7776FU"));
            Assert.Equal("-0055KA", GlobalManager.Turn("+0055KA"));
        }
    }
}
