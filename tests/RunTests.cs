using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>J13 start/pause/play again, J14 control, J15 room chain, through the start.</summary>
public class RunTests
{
    const string Play = "click UIManager/UIMain__Root__/UIMain(Clone)/PlayButton\n";
    const string Pause = "click UIManager/UIInfo__Root__/UIInfo(Clone)/PauseButton\n";

    // A save whose only unlocked rooms are the given ones (the default unlocks already applied).
    static string Save(string ints)
    {
        string dir = PlayRun.NewDataDir();
        File.WriteAllText(Path.Combine(dir, "playerprefs.json"),
            "{\"ints\":{\"IsRoomInitUnlocked\":1," + ints + "},\"floats\":{},\"strings\":{}}");
        return dir;
    }

    // Only the chase room is unlocked: its dog falls behind, so a run with no input passes rooms.
    static string ChaseOnly() { return Save("\"UnlockedRoom_3\":1"); }

    static string[] Screens(PlayRun run) { return Regex.Split(run.Screen, "-- screen at ").Skip(1).ToArray(); }

    static int Score(string screen)
    {
        return int.Parse(Regex.Match(screen, @"RunStats/Score +\[Text\] +(\d+)").Groups[1].Value);
    }

    static string Character(string screen)
    {
        return Regex.Match(screen, @"(?m)^\w+\(Clone\)  \[SkeletonAnimation\] (\w+)").Groups[1].Value;
    }

    [Fact]
    public void J13_PlayStartsTheRun_PauseAndBackKeyResume_PlayAgainRebuildsTheHub()
    {
        PlayRun run = PlayRun.Start(PlayRun.ToHub + Play + "wait 2\nshow\n" +
            Pause + "wait 1\nshow\nkey Escape\nwait 1\nshow\n" +
            Pause + "click UIManager/MissionsUIPauseScreen__Root__/MissionsUIPauseScreen(Clone)/AbortButton\nwait 3\nshow\nquit\n");
        string[] s = Screens(run);

        Assert.DoesNotContain("UIMain(Clone)", s[0]);
        Assert.Contains("UIInfo(Clone)/PauseButton", s[0]);
        Assert.True(Score(s[0]) > 0, "the score grows with the distance run");
        Assert.Contains("UIPauseScreen(Clone)/Title  [Text] PAUSED", s[1]);
        Assert.Equal(Score(s[0]), Score(s[1]));
        Assert.DoesNotContain("UIPauseScreen", s[2]);
        Assert.True(Score(s[2]) > Score(s[1]), "the back key resumed the run");
        Assert.Contains("UIMain(Clone)/PlayButton", s[3]);
        Assert.DoesNotContain("PauseButton", s[3]);
        Assert.DoesNotContain("Exception", run.Log);
    }

    [Fact]
    public void J13_DeathRewindsARoomNotYetPassed_AndEndsTheRunInAPassedOne()
    {
        const string input = PlayRun.ToHub + Play + "wait 12\nshow\n";
        PlayRun fresh = PlayRun.Start(input + "click UITeachInRoom(Clone)\nwait 0.5\n" + Pause +
            "click UIManager/MissionsUIPauseScreen__Root__/MissionsUIPauseScreen(Clone)/AbortButton\nwait 3\nquit\n", Save("\"UnlockedRoom_1\":1"));
        PlayRun passed = PlayRun.Start(input + "quit\n", Save("\"UnlockedRoom_1\":1,\"_RoomInfo_1_IsPlayed_\":1"));

        // With no input the first laser kills the runner.
        Assert.Contains("UITeachInRoom(Clone)/Message  [Text] Tap to jump over the lasers", fresh.Screen);
        Assert.DoesNotContain("UIGameOver", fresh.Screen);
        // The rewound room is rebuilt once while the lesson is up, so the aborted run counts one room entered.
        Assert.Matches("\"data_enter_rooms\": 1\\b", fresh.Prefs);
        Assert.Contains("UIGameOver(Clone)/Score", passed.Screen);
        Assert.DoesNotContain("UITeachInRoom", passed.Screen);
    }

    [Fact]
    public void J13_PlayAgainWhileARoomIsBeingEnteredLeavesTheNewHubsRoomUnentered()
    {
        // Paused while the door is shut behind the runner (0.5 s before the room is set up).
        PlayRun run = PlayRun.Start(PlayRun.ToHub + Play + "wait 5.3\n" + Pause +
            "click UIManager/MissionsUIPauseScreen__Root__/MissionsUIPauseScreen(Clone)/AbortButton\nwait 3\nshow\nquit\n", ChaseOnly());
        string hub = Screens(run)[0];

        Assert.Contains("UIMain(Clone)/PlayButton", hub);
        Assert.DoesNotContain("RobotDog", hub);
        Assert.DoesNotContain("Door  [SkeletonAnimation] open", hub);
    }

    [Fact]
    public void J14_TapReachesTheRoomAndJumps()
    {
        PlayRun run = PlayRun.Start(PlayRun.ToHub + Play + "wait 6.2\nshow\ntap\nwait 0.2\nshow\nquit\n", ChaseOnly());
        string[] s = Screens(run);

        Assert.Contains("ChaseRoom(Clone)/TransformRoom/Door  [SkeletonAnimation] open", s[0]);
        // The tutorial's Morph has turned into another minion, shown landing from the swap.
        Assert.Matches("run|jumpdown", Character(s[0]));
        Assert.Equal("jump", Character(s[1]));
    }

    [Fact]
    public void J14_ATouchWhilePausedDoesNotReachTheRoom()
    {
        PlayRun run = PlayRun.Start(PlayRun.ToHub + Play + "wait 6.2\n" + Pause + "tap\nkey Escape\nwait 0.3\nshow\nquit\n", ChaseOnly());

        Assert.NotEqual("jump", Character(Screens(run)[0]));
    }

    [Fact]
    public void J15_SpeedStepInsertsATransitionThenARewardRoom_ItsLasersEndTheRun()
    {
        PlayRun run = PlayRun.Start(PlayRun.ToHub + Play + "wait 16\nshow\nwait 2.5\nshow\nwait 9\nshow\nwait 9.5\nshow\nquit\n", ChaseOnly());
        string[] s = Screens(run);

        // Rooms 1-3 run at speed 1.0; room 4 is 1.15, so a transition room goes in before it.
        Assert.Contains("ChaseRoom(Clone)/Easy(Clone)/RobotDog(Clone)", s[0]);
        Assert.DoesNotContain("TransitionRoom", s[0]);
        Assert.Contains("ChaseRoom(Clone)/TransitionRoom(Clone)/TransformRoom/Door", s[1]);
        Assert.DoesNotContain("RewardRoom", s[1]);
        // The room after the transition room is followed by the reward room.
        Assert.Contains("RewardRoom(Clone)/TransformRoom/Door", s[2]);
        Assert.Contains("RewardRoom(Clone)/Easy(Clone)/LaserSingleStatic(Clone)/KillerLaser(Clone)", s[3]);
        Assert.Contains("UIGameOver(Clone)/Score", s[3]);
        Assert.Equal(4, Regex.Matches(run.Log, "Enter_Room_ChaseRoom_EASY").Count);
        Assert.DoesNotContain("Exception", run.Log);
    }

    [Fact]
    public void J15_TheRoomJustEnteredIsNotLoadedNext()
    {
        // Two rooms unlocked: a free pick would repeat the first room half the time; three runs at once.
        PlayRun[] runs = Enumerable.Range(0, 3).AsParallel().Select(i => PlayRun.Start(PlayRun.ToHub + Play + "wait 6.4\nshow\nquit\n",
            Save("\"UnlockedRoom_1\":1,\"UnlockedRoom_16\":1"))).ToArray();

        foreach (PlayRun run in runs)
        {
            string[] rooms = Regex.Matches(Screens(run)[0], @"(?m)^(\w+)\(Clone\)/TransformRoom/Door").Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(2, rooms.Length);
            Assert.NotEqual(rooms[0], rooms[1]);
        }
    }
}
