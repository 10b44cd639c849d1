/*
 * Plays turn-based matches through the multiplayer screen, with the shared server file acting as
 * the match store between accounts. Server builds a file holding one match m1 between Anna (p_1)
 * and Ben (p_2), whose Data is a payload from Data and whose Pending names the participant whose
 * turn it is. Tests switch accounts by restarting Game, and Ben gets his own prefs file, so each
 * side keeps separate local state while both read and write the same match. PlayRound answers a
 * round's five questions and scores chosen ones, leaving the game at its end screen.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class MultiplayerTests
{
    const string Players = "\"Players\":[{\"Name\":\"Anna Berg\",\"Id\":\"g_anna_berg\",\"SignedIn\":1},{\"Name\":\"Ben Kurz\",\"Id\":\"g_ben_kurz\",\"SignedIn\":2}]";

    /// <summary>
    /// Null while no match scene is loaded, which several tests assert after leaving a match.
    /// </summary>
    static MultiplayerGameUi Ui { get { return Driver.Objects.Select(o => o.GetComponent<MultiplayerGameUi>()).FirstOrDefault(ui => ui != null); } }

    static InAppPurchase_Manager InApp { get { return Game.Find<InAppPurchase_Manager>("InAppPurchase"); } }

    static byte[] Data(params (int index, byte value)[] bytes)
    {
        // Index 49 defaults to 5; NewerVersionRefundsTheCredit raises it to 6, which the game
        // reports as a newer opponent version. Indices 47 and 48 are shown as p_1's and p_2's
        // score: 3 and 5 read as 3:5 from both sides.
        byte[] data = new byte[51];
        data[49] = 5;
        foreach ((int index, byte value) in bytes)
        {
            data[index] = value;
        }
        return data;
    }

    // a server with Anna (p_1) and Ben (p_2) in one match
    static string Server(string pending, bool complete, byte[] data)
    {
        return "{" + Players + ",\"Matches\":[{\"Id\":\"m1\",\"Data\":\"" + Convert.ToBase64String(data) + "\",\"Complete\":" + (complete ? "true" : "false")
            + ",\"Participants\":[{\"Id\":\"p_1\",\"PlayerId\":\"g_anna_berg\",\"Name\":\"Anna Berg\"},{\"Id\":\"p_2\",\"PlayerId\":\"g_ben_kurz\",\"Name\":\"Ben Kurz\"}],"
            + "\"Pending\":" + (pending == null ? "null" : "\"" + pending + "\"") + ",\"Version\":1,\"Updated\":1}]}";
    }

    // the menu, then one of its buttons
    static string Open(Game game, string button)
    {
        // Waits two seconds for the match menu and four for the chosen button's result; the
        // returned text is everything these commands printed.
        return game.Run("Multiplayer", "wait 2", button, "wait 4");
    }

    static void PlayRound(Game game, int rights)
    {
        // The first rights questions are answered right and the rest wrong. With rights 2,
        // questions one and two end in a scored shot and three to five in a wrong answer, so the
        // round adds 2 points.
        for (int n = 0; n < 5; n++)
        {
            game.Until(() => Ui != null && Game.Asking(Ui.questionUI, Ui.timerSlider));
            game.Run(Game.Answer(Ui.questions[Ui.currentQuestion], n < rights));
            if (n < rights)
            {
                // The keeper is captured once, so the shot's conditions read the same object
                // throughout.
                MPgoalkeeper keeper = Ui.goalkeeper;
                game.Shoot(() => keeper.goalkeeperStart, keeper.slider, Ui.positions[Ui.currentQuestion], true);
            }
        }
        game.Until(() => Ui.endScreen.alpha == 1);
        game.Run("wait 0.1");
    }

    [Fact]
    public void MatchMenu()
    {
        using (Game alone = new Game("Clara Neu"))
        {
            // Clara has no entry in the server file; creating a friend match is canceled, and no
            // loading screen stays up.
            Assert.Contains("ActionMatchCreationCanceled", Open(alone, "NewGameWithFriendButton"));
            Assert.False(Game.Find<Loadingscreens>("LoadingScreenCanvas").isLoading);
            // With zero credits the ranked button only shows a banner, and no match scene loads.
            InApp.multiplayerGamesLeft = 0;
            alone.Run("newGamebutton", "wait 1");
            Assert.Equal("Du hast keine Ranked Spiele mehr!", Game.Text("bannerText"));
            Assert.Null(Ui);

            // signed out while the match menu loads, then signed in through the new game button
            InApp.multiplayerGamesLeft = 1;
            alone.Run("BackButton", "wait 1", "Multiplayer", "Disconnect", "wait 2", "newGamebutton", "wait 1", "newGamebutton", "wait 4");
            Assert.NotNull(Ui);

            // Signed out, opening multiplayer stops at the not-signed-in banner, and the menu
            // stays.
            alone.Start(null);
            alone.Run("Multiplayer", "wait 2");
            Assert.Equal("Du bist nicht eingeloggt!", Game.Text("bannerText"));
            Assert.Equal("ausgeloggt", Game.Text("player"));
        }
        using Game game = new Game("Anna Berg", Server("p_2", false, Data()));
        // Pending p_2 means it is Ben's turn, so Anna sees the waiting status, her turn counter
        // hidden and 9 credits, the count a new account starts with here.
        Open(game, "gamelistbutton");
        Assert.Equal("9", Game.Text("gamesLeftText"));
        Assert.Equal("Gegner ist am Zug!", Game.Text("ConnectionStatusText"));
        Assert.Equal(0, Game.Find<CanvasGroup>("myTurnDisplay").alpha);

        // Ben's program takes his turn
        JsonNode server = JsonNode.Parse(game.Server);
        // Passing the turn to p_1 and raising Version to 2 in the file is picked up while the game
        // runs, within three seconds, and sets the turn counter to 1.
        server["Matches"][0]["Pending"] = "p_1";
        server["Matches"][0]["Version"] = 2;
        System.IO.File.WriteAllText(Environment.GetEnvironmentVariable("PLAY_SERVER"), server.ToJsonString());
        game.Until(() => Game.Text("myTurnText") == "1", 3);
        Assert.Equal(1, Game.Find<CanvasGroup>("myTurnDisplay").alpha);

        game.Run("BackButton", "wait 1");
        Assert.Equal("Anna Berg", Game.Text("player"));
    }

    [Fact]
    public void RankedMatchBetweenTwoAccounts()
    {
        using Game game = new Game("Anna Berg");
        // Anna's ranked game takes one credit (9 to 8) and waits for an automatch opponent; she
        // scores 2.
        Open(game, "newGamebutton");
        Assert.Equal(8, InApp.multiplayerGamesLeft);
        Assert.Equal("Anna: 0", Game.Text("PlayerScore1Text"));
        Assert.Equal("Automatch: 0", Game.Text("PlayerScore2Text"));
        PlayRound(game, 2);

        // Ben, with his own prefs file, is matched into Anna's game, sees her 2 points and pays a
        // credit of his own.
        game.Start("Ben Kurz", "ben.json");
        Open(game, "newGamebutton");
        Assert.Equal(8, InApp.multiplayerGamesLeft);
        Assert.Equal("Ben: 0", Game.Text("PlayerScore1Text"));
        Assert.Equal("Anna: 2", Game.Text("PlayerScore2Text"));
        PlayRound(game, 1);
        // Rounds two and three alternate: Anna sees from the menu that it is her turn and plays 2
        // goals, then Ben plays 1. Anna ends with 6 and Ben with 3.
        for (int round = 2; round <= 3; round++)
        {
            game.Start("Anna Berg");
            game.Run("Multiplayer", "wait 2");
            Assert.Equal("1", Game.Text("myTurnText"));
            Open(game, "gamelistbutton");
            Assert.Equal("Runde: " + round + " / 3", Game.Text("roundNrText"));
            PlayRound(game, 2);
            game.Start("Ben Kurz", "ben.json");
            Open(game, "gamelistbutton");
            PlayRound(game, 1);
        }
        game.Until(() => Ui.endScreen.alpha == 1);
        // Ben moved last, so he gets the end screen at once, with the loser's single point. Anna
        // sees her win on her next open. The leaderboard gets 4 for the winner and 1 for the
        // loser, not the goal counts.
        Assert.Equal("Du hast leider verloren, bekommst dennoch 1 Punkt!", Game.Text("endScreenHeadline"));
        Assert.Equal("Ben: 3", Game.Text("PlayerScore1Text"));

        game.Start("Anna Berg");
        Open(game, "gamelistbutton");
        Assert.Equal("Du hast gewonnen und bekommst 4 Punkte und!", Game.Text("endScreenHeadline"));
        Assert.Equal("Anna: 6", Game.Text("PlayerScore1Text"));
        // Leaving with escape and reopening the list shows the finished match with its 6:3 result.
        game.Run("escape", "wait 2", "gamelistbutton", "wait 1");
        Assert.Equal("Spiel vorbei!", Game.Text("ConnectionStatusText"));
        Assert.Equal("Du hast mit 6:3 gewonnen!", Game.Text("InfoText"));
        game.Run("BackButton", "wait 1");
        string board = game.Run("Leaderboard", "wait 1");
        Assert.Contains("1. Anna Berg: 4", board);
        Assert.Contains("2. Ben Kurz: 1", board);
    }

    [Fact]
    public void ResultTextFromEachSide()
    {
        using Game game = new Game("Anna Berg", Server(null, true, Data((47, 3), (48, 5))));
        // Both sides read the scores in p_1:p_2 order and only the verdict changes; equal scores
        // give the draw text.
        Open(game, "gamelistbutton");
        Assert.Equal("Du hast mit 3:5 verloren!", Game.Text("InfoText"));
        game.Start("Ben Kurz", "ben.json");
        Open(game, "gamelistbutton");
        Assert.Equal("Du hast mit 3:5 gewonnen!", Game.Text("InfoText"));

        using Game tie = new Game("Ben Kurz", Server(null, true, Data((47, 4), (48, 4))));
        Open(tie, "gamelistbutton");
        Assert.Equal("Unentschieden! Ergebnis: 4:4", Game.Text("InfoText"));
    }

    [Fact]
    public void UnrankedEndGivesNoPoints()
    {
        using Game game = new Game("Anna Berg", Server("p_1", true, Data((47, 3), (48, 5), (50, 0))));
        // A completed match with 0 at index 50 ends without ranked points. The headline has no
        // point count, no leaderboard entry is written, and Pending is cleared in the file.
        Open(game, "gamelistbutton");
        Assert.Equal("Du hast leider verloren!", Game.Text("endScreenHeadline"));
        Assert.Equal("Anna: 3", Game.Text("PlayerScore1Text"));
        Assert.Equal("Ben: 5", Game.Text("PlayerScore2Text"));
        Assert.DoesNotContain("LEADERBOARD_ID_PLACEHOLDER\":{\"", game.Server);
        Assert.Null(JsonNode.Parse(game.Server)["Matches"][0]["Pending"]);
    }

    [Fact]
    public void NewerVersionRefundsTheCredit()
    {
        using Game game = new Game("Anna Berg", Server("p_1", false, Data((46, 1), (49, 6))));
        // Anna's credit count ends at 10, one above the 9 a new account shows, together with the
        // newer-version headline.
        Open(game, "gamelistbutton");
        Assert.Equal(10, InApp.multiplayerGamesLeft);
        Assert.Equal("Dein Gegner hat eine neuere Version!", Game.Text("endScreenHeadline"));
    }

    [Fact]
    public void InvalidMatchDataEndsTheRound()
    {
        // Three broken payloads: 40 bytes instead of 51, 7 at index 45, and 200 at index 0. Each
        // makes the game print that the round has ended and leave the match scene for a screen
        // that shows InfoText.
        foreach (byte[] data in new[] { new byte[40], Data((45, 7), (46, 1)), Data((0, 200), (46, 1)) })
        {
            using Game game = new Game("Anna Berg", Server("p_1", false, data));
            Assert.Contains("round has ended", Open(game, "gamelistbutton"));
            game.Run("wait 1");
            Assert.Null(Ui);
            Assert.NotNull(GameObject.Find("InfoText"));
        }
    }
}
