/*
 * Plays the single-player quiz through its menu commands and checks the round, question, timer and
 * score texts, plus what ends up in the server file and prefs. Ready waits for an open question.
 * Answers come from Game.Answer and shots from Game.Shoot, so each test knows in advance which
 * answers are right and whether a shot scores.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SingleplayerTests
{
    static SPGameUi Ui { get { return Driver.Objects.Select(o => o.GetComponent<SPGameUi>()).FirstOrDefault(ui => ui != null); } }

    static bool Ready()
    {
        return Ui != null && Game.Asking(Ui.questionUI, Ui.timerSlider);
    }

    [Fact]
    public void WholeGameOfThreeRounds()
    {
        using Game game = new Game("Anna Berg");
        game.Run("SingleplayerStart");
        int goals = 0;
        // goal, miss, wrong, timer runs out, ...
        string plan = "GMWTGWGMWGGWGWG";
        // One plan letter per question, 5 per round over 3 rounds. G answers right and scores, and
        // M answers right but taps once so the shot misses. W answers wrong and gets no shot, and
        // T waits up to 16 s for the timer to close the question.
        for (int n = 0; n < 15; n++)
        {
            game.Until(Ready);
            // For n = 7 this expects round 2, question 3 and a 13-second timer; the timer shortens
            // from 15 to 13 to 10 across the rounds.
            Assert.Equal("Runde: " + (n / 5 + 1) + " / 3", Game.Text("roundNrText"));
            Assert.Equal("Frage: " + (n % 5 + 1) + " / 5", Game.Text("questionNrText"));
            Assert.Equal(new[] { "15", "13", "10" }[n / 5], Game.Text("timerText"));
            Assert.Equal("Punkte: " + goals, Game.Text("PlayerScore1Text"));
            if (plan[n] == 'T')
            {
                game.Until(() => !Ui.questionUI.interactable, 16);
                continue;
            }
            game.Run(Game.Answer(Ui.questions[Ui.currentQuestion], plan[n] != 'W'));
            if (plan[n] != 'W')
            {
                game.Shoot(() => Ui.goalkeeper.goalkeeperStart, Ui.goalkeeper.slider, Ui.positions[Ui.currentQuestion], plan[n] == 'G');
                goals += plan[n] == 'G' ? 1 : 0;
                Assert.Equal(plan[n] == 'G' ? "+1" : "Fail!", Game.Text("goalText"));
            }
            // After the fifth question, the round-end screen counts down to round 2.
            if (n == 4)
            {
                game.Until(() => Game.Text("endScreenText") == "Runde 2 startet in: 3");
                Assert.Equal("Runde 1 vorbei!", Game.Text("endScreenHeadline"));
                game.Until(() => Game.Text("endScreenText") == "Runde 2 startet in: 1");
            }
        }
        game.Until(() => Ui.endScreen.alpha == 1);
        Assert.Equal("Spiel vorbei!\nPunkte: " + goals, Game.Text("endScreenHeadline"));
        // With gamesPlayed starting at 0, this finished game leaves two more before a free ranked
        // game. Back in the menu, the server holds Anna's leaderboard value and the single-player
        // achievement.
        Assert.Equal("spiele noch 2 Spiele, für ein Ranked PvP Freispiel", Game.Text("endScreenText"));
        game.Until(() => GameObject.Find("player") != null, 12);
        Assert.Contains("\"g_anna_berg\":1}", game.Server);
        Assert.Contains("ACHIEVEMENT_SINGLEPLAYER", game.Server);
    }

    [Fact]
    public void EscapeReturnsToTheMenu()
    {
        using Game game = new Game(null);
        game.Run("SingleplayerStart");
        game.Until(Ready);
        // Escape leaves the quiz for the menu without signing in.
        game.Run("escape", "wait 1");
        Assert.Equal("ausgeloggt", Game.Text("player"));
        Assert.Null(Ui);
    }

    [Fact]
    public void SideChooserShowsAllianceAndIsKept()
    {
        using Game game = new Game(null);
        // SideChooser switches the background to alliance, the choice survives a restart, and
        // pressing it again switches back to horde.
        game.Run("SideChooser", "SingleplayerStart", "wait 2");
        Assert.Equal("alliance", Ui.background.sprite.name);
        game.Start(null);
        game.Run("SingleplayerStart", "wait 2");
        Assert.Equal("alliance", Ui.background.sprite.name);
        game.Start(null);
        game.Run("SideChooser", "SingleplayerStart", "wait 2");
        Assert.Equal("horde", Ui.background.sprite.name);
    }

    [Fact]
    public void EachQuestionIsNineBytes()
    {
        using Game game = new Game(null);
        game.Run("SingleplayerStart", "wait 4");
        for (int i = 0; i < 5; i++)
        {
            // Each question takes 9 bytes of myData. Byte 0 indexes the collection, and bytes 1 to
            // 4 index getAnswers in shown order. Bytes 5-6 and 7-8 are two base-128 digits, so 4
            // and 10 give 4*128+10 = 522 for positionA.
            byte[] bytes = Ui.myData.Skip(9 * i).Take(9).ToArray();
            Questions q = Ui.questionCollection.Questions[bytes[0]];
            Assert.Same(q, Ui.questions[i]);
            Assert.Equal(new[] { q.answerArnd, q.answerBrnd, q.answerCrnd, q.answerDrnd }, bytes.Skip(1).Take(4).Select(b => q.getAnswers()[b]));
            Assert.Equal(bytes[5] * 128 + bytes[6], Ui.positions[i].positionA);
            Assert.Equal(bytes[7] * 128 + bytes[8], Ui.positions[i].positionB);
            // Window positions stay within 459..764 for A and 0..305 for B, and the five questions
            // are all different.
            Assert.InRange(Ui.positions[i].positionA, 459, 764);
            Assert.InRange(Ui.positions[i].positionB, 0, 305);
        }
        Assert.Equal(5, Ui.questions.Distinct().Count());
    }

    [Fact]
    public void EveryThirdGameGivesACredit()
    {
        using Game game = new Game("Anna Berg");
        InAppPurchase_Manager inApp = Game.Find<InAppPurchase_Manager>("InAppPurchase");
        // Two games played plus this one makes three. The round-3 end animation, started directly,
        // grants a credit (9 to 10) and resets the count to 0. It saves after a second, with no
        // leaderboard score.
        inApp.gamesPlayed = 2;
        game.Run("SingleplayerStart", "wait 4");
        Ui.round = 3;
        Ui.StartCoroutine(Ui.RoundEndedAni());
        Assert.Equal("Glückwunsch, du hast 1 Ranked PvP Freispiel erhalten!", Game.Text("endScreenText"));
        Assert.Equal(0, inApp.gamesPlayed);
        Assert.Equal(10, inApp.multiplayerGamesLeft);
        game.Run("wait 1");
        Assert.Contains("\"Bytes\":\"CgA=\"", game.Server);
        Assert.DoesNotContain("LEADERBOARD_ID_PLACEHOLDER\":{\"", game.Server);
    }
}
