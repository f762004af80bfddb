using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// J20 coins, keys and drop items; J21 skills; J22 death; J23 revive. Each run starts from a saved state with
/// the tutorial done (and, where needed, the character owned and selected), then plays from the hub's play button.
/// </summary>
public class CoinsSkillsReviveTests
{
    const string Play = "wait 2\nclick UIIntroScreen(Clone)\nwait 3\nclick UIMain(Clone)/PlayButton\n";

    static readonly string[] TutorialSteps =
    {
        "START", "COMIC_STRIP", "TAP_TO_START", "INTRODUCE_SCIENTIST", "SELECT_CHARACTER", "TEACH_TRANSITION_ROOM",
        "MAKE_A_MINION", "TEACH_SKILL", "UNLOCK_NEW_ROOM", "TEACH_ROOM_GALLERY", "SELECT_NEW_ROOM",
        "TEACH_WAKEUP_CHARACTER", "WAKEUP_CHARACTER", "GETTING_FREE_GIFT", "GACHA_AFTER_GIFT", "TEACH_RANDOM_CHARACTER",
        "USE_RANDOM_CHARACTER", "TEACH_MISSION_INFO", "SWITCH_MISSION_ICON", "INIT_ROOMS_PAUSED", "UPGRADE_CHARACTER",
        "UPGRADE_ROOM", "REGULAR_STEP_END",
    };

    /// <summary>A data folder whose save has the tutorial finished and character <paramref name="character"/> owned and chosen.</summary>
    static string Save(int character, string ints = "", string floats = "", string strings = "")
    {
        var i = new StringBuilder();
        foreach (string step in TutorialSteps)
            i.Append($"\"_TutorialEvent_{step}_Finished_\":1,");
        i.Append("\"_TutorialTag__Init__Finished_\":1,\"_TutorialTag__Active__Finished_\":0,\"IsCharacterInitUnlocked\":1,");
        // Only the laser room is open, so every run starts there (its coins and drops come before its lasers).
        i.Append("\"IsRoomInitUnlocked\":1,\"UnlockedRoom_1\":1,");
        i.Append("\"CurrentOwnedCharacter_101\":1,\"CurrentOwnedCharacter_102\":1,\"CurrentOwnedCharacter_103\":1,");
        i.Append($"\"CurrentOwnedCharacter_{character}\":1,\"SelectedCharacterIndex\":{character},\"key_last_char_index\":{character}");
        if (ints.Length > 0)
            i.Append(",").Append(ints);
        string dir = PlayRun.NewDataDir();
        File.WriteAllText(Path.Combine(dir, "playerprefs.json"),
            "{\"ints\":{" + i + "},\"floats\":{" + floats + "},\"strings\":{" + strings + "}}");
        return dir;
    }

    /// <summary>Input that shows the screen every <paramref name="step"/> seconds for that many seconds.</summary>
    static string Every(int seconds, string before = "", float step = 1)
    {
        return string.Concat(Enumerable.Repeat(before + $"wait {step.ToString(System.Globalization.CultureInfo.InvariantCulture)}\nshow\n", (int)(seconds / step)));
    }

    static string[] Screens(PlayRun run)
    {
        return Regex.Split(run.Screen, "-- screen at ").Skip(1).ToArray();
    }

    static int Int(string text, string pattern)
    {
        Match m = Regex.Match(text, pattern);
        Assert.True(m.Success, "no match for " + pattern);
        return int.Parse(m.Groups[1].Value.Replace(",", ""));
    }

    /// <summary>The number the pattern finds, or -1 where it finds none.</summary>
    static int Find(string text, string pattern)
    {
        Match m = Regex.Match(text, pattern);
        return m.Success ? int.Parse(m.Groups[1].Value.Replace(",", "")) : -1;
    }

    static int Pref(PlayRun run, string key)
    {
        return Int(run.Prefs, "\"" + key + "\":\\s*(-?\\d+)");
    }

    static void NoExceptions(PlayRun run)
    {
        Assert.DoesNotContain("\nException", "\n" + run.Log);
    }

    [Fact]
    public void J20_CoinsAGiftBoxAndAKeyAreCollected_TheTallyIsPaidIntoTheWalletAtTheEnd()
    {
        // A gift box (saved with 50 coins) and a key lie at the start of the laser room; Turbit runs over them
        // and the room's coin group, then dies at the lasers.
        string data = Save(101,
            "\"DropItemDropItemCoinBoxRoomID\":1,\"DropItemNumberDropItemCoinBoxDropCoinNumber\":50,\"DropItemDropItemKeyRoomID\":1",
            "\"DropItemDropItemCoinBoxPosX\":1,\"DropItemDropItemKeyPosX\":2");
        PlayRun run = PlayRun.Start(Play + Every(25) + "quit\n", data);

        string picked = Screens(run).First(s => s.Contains("RunStats/Copper  [Text] 3"));
        Assert.Contains("RunStats/Coins  [Text] 1,050", picked);
        Assert.Contains("RunStats/Keys  [Text] 1", picked);
        Assert.Contains("LaserRoom(Clone)/Coins/Audio: COIN_TAKEN", picked); // the whole group was taken
        Assert.Contains(Screens(run), s => s.Contains("UIGameOver(Clone)"));
        Assert.Equal(1053, Pref(run, "numCoins")); // 3 copper at 1 coin each
        Assert.Equal(1, Pref(run, "numKeys"));
        Assert.DoesNotContain("DropItemDropItemCoinBoxRoomID", run.Prefs);
        Assert.DoesNotContain("DropItemDropItemKeyRoomID", run.Prefs);
        NoExceptions(run);
    }

    [Fact]
    public void J20_J21_AGiftDroppedAtDeathIsSavedWithItsLevelAmountAndComesBackNextRun()
    {
        // Chef's skill at level 5 (Ratio 0.6 in Xml/Characters) drops a box worth (int)(3 * 0.6 + 1) = 2 coins.
        string data = Save(109, "\"CharacterSkill_109\":5");
        PlayRun first = PlayRun.Start(Play + Every(20) + "quit\n", data);
        Assert.Contains(Screens(first), s => s.Contains("Chef(Clone)  [SkeletonAnimation] death_cut"));
        Assert.Equal(1, Pref(first, "DropItemDropItemCoinBoxRoomID"));
        Assert.Equal(2, Pref(first, "DropItemNumberDropItemCoinBoxDropCoinNumber"));

        Assert.Equal(1003, Pref(first, "numCoins"));

        // Next run the box lies in the laser room again and pays its saved 2 coins.
        PlayRun second = PlayRun.Start(Play + Every(10, step: 0.5f) + "quit\n", data);
        string[] screens = Screens(second);
        int lying = Array.FindIndex(screens, s => s.Contains("LaserRoom(Clone)/DropCoinBox(Clone)  [SpriteRenderer] gift_box"));
        Assert.True(lying >= 0, "the saved box did not come back");
        Assert.Contains(screens.Skip(lying), s => s.Contains("RunStats/Coins  [Text] 1,005"));
        NoExceptions(first);
        NoExceptions(second);
    }

    [Fact]
    public void J21_DashsGodModeSpinsTheRouletteAndCarriesHimThroughTheLasers()
    {
        PlayRun run = PlayRun.Start(Play + Every(18, step: 0.5f) + "quit\n", Save(104));

        Assert.Contains(Screens(run), s => s.Contains("Dash(Clone)/SkillBg(Clone)") && s.Contains("Dash(Clone)/CharacterEmotion(Clone)/Icon"));
        Assert.Contains(Screens(run), s => s.Contains("UIInfo(Clone)/RouletteGodMode(Clone)/Arrow"));
        // Plain characters die at the first lasers (score about 50); Dash is still running well past them.
        Assert.Contains(Screens(run), s => s.Contains("Dash(Clone)  [SkeletonAnimation] run") && Find(s, @"RunStats/Score  \[Text\]\s+(\d+)") > 100);
        NoExceptions(run);
    }

    [Fact]
    public void J22_DeathByLaserPlaysTheCutDeath_PutsTheCharacterOnCooldown_AndEndsTheRun()
    {
        PlayRun run = PlayRun.Start(Play + Every(20) + "quit\n", Save(102));

        string[] screens = Screens(run);
        int death = Array.FindIndex(screens, s => s.Contains("Hopper(Clone)  [SkeletonAnimation] death_cut"));
        Assert.True(death >= 0, "no laser death");
        Assert.Contains(screens.Skip(death), s => s.Contains("UIGameOver(Clone)"));
        Assert.DoesNotContain("UIReviveScreen", run.Screen); // a run shorter than 100 offers no revive
        Assert.True(float.Parse(Regex.Match(run.Prefs, "\"CharacterIndex_102_ColdDowmRemaining\":\\s*([\\d.]+)").Groups[1].Value,
            System.Globalization.CultureInfo.InvariantCulture) > 0);
        NoExceptions(run);
    }

    [Fact]
    public void J23_TheReviveScreenOffersTheVideo_WatchingItBringsDashBackWithoutPaying()
    {
        PlayRun run = PlayRun.Start(Play + Every(30, "click UIReviveScreen(Clone)/AdBanner/WatchADButton\n") + "quit\n", Save(104));

        string[] screens = Screens(run);
        Assert.Contains("ReviveScreen, show video is success!", run.Log);
        // With a video available only the video option shows.
        Assert.DoesNotContain("CoinBanner", run.Screen);
        int revived = Array.FindIndex(screens, s => s.Contains("RunStats/Copper  [Text] 0") && s.Contains("Dash(Clone)  [SkeletonAnimation] run")
            && Find(s, @"RunStats/Score  \[Text\]\s+(\d+)") > 100);
        Assert.True(revived >= 0, "Dash does not run again after the video");
        Assert.True(Pref(run, "numCoins") >= 1000, "the video revive costs nothing");
        NoExceptions(run);
    }

    [Fact]
    public void J23_TheReviveCountdownRunsOutIntoGameOver()
    {
        PlayRun run = PlayRun.Start(Play + Every(40) + "quit\n", Save(104));

        string[] screens = Screens(run);
        int offered = Array.FindIndex(screens, s => Regex.IsMatch(s, @"UIReviveScreen\(Clone\)/Countdown  \[Text\] (10|9)\n"));
        Assert.True(offered >= 0, "no revive screen");
        Assert.Contains(screens.Skip(offered), s => Regex.IsMatch(s, @"UIReviveScreen\(Clone\)/Countdown  \[Text\] [0-2]\n"));
        Assert.Contains(screens.Skip(offered), s => s.Contains("UIGameOver(Clone)") && !s.Contains("UIReviveScreen"));
        NoExceptions(run);
    }

    [Fact]
    public void J23_ReapersRouletteRevivesHimOnAHit_AMissLetsTheDeathFinish_AHeartTakesOneLaserHit()
    {
        PlayRun reaper = PlayRun.Start(Play + Every(16, step: 0.5f) + "quit\n", Save(113));
        string[] screens = Screens(reaper);
        int spin = Array.FindIndex(screens, s => s.Contains("Reaper(Clone)  [SkeletonAnimation] death_cut") && s.Contains("UIInfo(Clone)/RouletteReaper(Clone)/Wheel"));
        Assert.True(spin >= 0, "Reaper's death does not spin his roulette");
        // The wheel lands in its hit window 0.5-1 s into the spin, in its miss window 2.5-3 s in (its mask shows then).
        int landed = Array.FindIndex(screens, spin, s => s.Contains("RouletteReaper(Clone)/Mask"));
        Assert.True(landed > spin && (landed - spin <= 2 || landed - spin >= 4), "the wheel did not land in a window");
        IEnumerable<string> after = screens.Skip(landed);
        if (landed - spin <= 2)
            Assert.Contains(after, s => s.Contains("Reaper(Clone)  [SkeletonAnimation] run") && !s.Contains("UIGameOver"));
        else
        {
            Assert.Contains(after, s => s.Contains("UIGameOver(Clone)"));
            Assert.DoesNotContain(after, s => s.Contains("Reaper(Clone)  [SkeletonAnimation] run"));
        }
        NoExceptions(reaper);

        PlayRun heart = PlayRun.Start(Play + Every(12, step: 0.2f) + "quit\n",
            Save(101, "\"DropItemDropItemHeartRoomID\":1", "\"DropItemDropItemHeartPosX\":2"));
        screens = Screens(heart);
        int carried = Array.FindIndex(screens, s => s.Contains("Turbit(Clone)/OneRevive(Clone)"));
        Assert.True(carried >= 0, "the heart was not picked up");
        // The heart is used up on the lasers and Turbit runs on.
        Assert.Contains(screens.Skip(carried), s => !s.Contains("OneRevive(Clone)") && s.Contains("Turbit(Clone)  [SkeletonAnimation] run"));
        Assert.DoesNotContain("DropItemDropItemHeartRoomID", heart.Prefs);
        NoExceptions(heart);
    }
}
