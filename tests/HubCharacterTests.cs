/*
 * Drives the game through scripted input (wait, click, drag, show, pause, quit) with PlayRun.Start
 * and checks the hub's character choice, cooldowns, wake-ups, a locked character's purchase and
 * the restore. Save writes a playerprefs.json data folder, with owned characters, finished
 * tutorial steps and any cooldowns, for the run to load. Each "show" adds one screen dump; Screens
 * splits them so that index 0 is the first show. Each test therefore pairs its input order with
 * screen indexes, and also reads saved prefs with a regex and checks the log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// J06 picking a character in the hub, J08 cooldown and wake-up, J09 a locked character's purchase and the
/// restore, through the start. The runs start from a save past the tutorial (it holds back taps on the tubes)
/// owning Turbit 101, Hopper 102 and Flappy 103. J07's character list (UICharacters) is loaded by nothing in the
/// game; its info screen is tested from the gacha (AfterRunTests).
/// </summary>
public class HubCharacterTests
{
    const string ToHub = "wait 2\nclick UIIntroScreen(Clone)\nwait 2\n";
    const string Play = "click UIManager/UIMain__Root__/UIMain(Clone)/PlayButton\nwait 1\n";
    const string WakeUp = "click MainRoom(Clone)/UI/CharInfo/Cooldown/WakeupButton\nwait 1\n";
    const string Info = "MainRoom(Clone)/UI/CharInfo/";

    /// <summary>
    /// The one-second wait lets the tap's result settle before a following "show" captures the
    /// screen.
    /// </summary>
    static string Tube(int id) { return "click MainRoom(Clone)/CharsScroll/Content/Char_" + id + "/Button\nwait 1\n"; }

    // The save: extra ints, and cooldowns as "id:seconds left[:start time]".
    static string Save(string ints, params string[] cooldowns)
    {
        string dir = PlayRun.NewDataDir();
        // The caller's ints go between this comma and the tutorial entries appended below. They
        // must be one or more JSON members with no leading or trailing comma, or the JSON breaks.
        string i = "\"IsCharacterInitUnlocked\": 1, \"CurrentOwnedCharacter_101\": 1, \"CurrentOwnedCharacter_102\": 1, " +
            "\"CurrentOwnedCharacter_103\": 1, \"_TutorialTag__Init__Finished_\": 1, " + ints;
        // Every step of the tutorial enum is marked finished, with keys built from the game's own
        // constants.
        foreach (TutorialManager.eEventSequence e in Enum.GetValues(typeof(TutorialManager.eEventSequence)))
            i += ", \"" + TutorialManager.kStrTutorialEvent + e + TutorialManager.kStrFinished + "\": 1";
        string f = "", s = "";
        // For example, "101:300:1000" writes the float CharacterIndex_101_ColdDowmRemaining 300
        // and the string CharacterIndex_101_ColdDowmLastTime "1000". "103:30" writes only the
        // remaining time.
        foreach (string[] c in cooldowns.Select(c => c.Split(':')))
        {
            // A separator goes only before the second and later entries, so no cooldowns leaves
            // the floats object empty.
            f += (f.Length > 0 ? ", " : "") + "\"CharacterIndex_" + c[0] + "_ColdDowmRemaining\": " + c[1];
            if (c.Length > 2)
                s += (s.Length > 0 ? ", " : "") + "\"CharacterIndex_" + c[0] + "_ColdDowmLastTime\": \"" + c[2] + "\"";
        }
        File.WriteAllText(Path.Combine(dir, "playerprefs.json"),
            "{ \"ints\": { " + i + " }, \"floats\": { " + f + " }, \"strings\": { " + s + " } }");
        return dir;
    }

    /// <summary>
    /// The text before the first marker is dropped, so s[0] is the first "show".
    /// </summary>
    static string[] Screens(PlayRun run) { return Regex.Split(run.Screen, "-- screen at ").Skip(1).ToArray(); }

    static int Pref(PlayRun run, string key)
    {
        // The quote is optional, so numbers stored as strings also parse. A missing key gives -1,
        // which lets tests assert that a pref was never written.
        Match m = Regex.Match(run.Prefs, "\"" + key + "\": \"?(-?\\d+)");
        return m.Success ? int.Parse(m.Groups[1].Value) : -1;
    }

    static int SecondsLeft(string screen)
    {
        // For example, 00:01:05 gives 65. If the screen shows no timer, the empty groups make
        // int.Parse throw and the test fails.
        Match m = Regex.Match(screen, @"Cooldown/Time  \[Text\] (\d+):(\d+):(\d+)");
        return int.Parse(m.Groups[1].Value) * 3600 + int.Parse(m.Groups[2].Value) * 60 + int.Parse(m.Groups[3].Value);
    }

    [Fact]
    public void J06_LastPickIsStaged_TapAndDragPickAnother_PanelSwitches_PlayRunsThePickedOne()
    {
        // Hopper owns his second skin; a tap on it keeps his skill (102) and its level.
        string save = AfterRunTests.Save(new Dictionary<string, int> { ["IsCharacterInitUnlocked"] = 1, ["CurrentOwnedCharacter_101"] = 1,
            ["CurrentOwnedCharacter_102"] = 1, ["CurrentOwnedCharacter_103"] = 1, ["key_last_char_index"] = 102, ["CharacterSkill_102"] = 3 },
            new Dictionary<string, string> { ["CharacterSkin_102"] = "1,1,0,0,0" });
        // Screens are: s[0] before anything; s[1] after tapping Skin2 and then Turbit's tube; s[2]
        // after the drag; s[3] with the mission panel switched in; s[4] after closing it and
        // pressing play.
        PlayRun run = PlayRun.Start(ToHub + "show\nclick " + Info + "Skins/Skin2\nwait 1\n" + Tube(101) + "show\n" +
            "drag MainRoom(Clone)/CharsScroll -5.7\nwait 1\nshow\n" +
            "click " + Info + "SwitchButton\nwait 1\nshow\nclick MainRoom(Clone)/UI/MissionInfo/CloseButton\nwait 1\n" +
            Play + "show\nquit\n", save);
        string[] s = Screens(run);

        Assert.Contains("CharStage/Stage_102/Hopper(Clone)", s[0]);
        Assert.Contains("CharStage/Stage_101/Turbit(Clone)  [SkeletonAnimation] swim", s[1]);
        Assert.Contains(Info + "Name  [Text] Turbit", s[1]);
        Assert.Contains(Info + "Status  [Text] Ready", s[1]);
        // Two tubes to the left: Flappy's tube reaches the stage.
        Assert.Contains("CharStage/Stage_103/Flappy(Clone)", s[2]);
        Assert.Contains(Info + "Name  [Text] Flappy", s[2]);
        Assert.Contains("MainRoom(Clone)/UI/MissionInfo/CloseButton", s[3]);
        Assert.DoesNotContain(Info + "Name", s[3]);
        // The staged character is spawned in the lab and runs.
        Assert.Matches(@"(?m)^Flappy\(Clone\)  \[SkeletonAnimation\]", s[4]);
        Assert.DoesNotContain("UIMain(Clone)/PlayButton", s[4]);
        // The skin tap on Hopper saved skin 1 and left his skill level 3 in place. No skill entry
        // was written under the skin's index.
        Assert.Equal(103, Pref(run, "key_last_char_index"));
        Assert.Equal(1, Pref(run, "CharacterSelectedSkin_102"));
        Assert.Equal(3, Pref(run, "CharacterSkill_102"));
        Assert.Equal(-1, Pref(run, "CharacterSkill_1"));
        Assert.DoesNotContain("Exception", run.Log);
    }

    [Fact]
    public void J06_WithEveryOwnedCharacterRestingPlayIsRefused()
    {
        // All three owned characters are cooling for 300 s with a start time, so none can be
        // staged.
        PlayRun run = PlayRun.Start(ToHub + Play + "show\nquit\n",
            Save("\"key_last_char_index\": 102", "101:300:1000", "102:300:1000", "103:300:1000"));

        Assert.Contains("UIMain(Clone)/PlayButton", run.Screen);
        // The tubes show the remaining time under ten minutes instead of a level.
        Assert.Matches(@"CharStage/Stage_10[123]/LevelText  \[Text\] 00:0\d:\d\d", run.Screen);
        Assert.DoesNotContain("StartGame_", run.Log);
        Assert.DoesNotContain("Exception", run.Log);
    }

    [Fact]
    public void J06_WhenTheChosenCharacterRestsAUsableOneIsStagedAndPlays()
    {
        // Turbit rests, so the run must start with Hopper or Flappy.
        PlayRun run = PlayRun.Start(ToHub + Play + "quit\n",
            Save("\"key_last_char_index\": 101, \"SelectedCharacterIndex\": 101", "101:300:1000"));

        Assert.Matches(@"CustomEvent StartGame_10[23]_", run.Log);
        Assert.DoesNotContain("Exception", run.Log);
    }

    [Fact]
    public void J08_CooldownCountsDownWithTimeAway_WakesFreeThenByVideo()
    {
        // Screens are: s[0] at the hub; s[1] on Turbit's tube; s[2] after a 3 s pause; s[3] after
        // the free wake; s[4] on Flappy's tube; s[5] after the video wake.
        PlayRun run = PlayRun.Start(ToHub + "show\n" + Tube(101) + "show\npause 3\nwait 0.1\nshow\n" + WakeUp + "show\n" +
            Tube(103) + "show\n" + WakeUp + "show\nquit\n",
            Save("\"key_last_char_index\": 101, \"SelectedCharacterIndex\": 102, \"freeReviveUsed\": 2", "101:30:1000", "103:30:1000"));
        string[] s = Screens(run);

        // The last pick rests, so the usable selected one is staged; the resting tube shows its time.
        Assert.Contains("CharStage/Stage_102/Hopper(Clone)", s[0]);
        Assert.Matches(@"Content/Char_101/LevelText  \[Text\] 00:00:\d\d", s[0]);
        Assert.Contains(Info + "Status  [Text] Resting", s[1]);
        // With 2 used, the panel offers 1 free wake. That wake raises the saved count to 3, and
        // the video wake leaves it at 3.
        Assert.Contains(Info + "Cooldown/FreeCount  [Text] 1", s[1]);
        Assert.Contains(Info + "Cooldown/FreeMark", s[1]);
        // The 3 s pause must take at least 2 s off Turbit's timer.
        Assert.True(SecondsLeft(s[2]) <= SecondsLeft(s[1]) - 2, "the time away counts");
        // The time server cannot be reached: its error is logged and the local clock counted down.
        Assert.Contains("NetworkManager get time error", run.Log);
        Assert.Contains(Info + "Status  [Text] Ready", s[3]);
        Assert.DoesNotContain(Info + "Cooldown", s[3]);
        Assert.Contains(Info + "Cooldown/VideoMark", s[4]);
        Assert.Contains(Info + "Cooldown/FreeCount  [Text] 0", s[4]);
        Assert.Contains(Info + "Status  [Text] Ready", s[5]);
        Assert.Contains("MainRoom, show video is success!", run.Log);
        Assert.Equal(3, Pref(run, "freeReviveUsed"));
        // A finished cooldown drops its saved start time.
        Assert.DoesNotContain("CharacterIndex_101_ColdDowmLastTime", run.Prefs);
        Assert.DoesNotContain("CharacterIndex_103_ColdDowmLastTime", run.Prefs);
    }

    [Fact]
    public void J09_LockedCharacterOpensItsPopup_UnpaidBuyKeepsItLocked_RestoreFindsNothing()
    {
        // Screens are: s[0] with the popup raised by play on Dash's tube; s[1] after confirming;
        // s[2] while the restore runs; s[3] five seconds later.
        PlayRun run = PlayRun.Start(ToHub + Tube(104) + Play + "show\n" +
            "click UIManager/UIPopup_CharLocked__Root__/UIPopup_CharLocked(Clone)/ConfirmButton\nwait 1\nshow\n" +
            "click UIManager/UIInfo__Root__/UIInfo(Clone)/MainRoomButtons/OptionsButton\nwait 1\n" +
            "click UIManager/MissionsOptionScreen__Root__/MissionsOptionScreen(Clone)/RestoreButton\nwait 1\nshow\nwait 5\nshow\nquit\n",
            Save("\"key_last_char_index\": 102"));
        string[] s = Screens(run);
        const string Popup = "UIPopup_CharLocked(Clone)/";

        Assert.Contains(Popup + "Content  [Text] Dash is locked.", s[0]);
        // The store lists no character products, so the price reads N/A.
        Assert.Contains(Popup + "ConfirmButton  [Text] N/A", s[0]);
        // While the popup shows, no character is spawned in the lab.
        Assert.DoesNotMatch(@"(?m)^\w+\(Clone\)  \[SkeletonAnimation\]", s[0]);
        Assert.DoesNotContain(Popup, s[1]);
        Assert.Contains("PurchaseConsumable character104 (unpaid)", run.Log);
        Assert.Contains(Info + "Status  [Text] Locked", s[1]);
        Assert.Contains("UIPopup_RestorePurchase(Clone)/Content  [Text] Restoring purchases...", s[2]);
        Assert.Contains("UIPopup_RestorePurchase(Clone)/Title  [Text] Restore failed", s[3]);
        Assert.Contains("UIPopup_RestorePurchase(Clone)/Content  [Text] Nothing to restore.", s[3]);
        // The unpaid purchase leaves Dash unowned, never writes the VIP flag, and keeps Hopper
        // from the save as the selection.
        Assert.Equal(0, Pref(run, "CurrentOwnedCharacter_104"));
        Assert.Equal(-1, Pref(run, "ROD_VIP"));
        Assert.Equal(102, Pref(run, "SelectedCharacterIndex"));
    }

    [Fact]
    public void ACooldownEndsByItself_OneSavedWithoutAStartTimeIsNotRestored()
    {
        // Turbit's 7 s cooldown has a start time and runs out within the 6 s wait plus the hub's
        // own start. Flappy's 30 s has none.
        PlayRun run = PlayRun.Start(ToHub + "show\nwait 6\nshow\nquit\n",
            Save("\"key_last_char_index\": 102", "101:7:1000", "103:30"));
        string[] s = Screens(run);

        Assert.Matches(@"Content/Char_101/LevelText  \[Text\] 00:00:0\d", s[0]);
        // Flappy already shows his level on the first screen, so his cooldown was not restored.
        Assert.Contains("Content/Char_103/LevelText  [Text] Lv.1", s[0]);
        Assert.Contains("Content/Char_101/LevelText  [Text] Lv.1", s[1]);
        Assert.DoesNotContain("CharacterIndex_101_ColdDowmLastTime", run.Prefs);
    }

    [Fact]
    public void DuringTheTutorialATappedTubeIsNotPicked()
    {
        // With no data folder the tutorial is active, and the tutorial's Morph stays on the stage.
        PlayRun run = PlayRun.Start(PlayRun.ToHub + Tube(101) + "show\nquit\n");

        Assert.Contains("CharStage/Stage_107/Morph(Clone)", run.Screen);
        Assert.DoesNotContain("CharStage/Stage_101", run.Screen);
    }
}
