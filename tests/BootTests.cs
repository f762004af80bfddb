/*
 * Drives the game with PlayRun.Start scripts of wait, show, key, click, pause and quit commands,
 * then checks the screen dumps, the log and the saved prefs the run returns. The J03 tests bring
 * their own data folders, either reused by a second start or seeded with the same playerprefs.json
 * so that only the pause tells the two runs apart.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>J01 boot, J02 back key and quitting, J03 saving and time away, through the start.</summary>
public class BootTests
{
    [Fact]
    public void J01_BootReachesTheHubWithWalletAndCharacter()
    {
        PlayRun run = PlayRun.Start(PlayRun.ToHub + "show\nquit\n");

        Assert.Contains("UIMain(Clone)/PlayButton", run.Screen);
        Assert.Matches(@"Wallet/Coins +\[Text\] 1,000", run.Screen);
        Assert.Matches(@"UI/CharInfo/Name +\[Text\] \w+", run.Screen);
        Assert.DoesNotContain("Exception", run.Log);
    }

    [Fact]
    public void J02_BackKeyOpensTheExitPanel_CancelClosesIt_QuitSavesAndEnds()
    {
        PlayRun run = PlayRun.Start(PlayRun.ToHub +
            "key Escape\nwait 1\nshow\nclick UIExitPanel(Clone)/CancelButton\nwait 1\nshow\n" +
            "key Escape\nwait 1\nclick UIExitPanel(Clone)/QuitButton\nwait 1\nshow\n");

        // Text before the first dump lands in element 0, so screens[1] shows the open exit panel
        // and screens[2] the hub after Cancel.
        string[] screens = Regex.Split(run.Screen, "-- screen at ");
        Assert.Equal(3, screens.Length); // the third show never runs: the app has quit
        Assert.Contains("UIExitPanel(Clone)/QuitButton", screens[1]);
        Assert.DoesNotContain("UIExitPanel", screens[2]);
        // The key only appears if quitting wrote the save.
        Assert.Contains("numCoins", run.Prefs);
    }

    [Fact]
    public void J03_ProgressSurvivesARestart()
    {
        string data = PlayRun.NewDataDir();
        PlayRun.Start(PlayRun.ToHub + "quit\n", data);
        PlayRun second = PlayRun.Start("wait 2\nshow\nquit\n", data);

        // The comic is done once; the second start goes to the intro screen with the saved wallet.
        Assert.DoesNotContain("UIComic", second.Screen);
        Assert.Contains("UIIntroScreen(Clone)", second.Screen);
        Assert.Matches(@"Wallet/Coins +\[Text\] 1,000", second.Screen);
    }

    [Fact]
    public void J03_TimeInTheBackgroundIsCreditedToCooldowns()
    {
        const string seed = "{\"ints\":{},\"floats\":{\"CharacterIndex_101_ColdDowmRemaining\":500},\"strings\":{}}";
        string away = PlayRun.NewDataDir(), stay = PlayRun.NewDataDir();
        File.WriteAllText(Path.Combine(away, "playerprefs.json"), seed);
        File.WriteAllText(Path.Combine(stay, "playerprefs.json"), seed);

        // Both runs play the same 3 s, but the away run also spends 3 s paused; from 500 that
        // leaves about 497 when staying and 494 away, and the check below allows 0.5 s of slack.
        float remainingAway = Cooldown(PlayRun.Start("wait 2\npause 3\nwait 1\nquit\n", away));
        float remainingStay = Cooldown(PlayRun.Start("wait 2\nwait 1\nquit\n", stay));

        Assert.True(remainingStay < 500, "the cooldown counts down while playing");
        Assert.True(remainingStay - remainingAway >= 2.5f, $"away {remainingAway}, stayed {remainingStay}");
    }

    static float Cooldown(PlayRun run)
    {
        // Expects a space after the colon and a plain unsigned decimal, so a value written any
        // other way fails the next assert, which prints the prefs.
        Match m = Regex.Match(run.Prefs, "\"CharacterIndex_101_ColdDowmRemaining\": ([0-9.]+)");
        Assert.True(m.Success, run.Prefs);
        return float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
    }
}
