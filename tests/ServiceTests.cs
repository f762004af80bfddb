using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The outside services' answers from this machine, through the start: remote config, video readiness and the region
/// from the SDK stand-in's settings file (J25 rate-us, J23 revive for coins, J26 interstitial), and the time server
/// stand-in reached through HTTP_PROXY (J08/J22 a rest that survives a restart).
/// </summary>
public class ServiceTests
{
    const string Play = "wait 2\nclick UIIntroScreen(Clone)\nwait 3\nclick UIMain(Clone)/PlayButton\n";
    const string Over = "UIGameOver(Clone)/";
    const string Revive = "UIReviveScreen(Clone)/";

    /// <summary>A data folder with the tutorial done, only the laser room open, <paramref name="character"/> chosen,
    /// the given ints, and the SDK settings file holding <paramref name="settings"/>.</summary>
    static string Save(int character, string settings, Dictionary<string, int> ints)
    {
        ints["IsCharacterInitUnlocked"] = ints["IsRoomInitUnlocked"] = ints["UnlockedRoom_1"] = 1;
        ints["CurrentOwnedCharacter_" + character] = 1;
        ints["SelectedCharacterIndex"] = ints["key_last_char_index"] = character;
        string dir = AfterRunTests.Save(ints);
        File.WriteAllText(Path.Combine(dir, "sdk-settings.txt"), settings);
        return dir;
    }

    static int Int(string text, string pattern)
    {
        Match m = Regex.Match(text, pattern);
        Assert.True(m.Success, "no match for " + pattern);
        return int.Parse(m.Groups[1].Value);
    }

    [Fact]
    public void J25_RemoteConfigRodRateOn_ClaimingTheGiftAsksForARating_RateReviewsAndCloses()
    {
        var run = PlayRun.Start(Play + "wait 20\nclick " + Over + "Banners/FreeGift\nwait 1\nclick PrizeScreen(Clone)/OpenButton\nwait 1\n" +
            "click PrizeScreen(Clone)/PlayButton\nwait 1\nshow\nclick UIRateUs(Clone)/RateButton\nwait 3\nshow\nquit\n",
            Save(102, "# remote config\nROD_RATE = on\n", new Dictionary<string, int> { ["numCoins"] = 0, ["AcceptFreePrizeNotification"] = 1 }));

        string[] screens = run.Screen.Split("-- screen at");
        Assert.Contains("UIRateUs(Clone)/Question  [Text] ENJOYING THE GAME? RATE US!", screens[1]);
        Assert.Contains("Yodo1SDK: Review", run.Log);
        Assert.Matches("\"rating\":\\s*1", run.Prefs);
        // The prompt closes after its delay, and with it the prize screen: back on the game over.
        Assert.DoesNotContain("UIRateUs", screens[2]);
        Assert.DoesNotContain("PrizeScreen", screens[2]);
        Assert.Contains(Over + "Banners/FreeGiftCD", screens[2]);
    }

    [Fact]
    public void J23_NoVideoReady_TheReviveScreenOffersCoins_PayingRevives_TooFewCoinsNoOffer()
    {
        string input = Play + "wait 16\n" + string.Concat(Enumerable.Repeat("show\nclick " + Revive + "CoinBanner/PayCoinButton\nwait 1\n", 14)) + "show\nquit\n";
        var rich = PlayRun.Start(input, Save(104, "video_ready=no\n", new Dictionary<string, int> { ["numCoins"] = 500 }));
        var poor = PlayRun.Start(input, Save(104, "video_ready=no\n", new Dictionary<string, int> { ["numCoins"] = 0 }));

        string[] screens = rich.Screen.Split("-- screen at");
        int offered = Array.FindIndex(screens, s => s.Contains(Revive + "CoinBanner/PayCoinButton/Cost"));
        Assert.True(offered > 0, "no coin offer");
        Assert.DoesNotContain(Revive + "AdBanner", rich.Screen);
        int cost = Int(screens[offered], @"PayCoinButton/Cost  \[Text\] (\d+)");
        int wallet = Int(screens[offered], @"RunStats/Coins  \[Text\] (\d+)");
        Assert.Contains("Buy item=revive amount=1 price=" + cost, rich.Log);
        Assert.Equal(wallet - cost, Int(screens[offered + 1], @"RunStats/Coins  \[Text\] (\d+)"));
        Assert.DoesNotContain(Revive + "Countdown", screens[offered + 1]);
        Assert.Contains(screens.Skip(offered + 1), s => s.Contains("Dash(Clone)  [SkeletonAnimation] run"));

        // The run's own coins are all the wallet holds, and the cost is 1.5 times them.
        Assert.Contains(Revive + "Countdown", poor.Screen);
        Assert.DoesNotContain(Revive + "CoinBanner/PayCoinButton/Cost", poor.Screen);
        Assert.DoesNotContain(Revive + "AdBanner", poor.Screen);
        Assert.DoesNotContain("price=", poor.Log);
    }

    [Fact]
    public void J23_InACommaDecimalLocale_TheCoinReviveStillCostsOneAndAHalfTimesTheRunsCoins()
    {
        var run = PlayRun.Start(Play + "wait 14\n" + string.Concat(Enumerable.Repeat("wait 1\nshow\n", 12)) + "quit\n",
            Save(104, "video_ready=no\n", new Dictionary<string, int> { ["numCoins"] = 500 }), new Dictionary<string, string> { ["LC_ALL"] = "de_DE.UTF-8" });

        string offer = run.Screen.Split("-- screen at").First(s => s.Contains(Revive + "CoinBanner/PayCoinButton/Cost"));
        Assert.Equal((int)Math.Ceiling(1.5 * Int(offer, @"RunStats/Copper  \[Text\] (\d+)")), Int(offer, @"PayCoinButton/Cost  \[Text\] (\d+)"));
    }

    [Fact]
    public void J26_InChinaAnInterstitialFollowsTheScoreTally()
    {
        var run = PlayRun.Start(Play + "wait 20\nquit\n", Save(102, "china_region=yes\n", new Dictionary<string, int> { ["numCoins"] = 0 }));

        int tally = run.Log.IndexOf("UpdateLeaderboardsScore MAX_SCORE");
        Assert.True(tally >= 0, "no score tally");
        Assert.True(run.Log.IndexOf("Yodo1SDK: ShowInterstitialAd") > tally, "no interstitial after the tally");
    }

    [Fact]
    public void J08_WithTheTimeServer_ARestSurvivesARestart_AndTheTimeBetweenStartsIsTakenOff()
    {
        TcpListener server = TimeServer.Start(0);
        var proxy = new Dictionary<string, string> { ["HTTP_PROXY"] = "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port };
        try
        {
            // Hopper dies on the lasers; remote config makes his rest 600 s.
            string dir = Save(102, "CharacterColdDown=600,600,600\n", new Dictionary<string, int> { ["numCoins"] = 0 });
            var first = PlayRun.Start("wait 2\nclick UIIntroScreen(Clone)\nwait 3\nclick UIMain(Clone)/PlayButton\nwait 20\nquit\n", dir, proxy);
            int left = Int(first.Prefs, @"""CharacterIndex_102_ColdDowmRemaining"":\s*(\d+)");
            long since = long.Parse(Regex.Match(first.Prefs, @"""CharacterIndex_102_ColdDowmLastTime"":\s*""(\d+)""").Groups[1].Value);
            Assert.InRange(left, 500, 600);
            Assert.InRange(since, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 120, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 120);

            // Five minutes between the two starts.
            string prefs = Path.Combine(dir, "playerprefs.json");
            File.WriteAllText(prefs, File.ReadAllText(prefs).Replace("\"" + since + "\"", "\"" + (since - 300) + "\""));
            long before = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var second = PlayRun.Start("wait 2\nclick UIIntroScreen(Clone)\nwait 3\nshow\nquit\n", dir, proxy);
            long after = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            // The rest counts from its start: 600 s less all the time since the death, less the seconds shown so far.
            Match m = Regex.Match(second.Screen, @"CharStage/Stage_102/LevelText  \[Text\] 00:(\d\d):(\d\d)");
            Assert.True(m.Success, "Hopper does not rest after the restart");
            Assert.InRange(int.Parse(m.Groups[1].Value) * 60 + int.Parse(m.Groups[2].Value), 300 - (after - since) - 7, 300 - (before - since));
            Assert.DoesNotContain("NetworkManager get time error", first.Log + second.Log);
        }
        finally
        {
            server.Stop();
        }
    }
}
