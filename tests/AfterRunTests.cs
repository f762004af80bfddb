using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// After the run and spending (J24-J30): game over, free gift, ads, share, the two gachas and the shop, each from the
/// start on typed input. Saves that need a state (tutorial done, a wallet, a gift cooldown) are written first.
/// </summary>
public class AfterRunTests
{
    // From a save with the tutorial done the game boots straight to the hub.
    const string Hub = "wait 3\n";
    const string Gacha = "UIGachaCharacter(Clone)/";
    const string Shop = "Shop(Clone)/";
    const string Over = "UIGameOver(Clone)/";
    // A run from the hub with no input ends on the first lasers; the game-over tally is done ~17 s after Play.
    const string RunToBanners = Hub + "click UIMain(Clone)/PlayButton\nwait 20\n";

    /// <summary>A data folder whose save has every tutorial step done, plus the given values.</summary>
    internal static string Save(Dictionary<string, int> ints, Dictionary<string, string> strings = null, Dictionary<string, float> floats = null)
    {
        var all = new Dictionary<string, int> { ["_TutorialTag__Init__Finished_"] = 1 };
        foreach (TutorialManager.eEventSequence e in Enum.GetValues(typeof(TutorialManager.eEventSequence)))
            all[TutorialManager.kStrTutorialEvent + e + TutorialManager.kStrFinished] = 1;
        foreach (var kv in ints) all[kv.Key] = kv.Value;
        string dir = PlayRun.NewDataDir();
        File.WriteAllText(Path.Combine(dir, "playerprefs.json"), JsonSerializer.Serialize(new
        {
            ints = all,
            floats = floats ?? new Dictionary<string, float>(),
            strings = strings ?? new Dictionary<string, string>(),
        }));
        return dir;
    }

    static JsonElement Pref(PlayRun run, string kind, string key)
    {
        using JsonDocument doc = JsonDocument.Parse(run.Prefs);
        return doc.RootElement.GetProperty(kind).GetProperty(key).Clone();
    }

    static int PrefInt(PlayRun run, string key) => Pref(run, "ints", key).GetInt32();

    static int Shown(string screen, string path) => int.Parse(Regex.Match(screen, Regex.Escape(path) + @"  \[Text\] ([\d,]+)").Groups[1].Value.Replace(",", ""));

    static string[] Screens(PlayRun run) => run.Screen.Split("-- screen at");

    static string Now(double secondsAgo) => (new TimeSpan(DateTime.UtcNow.Ticks).TotalSeconds - secondsAgo).ToString();

    [Fact]
    public void J24_GameOverTalliesKeepsTheBestScoreAndAFullBarUnlocksRoom18()
    {
        // The bar is one point short of the 400 needed with three rooms, so any run fills it: room 18 comes first.
        var run = PlayRun.Start(RunToBanners + "wait 5\nshow\nclick " + Over + "ScoreAnim/RoomGacha/Popup/PlayButton\nwait 3\nshow\nquit\n",
            Save(new Dictionary<string, int> { ["numCoins"] = 0 }, null, new Dictionary<string, float> { ["HistoryScore"] = 399 }));

        string[] screens = Screens(run);
        int score = Shown(screens[1], Over + "Score");
        Assert.True(score > 0);
        Assert.Equal(score, PrefInt(run, "BestScore"));
        Assert.Contains("UpdateLeaderboardsScore MAX_SCORE " + score, run.Log);
        Assert.Contains(Over + "ScoreAnim/RoomGacha/Popup/Name  [Text] Mine Cart", screens[1]);
        Assert.Equal(1, PrefInt(run, "UnlockedRoom_18"));
        Assert.Equal(0, PrefInt(run, "UnlockedRoom_2"));
        Assert.Equal(0f, Pref(run, "floats", "HistoryScore").GetSingle());
        // "Play with new room": back in the hub, the gallery shows the new room.
        Assert.DoesNotContain(Over, screens[2]);
        Assert.Contains("RoomGallery(Clone)/RoomCamera/Info/Desc  [Text] The Mine Cart", screens[2]);
    }

    [Fact]
    public void J24_PlayAgainAndTheNextGameOverCarriesTheBarOn()
    {
        var run = PlayRun.Start(RunToBanners + "show\nclick " + Over + "PlayAgainButton\nwait 2\nclick UIMain(Clone)/PlayButton\nwait 20\nshow\nquit\n",
            Save(new Dictionary<string, int> { ["numCoins"] = 0 }));

        string[] screens = Screens(run);
        int first = Shown(screens[1], Over + "Score"), second = Shown(screens[2], Over + "Score");
        Assert.Equal(400 - first, Shown(screens[1], Over + "ScoreAnim/Bar/ScoreNeeded"));
        Assert.Equal(400 - first - second, Shown(screens[2], Over + "ScoreAnim/Bar/ScoreNeeded"));
        Assert.Equal(first + second, Pref(run, "floats", "HistoryScore").GetSingle());
        Assert.Contains(Over + "Banners/WinRoom", screens[2]);
    }

    [Fact]
    public void J25_FreeGiftPaysCoinsAndTheRemindersAreScheduled()
    {
        // No coins, so the two banners are the free gift and the video.
        var run = PlayRun.Start(RunToBanners + "click " + Over + "Banners/FreeGift\nwait 1\nclick PrizeScreen(Clone)/OpenButton\nwait 1\n" +
            "click PrizeScreen(Clone)/PlayButton\nwait 1\nshow\nclick PrizeScreen(Clone)/RemindPopup/ConfirmButton\nwait 1\nshow\nquit\n",
            Save(new Dictionary<string, int> { ["numCoins"] = 0 }));

        string[] screens = Screens(run);
        int gift = Shown(screens[1], "PrizeScreen(Clone)/CoinNumber");
        Assert.InRange(gift, 100, 300);
        Assert.Contains("PrizeScreen(Clone)/RemindPopup/ConfirmButton", screens[1]);
        Assert.Equal(2, PrefInt(run, "FreeGiftTime"));
        Assert.Equal(1, PrefInt(run, "AcceptFreePrizeNotification"));
        Assert.Matches(@"notification 1 scheduled in 1[78]\d\d s", run.Log);
        Assert.Contains("notification 3 scheduled", run.Log);
        Assert.DoesNotContain("PrizeScreen(Clone)", screens[2]);
        Assert.Contains(Over + "Banners/FreeGiftCD/Cooldown  [Text] Next free gift in 00:", screens[2]);
        Assert.DoesNotContain(Over + "Banners/FreeGift ", screens[2]);
    }

    [Fact]
    public void J25_FreeGiftOnlyWhenTheCooldownHasEnded()
    {
        // Second gift: its cooldown is FreeGiftCooldown2 = 1800 s from the last claim.
        // While it cools, each game over of the session schedules the reminders again.
        var cooling = PlayRun.Start(RunToBanners + "show\nclick " + Over + "PlayAgainButton\nwait 2\nclick UIMain(Clone)/PlayButton\nwait 20\nquit\n",
            Save(new Dictionary<string, int> { ["numCoins"] = 0, ["FreeGiftTime"] = 2, ["AcceptFreePrizeNotification"] = 1 },
            new Dictionary<string, string> { ["LastFreeGiftTimeSpan"] = Now(300) }));
        var ended = PlayRun.Start(RunToBanners + "show\nquit\n", Save(new Dictionary<string, int> { ["numCoins"] = 0, ["FreeGiftTime"] = 2 },
            new Dictionary<string, string> { ["LastFreeGiftTimeSpan"] = Now(1900) }));

        Assert.Contains(Over + "Banners/FreeGiftCD/Cooldown  [Text] Next free gift in 00:2", cooling.Screen);
        Assert.DoesNotContain(Over + "Banners/FreeGift ", cooling.Screen);
        Assert.Equal(2, Regex.Matches(cooling.Log, "notification 1 scheduled").Count);
        Assert.Contains(Over + "Banners/FreeGift  [Text] FREE GIFT", ended.Screen);
        Assert.DoesNotContain(Over + "Banners/FreeGiftCD", ended.Screen);
    }

    [Fact]
    public void J26_VideoAtGameOverPaysCoinsAndNoInterstitialOutsideChina()
    {
        var run = PlayRun.Start(RunToBanners + "click " + Over + "Banners/FreeGiftAD\nwait 1\nshow\nquit\n",
            Save(new Dictionary<string, int> { ["numCoins"] = 0 }));

        int paid = int.Parse(Regex.Match(run.Screen, Regex.Escape(Over) + @"FreeGiftPanel/Coins  \[Text\] (\d+) Coins").Groups[1].Value);
        // Coins picked up during the run are in the wallet before the video pays.
        int before = int.Parse(Regex.Match(run.Screen, Regex.Escape(Over) + @"Coins +\[Text\] (\d+)").Groups[1].Value);
        Assert.InRange(paid, 50, 150);
        Assert.Equal(before + paid, PrefInt(run, "numCoins"));
        Assert.DoesNotContain("Yodo1SDK: ShowInterstitialAd", run.Log);
    }

    [Fact]
    public void J27_ShareSavesTheScreenshotAndHandsItToTheShareIntent()
    {
        var run = PlayRun.Start(Hub + "click UIMain(Clone)/PlayButton\nwait 3\nshow\nwait 17\nclick " + Over + "Banners/ShareButton\nwait 4\nshow\nquit\n",
            Save(new Dictionary<string, int> { ["numCoins"] = 0 }));

        string file = Path.Combine(run.DataDir, "RoDScreenShot.png");
        Assert.True(File.Exists(file));
        Assert.Contains("shareWithNativeShareIntent(", run.Log);
        Assert.Contains(file + ")", run.Log);
        // Back after the share, and no replay button: ReplayKit answers unsupported.
        Assert.Contains(Over + "Banners/ShareButton", run.Screen);
        Assert.DoesNotContain(Over + "ReplayButton", run.Screen);
        // The run's HUD holds no record button off iPhone.
        Assert.Contains("UIInfo(Clone)/PauseButton", Screens(run)[1]);
        Assert.DoesNotContain("UIInfo(Clone)/VideoButton", run.Screen);
    }

    [Fact]
    public void J29_RoomGachaSpendsKeysAndAwesomeOnAnUpgradeOpensRoomInfo()
    {
        // The other rooms are open at the top level, so the spin can only upgrade one of the three first rooms.
        var levels = new Dictionary<string, string>();
        var ints = new Dictionary<string, int> { ["numCoins"] = 0, ["numKeys"] = 1000 };
        foreach (int r in new[] { 2, 4, 6, 7, 9, 12, 13, 14, 15, 18, 20, 21 })
        {
            levels["LevelRoom_" + r] = "5";
            ints["UnlockedRoom_" + r] = 1;
        }
        var run = PlayRun.Start(RunToBanners + "click " + Over + "Banners/WinRoom\nwait 1\nclick UIGachaRoom(Clone)/SpinButton\nwait 1\n" +
            "click UIGachaRoom(Clone)/Result/AwesomeButton\nwait 1\nshow\nquit\n",
            Save(ints, levels));

        Assert.Contains("UIGachaRoom(Clone)/Result/TextRepeat", run.Screen);
        string room = Regex.Match(run.Screen, @"UIGachaRoom\(Clone\)/Result/Name  \[Text\] (.+)").Groups[1].Value;
        Assert.Contains("UIRoomInfo(Clone)/Name  [Text] " + room, run.Screen);
        Assert.Contains("UIRoomInfo(Clone)/Level  [Text] 2/5", run.Screen);
        Assert.Equal(0, PrefInt(run, "numKeys"));
    }

    [Fact]
    public void J28_CharacterGachaSpendsTheCostAndGivesACharacter()
    {
        var run = PlayRun.Start(Hub + "click UIMain(Clone)/GachaButton\nwait 1\nclick " + Gacha + "SpinButton\nwait 1\nshow\nquit\n",
            Save(new Dictionary<string, int>()));

        Assert.Matches(Regex.Escape(Gacha) + @"Result/Title  \[Text\] (You Won a Character!|Level Up!)", run.Screen);
        Assert.Equal(0, PrefInt(run, "numCoins"));
        Assert.Contains("SetPlayerLevel", run.Log);
        // Quitting with the result open stages no character while the app shuts down.
        Assert.DoesNotContain("Exception", run.Log);
    }

    [Fact]
    public void J07_AnUpgradeOpensTheInfoScreenWithSkinsAndStories_ASkinButtonSelectsItsSkin()
    {
        // Every character is owned and at the top level but Morph (107), whose score bonus is full and whose last skin
        // is locked: the spin unlocks and selects that skin, and Awesome opens his info screen.
        var ints = new Dictionary<string, int> { ["IsCharacterInitUnlocked"] = 1, ["CharacterBonusLevel_107"] = 5 };
        foreach (int id in new[] { 101, 102, 103, 104, 105, 106, 107, 108, 109, 110, 111, 112, 113, 114, 115, 127, 141 })
        {
            ints["CurrentOwnedCharacter_" + id] = 1;
            ints["CharacterIndex_" + id + "_Level_"] = id == 107 ? 1 : 10;
        }
        const string Info = "UICharacterInfo(Clone)/UICharacterInfo/";
        var run = PlayRun.Start(Hub + "click UIMain(Clone)/GachaButton\nwait 1\nclick " + Gacha + "SpinButton\nwait 1\n" +
            "click " + Gacha + "Result/AwesomeButton\nwait 1\nshow\nclick " + Info + "SkinPanel/SkillButton1\nwait 1\nshow\nquit\n",
            Save(ints, new Dictionary<string, string> { ["CharacterSkin_107"] = "1,1,1,1,0", ["CharacterStory_107"] = "1,0,1" }));

        string[] s = Screens(run);
        Assert.Contains(Info + "TopBar/TextTitle  [Text] Morph", s[1]);
        Assert.Contains(Info + "LevelText  [Text] 2/10", s[1]);
        Assert.Contains(Info + "SkinPanel/SkillButton5/SelectedText", s[1]);
        Assert.DoesNotContain(Info + "SkinPanel/SkillButton1/SelectedText", s[1]);
        // Unlocked stories show their text, the others "?".
        Assert.Contains(Info + "StoryPanel/OriginText  [Text] Morph was made in the lab.", s[1]);
        Assert.Contains(Info + "StoryPanel/FavQuoteText  [Text] ?", s[1]);
        Assert.Contains(Info + "StoryPanel/GossipText  [Text] They say Morph dreams of the exit.", s[1]);
        Assert.Contains(Info + "SkinPanel/SkillButton1/SelectedText", s[2]);
        Assert.DoesNotContain(Info + "SkinPanel/SkillButton5/SelectedText", s[2]);
        Assert.Equal("0", Pref(run, "strings", "CharacterSelectedSkin_107").GetString());
        Assert.DoesNotContain("Exception", run.Log);
    }

    [Fact]
    public void J28_GachaWithTooFewCoinsOpensTheShopAndCheatTopsUp()
    {
        // 500 coins: the spin sends the player to the shop and spends nothing; the cheat adds one spin's cost.
        var run = PlayRun.Start(Hub + "click UIMain(Clone)/GachaButton\nwait 1\nclick " + Gacha + "SpinButton\nwait 1\nshow\n" +
            "click " + Shop + "ExitButton\nclick " + Gacha + "CheatAddCoinButton\nclick " + Gacha + "SpinButton\nwait 1\nshow\nquit\n",
            Save(new Dictionary<string, int> { ["numCoins"] = 500 }));

        string[] screens = run.Screen.Split("-- screen at");
        Assert.Contains(Shop + "Content/ItemPanel(Clone)/Name", screens[1]);
        Assert.DoesNotContain(Gacha + "Result/Title", screens[1]);
        Assert.Contains(Gacha + "Result/Title", screens[2]);
        Assert.Equal(500, PrefInt(run, "numCoins"));
    }

    [Fact]
    public void J30_ShopListsCoinProductsAndAnUnpaidPurchaseAddsNothing()
    {
        var run = PlayRun.Start(Hub + "click UIInfo(Clone)/Wallet/PlusCoinButton\nwait 1\nshow\n" +
            "click " + Shop + "Content/ItemPanel(Clone)/BuyButton\nwait 1\nshow\nquit\n", Save(new Dictionary<string, int>()));

        Assert.Equal(3, Regex.Matches(run.Screen.Split("-- screen at")[1], Regex.Escape(Shop) + @"Content/ItemPanel\(Clone\)/Name").Count);
        Assert.Contains("12,000 coins", run.Screen);
        Assert.DoesNotContain(Shop + "Content/ItemPanel(Clone)/Name  [Text] Dash", run.Screen);
        Assert.Contains("PurchaseConsumable: coins_small Failed", run.Log);
        Assert.DoesNotContain(Shop + "PopupGetCoin", run.Screen);
        Assert.Equal(1000, PrefInt(run, "numCoins"));
    }

    [Fact]
    public void J24_BeforeTheFirstMinionTheTallyEndsWithoutTheBarOnTheGachaAndItsSpinMakesTheMinion()
    {
        // Until the first minion is made the score bar is hidden, so the tally must end without it; then the
        // character gacha is the only banner, and its spin records the step.
        string minion = TutorialManager.kStrTutorialEvent + TutorialManager.eEventSequence.MAKE_A_MINION + TutorialManager.kStrFinished;
        var run = PlayRun.Start(RunToBanners + "show\nclick " + Over + "Banners/GachaChar\nwait 1\nclick " + Gacha + "SpinButton\nwait 1\nshow\nquit\n",
            Save(new Dictionary<string, int> { [minion] = 0 }));

        string[] screens = Screens(run);
        Assert.DoesNotContain(Over + "ScoreAnim/Bar", screens[1]);
        Assert.Contains(Over + "Banners/GachaChar  [Text] WIN A CHARACTER", screens[1]);
        Assert.DoesNotContain(Over + "Banners/FreeGift", screens[1]);
        Assert.Contains(Gacha + "Result/Title  [Text] You Won a Character!", screens[2]);
        Assert.Equal(1, PrefInt(run, minion));
    }
}
