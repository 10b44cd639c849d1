/*
 * Drives the main menu through Game and checks its texts, sprites and scene objects after each
 * command. Each test builds a Game, and calling Start again acts as a later start of the program:
 * the default prefs file keeps what the previous run stored, while a new file name such as
 * other.json starts from empty prefs. The server file stays shared across these restarts.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void StartShowsTheMenuSignedIn()
    {
        using Game game = new Game("Anna Berg");
        Assert.Equal("Anna Berg", Game.Text("player"));
        Assert.Equal("logoutSprite", Game.Find<Image>("loginImage").sprite.name);
        Assert.Equal("Du bist eingeloggt!", Game.Text("bannerText"));
        Assert.Equal(0, Game.Find<CanvasGroup>("FadeScreen").alpha);

        // A null account together with a fresh prefs file gives a start without sign-in, so the
        // menu shows the signed-out name and the login sprite.
        game.Start(null, "other.json");
        Assert.Equal("ausgeloggt", Game.Text("player"));
        Assert.Equal("loginSprite", Game.Find<Image>("loginImage").sprite.name);
    }

    [Fact]
    public void SignOutStaysUntilLogin()
    {
        using Game game = new Game("Anna Berg");
        game.Run("Logout", "wait 1");
        Assert.Equal("ausgeloggt", Game.Text("player"));
        Assert.Equal("Du hast dich ausgeloggt!", Game.Text("bannerText"));

        // Same account and same prefs file: the logout stored by the previous run wins over the
        // account, so the menu stays signed out until Login is pressed.
        game.Start("Anna Berg");
        Assert.Equal("ausgeloggt", Game.Text("player"));
        game.Run("Login", "wait 1");
        Assert.Equal("Anna Berg", Game.Text("player"));
    }

    [Fact]
    public void RatePromptComesOnTheVisitAfterTheTenth()
    {
        using Game game = new Game(null);
        // The constructor's start counts as visit one, and each return to the menu from the rules
        // counts as another. Visits two to ten show no rating popup.
        for (int visit = 2; visit <= 10; visit++)
        {
            game.Run("RulesSceneLoad", "wait 1", "BackToMenu", "wait 1");
            Assert.Null(GameObject.Find("AndroidRateUsPopUp"));
        }
        // The eleventh visit brings the popup, and its Remind button prints its confirmation.
        game.Run("RulesSceneLoad", "wait 1", "BackToMenu", "wait 1");
        Assert.Contains("[Alles klar!]", game.Run("Remind", "wait 1"));

        // After Remind, eleven more starts bring the popup back, so Rate can be pressed; it opens
        // the store page and prints its thanks.
        for (int visit = 1; visit <= 11; visit++)
        {
            game.Start(null);
        }
        string rated = game.Run("Rate", "wait 1");
        Assert.Contains("OpenURL market://details?id=com.example.quizgame", rated);
        Assert.Contains("[Danke!]", rated);
        // Once the game is rated, the popup stays away through eleven further starts.
        for (int visit = 1; visit <= 11; visit++)
        {
            game.Start(null);
            Assert.Null(GameObject.Find("AndroidRateUsPopUp"));
        }
    }

    [Fact]
    public void AchievementsAndLeaderboardNeedSignIn()
    {
        using Game game = new Game("Anna Berg", "{\"Players\":[{\"Name\":\"Ben Kurz\",\"Id\":\"g_ben_kurz\"}],"
            + "\"Leaderboards\":{\"LEADERBOARD_ID_PLACEHOLDER\":{\"g_anna_berg\":2,\"g_ben_kurz\":4}},"
            + "\"Achievements\":{\"g_anna_berg\":[\"ACHIEVEMENT_SINGLEPLAYER\"]}}");
        // The server file gives Ben as a second player, leaderboard scores of 2 for Anna and 4 for
        // Ben, and one achievement for Anna's id. Higher scores are listed first, so Ben at 4
        // comes before Anna at 2.
        Assert.Contains("[Erfolge von Anna Berg] ACHIEVEMENT_SINGLEPLAYER", game.Run("Achievement", "wait 1"));
        string board = game.Run("Leaderboard", "wait 1");
        Assert.True(board.IndexOf("1. Ben Kurz: 4") < board.IndexOf("2. Anna Berg: 2"));

        // Signed out, the leaderboard only shows the banner, and achievements print nothing.
        game.Run("Logout", "wait 1", "Leaderboard", "wait 1");
        Assert.Equal("Du bist nicht eingeloggt!", Game.Text("bannerText"));
        Assert.DoesNotContain("[Erfolge", game.Run("Achievement", "wait 1"));
    }

    [Fact]
    public void RulesAndAboutScreen()
    {
        using Game game = new Game(null);
        game.Run("RulesSceneLoad", "wait 1");
        // Rules and about are separate scenes: loading one leaves the other absent, and going back
        // brings the menu's player text again.
        Assert.True(GameObject.Find("rules") != null && GameObject.Find("about") == null);
        game.Run("BackToMenu", "wait 1");
        Assert.NotNull(GameObject.Find("player"));

        game.Run("AboutSceneLoad", "wait 1");
        Assert.True(GameObject.Find("about") != null && GameObject.Find("rules") == null);
        Assert.Contains("OpenURL http://www.studio.example/", game.Run("openHomepage"));
    }

    [Fact]
    public void VolumeIsRestoredAtTheNextStart()
    {
        using Game game = new Game(null);
        // The sfx level set before quit is restored at the next start to both the slider and the
        // mixer's sfxVol, while the untouched music slider stays at 0. The second half shows that
        // a pause stores the music level too without losing the sfx level.
        game.Run("SetSfxLvl -30", "quit");
        game.Start(null);
        Assert.Equal(-30, Game.Find<Slider>("SfxSlider").value);
        Assert.Equal(0, Game.Find<Slider>("MusicSlider").value);
        Game.Find<SliderAudio>("Options").masterMixer.GetFloat("sfxVol", out float sfx);
        Assert.Equal(-30, sfx);

        game.Run("SetMusicLvl -10", "pause");
        game.Start(null);
        Assert.Equal(-10, Game.Find<Slider>("MusicSlider").value);
        Assert.Equal(-30, Game.Find<Slider>("SfxSlider").value);
    }
}
