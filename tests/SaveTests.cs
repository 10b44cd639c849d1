/*
 * Checks that credits and games played live per account in a cloud save named TorsaNor in the
 * server file, read at sign-in and written back after changes.
 */
using System.IO;
using System.Text.Json.Nodes;
using Xunit;

public class SaveTests
{
    const string AnnasSave = "{\"Saves\":{\"g_anna_berg\":{\"TorsaNor\":{\"Bytes\":\"BQI=\",\"Modified\":1000}}}}";

    static InAppPurchase_Manager InApp { get { return Game.Find<InAppPurchase_Manager>("InAppPurchase"); } }

    [Fact]
    public void CreditsComeFromTheCloudSave()
    {
        using Game game = new Game("Anna Berg", AnnasSave);
        // Anna's stored bytes give 5 credits and 2 games played.
        Assert.Equal(5, InApp.multiplayerGamesLeft);
        Assert.Equal(2, InApp.gamesPlayed);

        // Ben has no save, so he starts with 9 credits, and a save is created under his id.
        game.Start("Ben Kurz");
        Assert.Equal(9, InApp.multiplayerGamesLeft);
        Assert.Contains("\"g_ben_kurz\":{\"TorsaNor\":{\"Description\":\"TorsaNor\",\"Bytes\":\"CQA=\"", game.Server);

        game.Start("Ben Kurz");
        // On a later start, Ben's logout and login is not treated as a first login. Removing the
        // save is followed by saving again, so his entry is back in the file.
        Assert.DoesNotContain("first login", game.Run("Logout", "Login", "wait 1"));
        Assert.Equal(9, InApp.multiplayerGamesLeft);
        string removed = game.Run("Remove TorsaNor", "wait 1");
        Assert.Contains("[Success] Snapshot with id TorsaNor is successfully removed", removed);
        Assert.Contains("ActionGameSaveResult: Gespeichert", removed);
        Assert.Contains("\"g_ben_kurz\":{\"TorsaNor\"", game.Server);
    }

    [Fact]
    public void ConflictKeepsTheNewerSave()
    {
        using Game game = new Game("Anna Berg", AnnasSave);
        string file = System.Environment.GetEnvironmentVariable("PLAY_SERVER");
        // A server save changed after the game read it causes a conflict on the next credit use.
        // With the small timestamp the local state overwrites the server, and with the large one
        // the server's bytes stay.
        foreach (long modified in new[] { 2000L, 4102444800000L })
        {
            JsonNode server = JsonNode.Parse(game.Server);
            server["Saves"]["g_anna_berg"]["TorsaNor"] = JsonNode.Parse("{\"Bytes\":\"BwA=\",\"Modified\":" + modified + "}");
            File.WriteAllText(file, server.ToJsonString());
            Assert.Contains("Conflict Detected", game.Run("Multiplayer", "wait 2", "newGamebutton", "wait 1"));
            Assert.Contains(modified == 2000 ? "\"Bytes\":\"BAI=\"" : "\"Bytes\":\"BwA=\"", game.Server);
            game.Run("BackButton", "wait 1");
        }
    }
}
