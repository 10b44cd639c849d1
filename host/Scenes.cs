// The game's scenes, built as the Unity editor's scenes would be: the objects, the game's own references
// wired, and the few scene values that the scripts read. UI elements and art that only the scene holds are
// left to the engine stand-in's blanks.
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// These names must match the strings given to LoadScene, such as "MenuScene" and
    /// "MultiplayerMenuScene" in Loadingscreens.
    /// </summary>
    public static void Register()
    {
        Driver.RegisterScene("MenuScene", MenuScene);
        Driver.RegisterScene("SingleplayerScene", SingleplayerScene);
        Driver.RegisterScene("MultiplayerMenuScene", MultiplayerMenuScene);
        Driver.RegisterScene("OptionScene", OptionScene);
    }

    /// <summary>
    /// Program uses this too, for the fade screen under LoadingScreenCanvas.
    /// </summary>
    public static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    static Slider Slider(GameObject parent, string name, float min, float max)
    {
        Slider slider = Child(parent, name).AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        return slider;
    }

    // a hidden panel whose animator's show and hide triggers fade it in and out
    static CanvasGroup Panel(GameObject parent, string name, string show, string hide, out Animator anim)
    {
        GameObject panel = Child(parent, name);
        CanvasGroup group = panel.AddComponent<CanvasGroup>();
        // The panel starts hidden, and the callbacks below set alpha straight to 1 or 0 with no
        // steps between.
        group.alpha = 0;
        anim = panel.AddComponent<Animator>();
        // For example, a script firing "fadein" on qUiAnim makes QuestionUI fully visible.
        anim.Effect(show, () => group.alpha = 1);
        anim.Effect(hide, () => group.alpha = 0);
        return group;
    }

    static void MenuScene()
    {
        GameObject manager = new GameObject("GameManager");
        MenuManager menu = manager.AddComponent<MenuManager>();
        menu.purchaseButton = Child(manager, "PurchaseButton");
        menu.premiumButton = Child(manager, "PremiumButton");
        // Only the purchase button starts active.
        menu.premiumButton.SetActive(false);
        PurchaseMessageBoxScript box = new GameObject("PurchaseBox").AddComponent<PurchaseMessageBoxScript>();
        // The panel's animator is written into box.anim and shared below as menu.purchaseAnim, so
        // both scripts drive the same panel.
        Panel(box.gameObject, "PurchaseMessageBox", "purchaseStart", "purchaseStop", out box.anim);
        menu.purchaseAnim = box.anim;
        SliderAudio sliderAudio = new GameObject("Options").AddComponent<SliderAudio>();
        sliderAudio.sfxSlider = Slider(sliderAudio.gameObject, "SfxSlider", -80, 0);
        sliderAudio.musicSlider = Slider(sliderAudio.gameObject, "MusicSlider", -80, 0);
    }

    static void SingleplayerScene()
    {
        GameObject game = new GameObject("GameManager");
        SPGameUi ui = game.AddComponent<SPGameUi>();
        ui.score = Child(game, "Score").AddComponent<Score>();
        ui.leaderboard = Child(game, "Leaderboard").AddComponent<Leaderboard_Handler>();
        ui.goalkeeper = Child(game, "Goalkeeper").AddComponent<SPgoalkeeper>();
        // The goalkeeper gets the same Score instance as the UI rather than one of its own.
        ui.goalkeeper.spg = ui;
        ui.goalkeeper.score = ui.score;
        ui.goalkeeper.slider = Slider(ui.goalkeeper.gameObject, "GoalkeeperSlider", 0, 918);
        // The out parameter fills qUiAnim with the panel's animator, while the return value
        // becomes questionUI.
        ui.questionUI = Panel(game, "QuestionUI", "fadein", "fadeout", out ui.qUiAnim);
        ui.endScreen = Panel(game, "EndScreen", "endscreenstart", "endscreenend", out ui.endScreenAnim);
    }

    static void MultiplayerMenuScene()
    {
        // gameUi holds the prefab that the GameUi method below builds.
        new GameObject("GameManager").AddComponent<MultiplayerMenu>().gameUi = Driver.Prefab("GameUi", GameUi);
        // No field points at these three objects; they exist under these names with one component
        // each.
        new GameObject("MustLogIn").AddComponent<Animator>();
        new GameObject("ConnectionStatusText").AddComponent<Text>();
        new GameObject("InfoText").AddComponent<Text>();
    }

    // the game-UI prefab that MultiplayerMenu instantiates
    static void GameUi(GameObject game)
    {
        // The tag is set on the prefab, so each instance made from it carries the tag.
        game.tag = "GameUi";
        MultiplayerGameUi ui = game.AddComponent<MultiplayerGameUi>();
        ui.score = Child(game, "Score").AddComponent<Score>();
        ui.displayName = Child(game, "DisplayName").AddComponent<DisplayName>();
        // DisplayName and the UI point at each other, and Score reaches DisplayName too, all
        // within the one prefab.
        ui.displayName.mpg = ui;
        ui.score.displayName = ui.displayName;
        ui.leaderboard = Child(game, "Leaderboard").AddComponent<Leaderboard_Handler>();
        ui.goalkeeper = Child(game, "Goalkeeper").AddComponent<MPgoalkeeper>();
        ui.goalkeeper.mpg = ui;
        ui.goalkeeper.score = ui.score;
        // The range and wiring are the same as for the singleplayer goalkeeper, with mpg in place
        // of spg.
        ui.goalkeeper.slider = Slider(ui.goalkeeper.gameObject, "GoalkeeperSlider", 0, 918);
        ui.questionUI = Panel(game, "QuestionUI", "fadein", "fadeout", out ui.qUiAnim);
        ui.endScreen = Panel(game, "EndScreen", "endscreenstart", "endscreenend", out ui.endScreenAnim);
    }

    static void OptionScene()
    {
        // The options scene holds only the rules script, and its fields are not wired here.
        new GameObject("RulesScene").AddComponent<RulesScene>();
    }
}
