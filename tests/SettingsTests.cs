/*
 * Checks the settings panel, language switching and the store button on a blocked hero through the
 * text host. Restart starts the program again on the same saved data to show which choices are
 * kept. AssertChanged holds the expected state after every setting is flipped from its default,
 * and it is checked both before and after a restart.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

// Settings, language and purchases: the settings panel (its toggles and the language), and the hero blocker's store button.
public class SettingsTests
{
    static Game Restart()
    {
        var game = new Game();
        game.Host.Start();
        return game;
    }

    /// <summary>
    /// Each assertion belongs to one toggle: blur off disables BlurOptimized, fps shows the
    /// counter, power save sets a 30 frame target, sound off mutes the sfx, ui and ambient sources,
    /// music off mutes music, scale UI sets a 1536×864 reference resolution, and glow and loot
    /// animation report off.
    /// </summary>
    static void AssertChanged()
    {
        var manager = GameManager.Instance;
        Assert.False(Object.FindObjectOfType<BlurOptimized>().enabled);
        Assert.True(UIManager.Instance.fpsCounter.activeSelf);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.True(manager.sfxSource.mute && manager.uiSource.mute && manager.ambientSource.mute);
        Assert.True(manager.musicSource.mute);
        Assert.Equal(new Vector2(1536, 864), Object.FindObjectOfType<CanvasScaler>().referenceResolution);
        Assert.False(UIManager.Instance.IsSettingActive(SettingType.GlowActiveItems));
        Assert.False(UIManager.Instance.IsSettingActive(SettingType.LootAnimation));
    }

    [Fact]
    public void EachSettingTakesEffectAndIsKeptAcrossStarts()
    {
        var game = Game.Start();
        game.Do("press PlayButton");
        Assert.True(Object.FindObjectOfType<BlurOptimized>().enabled);
        // Setting toggles cannot be used until the settings panel is open, and Execute answers
        // with "not active".
        Assert.Contains("not active", game.Host.Execute("toggle SettingFps on"));
        game.Do("press BackButton", "press OptionsButton");
        Assert.Contains("panel SettingsPanel:", game.Host.Screen());
        // Screen mode stays not active even with the panel open, so it is left out of the toggles
        // below.
        Assert.Contains("not active", game.Host.Execute("toggle SettingScreenMode off"));
        game.Do("toggle SettingBlur off", "toggle SettingFps on", "toggle SettingPowerSave on", "toggle SettingSound off",
            "toggle SettingMusic off", "toggle SettingScaleUI on", "toggle SettingGlowActiveItems off", "toggle SettingLootAnimation off");
        // Closing the panel and opening another screen shows the settings still in effect outside
        // it.
        game.Do("press CloseButton", "press PlayButton");
        Assert.DoesNotContain("SettingsPanel", game.Host.Screen());
        AssertChanged();

        game = Restart();
        game.Do("press PlayButton");
        AssertChanged();
        // Inside a run, the game menu's settings show the same saved fps choice.
        game.Do("press StartButton", "press ProceedButton", "wait 6", "press MenuButton", "press SettingsButton");
        Assert.Contains("[SettingFps on]", game.Host.Screen());
        game.Do("press CloseButton", "press ContinueButton");
        var bed = Object.FindObjectOfType<BedItem>();
        game.Do("wait 1");
        // With glow off, the bed's sprites are expected to stay plain white after a wait.
        Assert.All(bed.GetComponentsInChildren<SpriteRenderer>(), r => Assert.Equal(Color.white, r.color));
        // With loot animation off, tapping the bed leaves movement unlocked and opens a dialog.
        game.Do("tap BedItem");
        Assert.False(Game.Hero.lockMovement);
        Assert.Contains("dialog:", game.Host.Screen());
    }

    [Fact]
    public void NextAndPreviousLanguageChangeTheTextsAndTheChoiceIsKept()
    {
        // Seed 7: the main menu's level holds a shopkeeper and an enemy, whose hidden stats popups cannot fill.
        var game = Game.Start(7);
        // Two presses forward from the default language reach Russian, as the texts below show.
        game.Do("press OptionsButton", "press NextLanguageButton", "press NextLanguageButton");
        Assert.Contains("[PlayButton \"Играть\"]", game.Host.Screen());
        Assert.Equal("= Звук", game.Do("call SettingSound/Caption get_text"));

        // After a restart the language is still Russian, including in a new run's opening console
        // line. Going back one language switches the texts at once.
        game = Restart().NewRun();
        Assert.Equal("= Russian", game.Do("call SettingsPanel/LanguageText get_text"));
        Assert.Contains("Вы просыпаетесь с головной болью", game.Host.Screen());
        game.Do("press MenuButton", "press SettingsButton", "press PreviousLanguageButton");
        Assert.Contains("console Level: You wake up with a headache", game.Host.Screen());

        // A saved language that is no longer offered: auto.
        PlayerPrefs.SetString("LANGUAGE", "xx");
        game = Restart();
        Assert.StartsWith("= Auto - ", game.Do("call SettingsPanel/LanguageText get_text"));
    }

    [Fact]
    public void ABlockedHerosPurchaseButtonShowsThePriceAndOnlyAPaidPurchaseUnlocksIt()
    {
        var game = Game.Start();
        game.Do("press PlayButton", "press NextHeroButton");
        var ui = Object.FindObjectOfType<NewGameUI>();
        var hero = PrefabManager.Instance.GetHero(HeroType.Catgirl);
        // ToggleHeroBlocker is not public, so it is reached by reflection and called with a flag
        // and a hero id.
        var block = typeof(NewGameUI).GetMethod("ToggleHeroBlocker", BindingFlags.Instance | BindingFlags.NonPublic);
        // The full version never blocks a hero: shown here as a version without it would.
        block.Invoke(ui, new object[] { true, "catgirl" });
        string screen = game.Host.Screen();
        // The button shows the store module's default price, and Start stays disabled while the
        // hero is blocked.
        Assert.Contains("[PurchaseButton \"" + StandardPurchasingModule.DefaultPrice + "\"]", screen);
        Assert.Contains("[StartButton \"Start\" (disabled)]", screen);

        // Without an approved purchase, pressing the button leaves the hero locked.
        game.Do("press PurchaseButton");
        Assert.False(hero.IsHeroUnlocked);

        // A hero with no product in the store: no price, and its purchase fails.
        block.Invoke(ui, new object[] { true, "fatty" });
        Assert.Contains("[PurchaseButton \"?\"]", game.Host.Screen());
        game.Do("press PurchaseButton");
        Assert.False(PrefabManager.Instance.GetHero(HeroType.Fatty).IsHeroUnlocked);

        block.Invoke(ui, new object[] { true, "catgirl" });
        // The next purchase is approved, which unlocks the hero and removes the purchase button
        // from the screen.
        StandardPurchasingModule.TestApprovesNextPurchase = true;
        game.Do("press PurchaseButton");
        Assert.True(hero.IsHeroUnlocked);
        Assert.DoesNotContain("PurchaseButton", game.Host.Screen());
    }
}
