using System;
using System.IO;
using Xunit;

/// <summary>
/// J10 room gallery, J11 progress missions (CSV) and J12 XML missions, from the start. Missions are enabled only
/// after the tutorial has taught them, so these runs start from a save whose tutorial steps are all done.
/// </summary>
public class GalleryMissionTests
{
    const string ToHub = "wait 1\nclick UIIntroScreen(Clone)\nwait 2\n";
    const string Gallery = "MainRoom(Clone)/RoomGallery(Clone)/";
    const string Panel = "MainRoom(Clone)/UI/MissionInfo/";
    const string OpenPanel = "click MainRoom(Clone)/UI/CharInfo/SwitchButton\nwait 1\n";

    /// <summary>A data folder holding a save past the tutorial, plus an optional saved mission record (and the flag
    /// that a mission was completed before, which gives three missions).</summary>
    static string TutorialDoneSave(string missionData = null, bool missionCompletedBefore = false)
    {
        string dir = PlayRun.NewDataDir();
        string ints = missionCompletedBefore ? "\"FirstMission\": 1, " : "";
        foreach (TutorialManager.eEventSequence e in Enum.GetValues(typeof(TutorialManager.eEventSequence)))
            ints += "\"" + TutorialManager.kStrTutorialEvent + e + TutorialManager.kStrFinished + "\": 1, ";
        string strings = missionData == null ? "" : "\"rod_mission_data\": \"" + missionData.Replace("\n", "\\n") + "\"";
        File.WriteAllText(Path.Combine(dir, "playerprefs.json"),
            "{ \"ints\": { " + ints + "\"_TutorialTag__Init__Finished_\": 1 }, " +
            "\"floats\": {}, \"strings\": { " + strings + " } }");
        return dir;
    }

    static string Line(string screen, string path)
    {
        foreach (string l in screen.Split('\n'))
            if (l.Contains(path)) return l.Trim();
        return "";
    }

    [Fact]
    public void J10_GalleryScrollsToARoomAndSelectsIt()
    {
        // Nine cells (7 apart) to the right of the Chase Room lies the Boxing Ring; each drag, also one after a drag, lands where it ends.
        var run = PlayRun.Start(ToHub + "click UIMain(Clone)/GalleryButton\nwait 1\n" +
            "drag " + Gallery + "ScrollView -77\nwait 2\nshow\ndrag " + Gallery + "ScrollView 63\nwait 2\nshow\n" +
            "key Escape\nwait 2\nclick UIMain(Clone)/GalleryButton\nwait 2\nshow\n" +
            "click UIMain(Clone)/SelectRoomButton\nwait 3\nshow\nquit\n", TutorialDoneSave());
        string[] screens = run.Screen.Split("-- screen");
        Assert.Contains("Info/Desc  [Text] The Boxing Ring", screens[1]);
        Assert.Contains("UIMain(Clone)/SelectRoomButton", screens[1]);
        Assert.Contains("Info/Desc  [Text] The Chase Room", screens[2]);
        // Left with the back key, the gallery opens again on the room it showed last.
        Assert.Contains("Info/Desc  [Text] The Chase Room", screens[3]);
        Assert.DoesNotContain("SelectRoomButton", screens[4]);
        Assert.Contains("UIMain(Clone)/GalleryButton", screens[4]);
        // The chosen room is the one loaded next to the lab.
        Assert.Contains("\nChaseRoom(Clone)/", screens[4]);
        Assert.DoesNotContain("\nLaserRoom(Clone)/", screens[4]);
    }

    [Fact]
    public void J10_LockedRoomShowsUnknownAndCannotBeSelected_RandomPicksAnUnlockedOne()
    {
        var run = PlayRun.Start(ToHub + "click UIMain(Clone)/GalleryButton\nwait 1\n" +
            "click " + Gallery + "ScrollView/Content/Cell_[1]/RoomButton\nwait 2\n" +
            "click UIMain(Clone)/SelectRoomButton\nwait 2\nshow\n" +
            "click UIMain(Clone)/RandomRoomButton\nwait 3\nshow\nquit\n", TutorialDoneSave());
        string[] screens = run.Screen.Split("-- screen");
        Assert.Contains("ScrollView/Content/Cell_[1]/Root/Lock  [Text] ???", screens[1]);
        Assert.Contains("Info/Desc  [Text] ???", screens[1]);
        Assert.Contains("Info/Action  [Text] Action:???", screens[1]);
        // The locked room was not taken: the gallery is still open.
        Assert.Contains("UIMain(Clone)/SelectRoomButton", screens[1]);
        string desc = Line(screens[2], "Info/Desc");
        Assert.Matches("The (Laser Room|Chase Room|Boxing Ring) ", desc);
    }

    [Fact]
    public void J11_MissionPanelRefreshesByVideoAndTheSetSurvivesARestart()
    {
        string dir = TutorialDoneSave();
        var first = PlayRun.Start(ToHub + OpenPanel + "show\nclick " + Panel + "RefreshButton\nwait 2\nshow\nquit\n", dir);
        string[] screens = first.Screen.Split("-- screen");
        Assert.Contains(Panel + "Mission1/Desc", screens[1]);
        Assert.Matches(@"Countdown  \[Text\] 05:59:5\d", Line(screens[2], Panel + "Countdown"));
        Assert.Contains("MissionRefresh_WatchAD_Successful", first.Log);
        Assert.Contains("rod_mission_data", first.Prefs);

        string desc = Line(screens[2], Panel + "Mission1/Desc");
        var second = PlayRun.Start(ToHub + OpenPanel + "show\nquit\n", dir);
        Assert.Equal(desc, Line(second.Screen, Panel + "Mission1/Desc"));
    }

    [Fact]
    public void J11_SavedCountdownIsResumedUntilItRunsOutThenANewSetIsDrawn()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // Mission 23 (collect coins), 7 of 60 done, 80 gold; 100 s left on the refresh countdown.
        string counter = "23|7|60|80|False|False|False|";
        string input = ToHub + OpenPanel + "show\nquit\n";
        var resumed = PlayRun.Start(input, TutorialDoneSave(now + ",100\n" + counter + "\n\n"));
        Assert.Matches(@"Countdown  \[Text\] 00:01:[0-4]\d", Line(resumed.Screen, Panel + "Countdown"));
        Assert.Contains("60</color> coins<color=#FFDC00FF> (7/60)", Line(resumed.Screen, Panel + "Mission1/Desc"));

        var expired = PlayRun.Start(input, TutorialDoneSave((now - 200) + ",100\n" + counter + "\n\n"));
        Assert.Matches(@"Countdown  \[Text\] 05:59:5\d", Line(expired.Screen, Panel + "Countdown"));
    }

    [Fact]
    public void J11_CoinsInARunCompleteAMissionWithItsHintAndTheRewardIsClaimedOnce()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        string save = TutorialDoneSave(now + ",1000\n23|0|1|50|False|False|False|,13|0|5|60|False|False|False|," +
            "19|0|900|70|False|False|False|\n\n", true);
        string taps = "";
        for (int i = 0; i < 8; i++) taps += "tap\nwait 0.5\n";
        var run = PlayRun.Start(ToHub + "click UIMain(Clone)/PlayButton\nwait 2\n" + taps + "show\nwait 20\nshow\n" +
            "click MissionsUIMissionRewardsScreen(Clone)/ClaimButton\nwait 1\nshow\nquit\n", save);
        string[] screens = run.Screen.Split("-- screen");
        Assert.Contains("UIMissionComptetHint(Clone)/Text  [Text] <color=#FFFFFFFF>Collect 1 coins</color>", screens[1]);
        Assert.Contains("UIMissionRewardsScreen(Clone)/Mission1/Gold  [Text] 50", screens[2]);
        Assert.DoesNotContain("UIMissionRewardsScreen(Clone)/Mission2", screens[2]);
        int before = int.Parse(System.Text.RegularExpressions.Regex.Match(screens[2], @"RunStats/Coins  \[Text\] ([\d,]+)").Groups[1].Value.Replace(",", ""));
        Assert.Contains("RunStats/Coins  [Text] " + (before + 50).ToString("N0"), screens[3]);
        Assert.DoesNotContain("UIMissionRewardsScreen", screens[3]);
        Assert.Contains("23|1|1|50|True|True|", run.Prefs);
    }

    [Fact]
    public void J12_XmlScoreMissionCountsTheRunCompletesWithItsTipAndShowsOnPause()
    {
        var run = PlayRun.Start(ToHub + "show\nclick UIMain(Clone)/PlayButton\nwait 6.5\n" +
            "click UIInfo(Clone)/PauseButton\nwait 1\nshow\nclick MissionsUIPauseScreen(Clone)/CloseButton\nwait 1\nshow\nquit\n",
            TutorialDoneSave());
        string[] screens = run.Screen.Split("-- screen");
        // Only the score missions are open before any mission is completed.
        string mission = Line(screens[1], "MissionStartScreen(Clone)/UIMissionCanvas/Mission1/MissionText");
        Assert.Matches(@"\[Text\] Score \d+ points$", mission);
        Assert.Contains("Mission1/PercentageText  [Text] 0%", screens[1]);
        string name = mission.Substring(mission.IndexOf("Score"));
        Assert.Contains("MissionCompleteTopBar(Clone)/MissionBar/Text  [Text] " + name, screens[2]);
        Assert.Contains("UIPauseScreen(Clone)/Mission1Text  [Text] " + name, screens[2]);
        // The last reported score counts; a score that steps past the goal reads over 100%.
        Assert.Matches(@"UIPauseScreen\(Clone\)/Mission1PercentageText  \[Text\] 1\d\d%", screens[2]);
        Assert.DoesNotContain("UIPauseScreen", screens[3]);
        Assert.Contains("UIInfo(Clone)/PauseButton", screens[3]);
    }

    [Fact]
    public void J12_BackInTheHubACompletedXmlMissionPaysItsKeysAndTheEndScreenStagesItsReplacement()
    {
        const string Ui = "UIManager/Missions";
        var run = PlayRun.Start(ToHub + "click UIMain(Clone)/PlayButton\nwait 20\nshow\nclick UIGameOver(Clone)/PlayAgainButton\nwait 2\nshow\n" +
            "click MissionsMissionCompleteScreen(Clone)/CloseButton\nwait 1\nshow\nclick MissionsMissionEndScreen(Clone)/CloseButton\nwait 1\nshow\nquit\n",
            TutorialDoneSave());
        string[] screens = run.Screen.Split("-- screen");
        string tip = Line(screens[1], "MissionCompleteTopBar(Clone)/MissionBar/Text");
        string name = tip.Substring(tip.IndexOf("Score"));
        // Play again leads to the hub, where the waiting mission is shown before the start screen.
        Assert.Contains("MissionCompleteScreen(Clone)/Text  [Text] " + name, screens[2]);
        Assert.DoesNotContain(Ui + "MissionStartScreen", screens[2]);
        Assert.Contains("Wallet/Keys  [Text] 0", screens[2]);
        int keys = System.Text.Json.JsonDocument.Parse(run.Prefs).RootElement.GetProperty("ints").GetProperty("numKeys").GetInt32();
        Assert.True(keys > 0);
        Assert.Contains("Wallet/Keys  [Text] " + keys, screens[3]);
        Assert.Contains("MissionEndScreen(Clone)/MissionItem1/Text  [Text] " + name, screens[3]);
        Assert.Matches(@"NewMissionItem1/Text  \[Text\] Score \d+ points", screens[3]);
        Assert.DoesNotContain(Ui + "MissionCompleteScreen", screens[3]);
        // The replacement is current: the start screen lists it, not done.
        Assert.DoesNotContain(Ui + "MissionEndScreen", screens[4]);
        Assert.Contains("MissionStartScreen(Clone)/UIMissionCanvas/Mission1/PercentageText  [Text] 0%", screens[4]);
        Assert.Contains("Wallet/Keys  [Text] " + keys, screens[4]);
    }
}
