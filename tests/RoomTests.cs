using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Xunit;

/// <summary>
/// J16-J19, the room classes and their hazards, from the start. Each run starts from a save past the tutorial whose
/// unlocked rooms (and "new unlock", which the room order takes first) bring the wanted room right after the hub.
/// Times are the game's: the play button at 3 s, the first room's door opens about 3 s later.
/// </summary>
public class RoomTests
{
    const string Play = "wait 3\nclick UIMain(Clone)/PlayButton\n";

    /// <summary>A save with the tutorial done and only these rooms unlocked; the first is the new unlock.</summary>
    static string Save(params int[] rooms)
    {
        var ints = new Dictionary<string, int> { ["_TutorialTag__Init__Finished_"] = 1, ["IsRoomInitUnlocked"] = 1, ["key_last_char_index"] = 101 };
        foreach (TutorialManager.eEventSequence e in Enum.GetValues(typeof(TutorialManager.eEventSequence)))
            ints[TutorialManager.kStrTutorialEvent + e + TutorialManager.kStrFinished] = 1;
        foreach (int room in rooms) ints["UnlockedRoom_" + room] = 1;
        string dir = PlayRun.NewDataDir();
        File.WriteAllText(Path.Combine(dir, "playerprefs.json"), JsonSerializer.Serialize(new
        {
            ints,
            floats = new Dictionary<string, float>(),
            strings = new Dictionary<string, string> { ["_RoomOrder__NewUnlockedRoom_"] = rooms[0] + "_" },
        }));
        return dir;
    }

    static PlayRun Run(int room, string input) => PlayRun.Start(Play + input + "quit\n", Save(room));

    static void NoExceptions(PlayRun run) => Assert.DoesNotContain("\nException", "\n" + run.Log);

    [Fact]
    public void J16_BeeHiveTapJumpsTheQueenBeeElseItsStingKills()
    {
        PlayRun stay = Run(13, "wait 9\nshow\nwait 3\n");
        Assert.Contains("Death_Room_BeeHive_EASY", stay.Log);
        Assert.Contains("Turbit(Clone)  [SkeletonAnimation] death", stay.Screen);

        PlayRun jump = Run(13, "wait 7.1\ntap\nwait 4\nshow\n");
        Assert.Contains("Pass_Room_BeeHive_EASY", jump.Log);
        Assert.DoesNotContain("Death_Room", jump.Log);
        NoExceptions(jump);
    }

    [Fact]
    public void J16_SlimeAndGhostRoomsGiveWingsAndTapsFlapOverTheFloorElseItKills()
    {
        // Wings from the action zone on; without taps the runner comes down into the slime floor / a floor ghost, and the
        // body stays in the room (a ghost's victim slides on the floor until friction stops it).
        string taps = string.Concat(System.Linq.Enumerable.Repeat("tap\nwait 0.45\n", 8));
        foreach (var (room, name) in new[] { (4, "SlimeRoom"), (9, "GhostRoom") })
        {
            PlayRun stay = Run(room, "wait 15\n");
            Assert.Contains("Death_Room_" + name + "_EASY", stay.Log);
            Assert.DoesNotContain("Pass_Room", stay.Log);

            PlayRun fly = Run(room, "wait 6.9\nshow\n" + taps + "wait 2\n");
            Assert.Contains("Turbit(Clone)/Equip_wings  [SkeletonAnimation] fly", fly.Screen);
            Assert.Contains("Pass_Room_" + name + "_EASY", fly.Log);
            Assert.DoesNotContain("Death_Room", fly.Log);
            Assert.DoesNotContain("FlyBehaviour is null", fly.Log);
        }
    }

    [Fact]
    public void J16_SpiderHitDropsTheRunnerThroughTheFloorAndEndsTheRun()
    {
        // Sprinting down the spike ball room into a spider: the runner falls through the bottom floor to the dead line.
        PlayRun run = Run(20, "wait 7\nhold 3\nwait 3\nshow\n");
        Assert.Contains("Death_Room_SpikeBallRoom_EASY", run.Log);
        Assert.DoesNotContain("Pass_Room", run.Log);
        Assert.Contains("UIGameOver(Clone)/PlayAgainButton", run.Screen);
        NoExceptions(run);
    }

    [Fact]
    public void J17_TapFiresTheBarrelJumpsTheCartAndDropsOffTheZipline()
    {
        // Barrel: the running character is caught by the first barrel; a tap fires it out before its own timer.
        PlayRun barrel = Run(14, "wait 7\nshow\ntap\nwait 0.5\nshow\n");
        string[] shots = barrel.Screen.Split("-- screen");
        Assert.Contains("FirstBarrel/Turbit(Clone)", shots[1]);
        Assert.DoesNotContain("FirstBarrel/Turbit(Clone)", shots[2]);
        PlayRun held = Run(14, "wait 7.5\nshow\n");
        Assert.Contains("FirstBarrel/Turbit(Clone)", held.Screen);

        // Mine cart: seated in the cart, a tap jumps the lava gap; without it the cart falls in.
        PlayRun cart = Run(18, "wait 7.8\ntap\nwait 4\nshow\n");
        Assert.Contains("Pass_Room_MineCart_EASY", cart.Log);
        PlayRun fall = Run(18, "wait 8\nshow\nwait 3\n");
        Assert.Contains("MineCart(Clone)/Seat/Turbit(Clone)", fall.Screen);
        Assert.Contains("Death_Room_MineCart_EASY", fall.Log);

        // Zipline: off the ledge the hat hook catches the lowest line; a tap lets go and the fall wraps to the top line.
        PlayRun zip = Run(12, "wait 7.5\nshow\ntap\nwait 1\nshow\n");
        shots = zip.Screen.Split("-- screen");
        Assert.Contains("Lines/Line1/ZiplineHook(Clone)/Turbit(Clone)", shots[1]);
        Assert.Contains("Lines/Line3/ZiplineHook(Clone)/Turbit(Clone)", shots[2]);
        NoExceptions(zip);
    }

    [Fact]
    public void J18_HoldDivesInTheCaveAndTheTankAndSprintsTheUmbrellaFall()
    {
        // Underwater cave: floating on the surface passes over the eels on the bed; holding dives onto them.
        PlayRun swim = Run(15, "wait 8.5\nshow\nwait 3\n");
        Assert.Contains("Turbit(Clone)  [SkeletonAnimation] swim", swim.Screen);
        Assert.Contains("Pass_Room_UnderwaterCave_EASY", swim.Log);
        PlayRun dive = Run(15, "wait 6.5\nhold 2\nshow\nwait 3\n");
        Assert.Contains("Turbit(Clone)  [SkeletonAnimation] death_shock", dive.Screen);
        Assert.Contains("Death_Room_UnderwaterCave_EASY", dive.Log);

        // Fish tank (not yet passed): in the water the hold teacher shows; holding dives under the surface eel and the
        // teacher goes with the release; staying at the surface meets the eel.
        PlayRun tank = Run(2, "wait 6.8\nshow\nhold 1.7\nshow\nwait 3\n");
        string[] shots = tank.Screen.Split("-- screen");
        Assert.Contains("FishTank(Clone)/Teacher/Hold  [SpriteRenderer] teach_hold", shots[1]);
        Assert.DoesNotContain("Teacher", shots[2]);
        Assert.Contains("Pass_Room_FishTank_EASY", tank.Log);
        PlayRun surface = Run(2, "wait 9\nshow\nwait 3\n");
        Assert.Contains("Turbit(Clone)  [SkeletonAnimation] death_shock", surface.Screen);
        Assert.Contains("Death_Room_FishTank_EASY", surface.Log);

        // Umbrella room: the fall opens the umbrella; pressing closes it to sprint down (into a cannon ball here),
        // a shorter press opens it again on release.
        PlayRun sprint = Run(7, "wait 7.2\nhold 2\nshow\nwait 3\n");
        Assert.Contains("Umbrella(Clone)/Closed  [SpriteRenderer] umbrella_closed", sprint.Screen);
        Assert.Contains("Death_Room_UmbrellaRoom_EASY", sprint.Log);
        PlayRun slow = Run(7, "wait 7.2\nhold 1\nshow\n");
        Assert.Contains("Umbrella(Clone)/Opened  [SpriteRenderer] umbrella_open", slow.Screen);
        Assert.Contains("Turbit(Clone)  [SkeletonAnimation] float", slow.Screen);
        NoExceptions(slow);
    }

    [Fact]
    public void J19_SpeedStepBringsTheTransitionThenTheRewardRoom()
    {
        // Only the underwater cave is unlocked (passed floating), so every room is one; the fourth room is a speed step:
        // a transition room comes first, the reward room after it, and its first visit is saved and shows the tap
        // teacher until a tap in its zone jumps the first laser. The step logs no error.
        PlayRun run = PlayRun.Start(Play + "wait 21\nshow\nwait 11\nshow\ntap\nwait 0.2\nshow\nquit\n", Save(15));
        string[] shots = run.Screen.Split("-- screen");
        Assert.Contains("TransitionRoom(Clone)", shots[1]);
        Assert.Contains("RewardRoom(Clone)/Teacher/Tap  [SpriteRenderer] teach_tap", shots[2]);
        Assert.Contains("RewardRoom(Clone)/", shots[3]);
        Assert.DoesNotContain("Teacher", shots[3]);
        Assert.Contains("Turbit(Clone)  [SkeletonAnimation] jump", shots[3]);
        Assert.Contains("\"PASS_REWARD_ROOM\": 1", run.Prefs);
        Assert.DoesNotContain("Room ID is Miss!", run.Log);
        NoExceptions(run);
    }

    [Fact]
    public void PaintingRoomIgnoresTapsUntilThePaintingWakes()
    {
        PlayRun early = Run(21, "wait 6.6\ntap\nwait 0.2\nshow\n");
        Assert.Contains("Turbit(Clone)  [SkeletonAnimation] run", early.Screen);
        PlayRun late = Run(21, "wait 7.2\ntap\nwait 0.2\nshow\n");
        Assert.Contains("Turbit(Clone)  [SkeletonAnimation] jump", late.Screen);
    }

    [Fact]
    public void MineCartTapBeforeTheActionZoneDoesNotJump()
    {
        PlayRun run = Run(18, "wait 6.6\ntap\nwait 5\n");
        Assert.Contains("Death_Room_MineCart_EASY", run.Log);
    }

    [Fact]
    public void J16_BoxingRingFistsWarnThenSmashAndTheFistKillerKills()
    {
        // From the action zone the fist pair moves, marks its spot while warning and smashing, then the fist over the laser
        // comes down on the running character (any start runner) before the laser; its Killer tells the Smasher
        // of the death, and the Smasher plays the meat death.
        PlayRun run = Run(16, "wait 7.5\nshow\nwait 0.5\nshow\n");
        string[] shots = run.Screen.Split("-- screen");
        Assert.Contains("SmasherPair(Clone)/Left/Smash/Sight  [SpriteRenderer] smasher_sight", shots[1]);
        Assert.Matches(@"(?m)^\w+\(Clone\)  \[SkeletonAnimation\] run$", shots[1]);
        Assert.Matches(@"(?m)^\w+\(Clone\)  \[SkeletonAnimation\] death_meat$", shots[2]);
        NoExceptions(run);

        // The fists are aimed at the runner while they slide; jumps timed against them pass the ring.
        PlayRun pass = Run(16, "wait 7.5\nhold 0.3\nwait 1.1\nhold 0.3\nwait 4\n");
        Assert.Contains("Pass_Room_BoxingRing_EASY", pass.Log);
    }
}
