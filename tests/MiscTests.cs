using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J04 intro comic, J05 tutorial, J31 settings, J32 social, J33 localization, J34 analytics, J35 sound,
/// J36 debug tools: through the start where the program reaches them, else on the engine booted as the start does.
/// </summary>
public class MiscTests
{
    const string OpenOptions = "click UIInfo(Clone)/MainRoomButtons/OptionsButton\nwait 0.5\n";
    const string Option = "click MissionsOptionScreen(Clone)/";

    static string[] Screens(PlayRun run) { return Regex.Split(run.Screen, "-- screen at "); }

    static int Pref(PlayRun run, string key)
    {
        Match m = Regex.Match(run.Prefs, "\"" + Regex.Escape(key) + "\": (-?[0-9]+)");
        Assert.True(m.Success, key + " not saved");
        return int.Parse(m.Groups[1].Value);
    }

    [Fact]
    public void J04_ComicPlaysPanelByPanel_TapShowsSkip_SkipGoesOn_OptionsReplaysIt()
    {
        PlayRun run = PlayRun.Start("wait 0.5\nshow\nwait 3\nshow\nclick UIComic(Clone)\nshow\n" +
            "click UIComic(Clone)/SkipButton\nwait 2\nclick UIIntroScreen(Clone)\nwait 3\n" + OpenOptions +
            Option + "IntroButton\nwait 0.5\nshow\nclick UIComic(Clone)\nclick UIComic(Clone)/SkipButton\nwait 0.5\nshow\nquit\n");

        string[] s = Screens(run);
        Assert.Contains("UIComic(Clone)/Comic1", s[1]);
        Assert.DoesNotContain("Comic2", s[1]);
        Assert.DoesNotContain("SkipButton", s[1]);
        Assert.Contains("UIComic(Clone)/Comic2", s[2]);
        Assert.DoesNotContain("Comic1", s[2]);
        Assert.Contains("UIComic(Clone)/SkipButton", s[3]);
        Assert.Equal(1, Pref(run, "_TutorialEvent_COMIC_STRIP_Finished_"));
        // Replay from the options, over the hub; skipping it leaves the options open.
        Assert.Contains("UIComic(Clone)/Comic1", s[4]);
        Assert.Contains("MissionsOptionScreen(Clone)", s[4]);
        Assert.DoesNotContain("UIComic", s[5]);
        Assert.Contains("MissionsOptionScreen(Clone)/IntroButton", s[5]);
        // The music that played before the replay plays again.
        Assert.Matches(@"\nGlobal +\[AudioSource\] BGM_MAIN\r?\n", "\n" + s[5]);
        Assert.DoesNotContain("Exception", run.Log);
    }

    [Fact]
    public void J04_ComicLeftAloneEndsByItselfAfterTheLastPanel()
    {
        PlayRun run = PlayRun.Start("wait 11\nshow\nquit\n");

        Assert.Contains("UIIntroScreen(Clone)", run.Screen);
        Assert.DoesNotContain("UIComic", run.Screen);
        Assert.Contains("CustomEvent UIComic_3", run.Log);
        Assert.Equal(1, Pref(run, "_TutorialEvent_COMIC_STRIP_Finished_"));
    }

    [Fact]
    public void J05_TutorialStepsFollowInOrderAndAreRemembered()
    {
        string data = PlayRun.NewDataDir();
        PlayRun first = PlayRun.Start(PlayRun.ToHub + "show\nclick UIMain(Clone)/PlayButton\nwait 12\nshow\n" +
            "click UITeachInRoom(Clone)\nwait 0.5\nshow\nwait 4.5\nshow\nclick UITeachInRoom(Clone)\nwait 1.3\nshow\nquit\n", data);

        // The intro tap introduced the scientist; the hub shows only the play button, in a spotlight.
        string[] s = Screens(first);
        Assert.Contains("UIMain(Clone)/PlayButton", s[1]);
        Assert.Contains("UIMain(Clone)/SpotLightUIPopup(Clone)/Overlay", s[1]);
        Assert.DoesNotContain("UIMain(Clone)/RandomButton", s[1]);
        Assert.DoesNotContain("UIMain(Clone)/GalleryButton", s[1]);
        Assert.DoesNotContain("UIMain(Clone)/GachaButton", s[1]);
        // Play finishes TAP_TO_START; dying in a room not yet passed rewinds it with the room's lesson.
        Assert.Contains("CustomEvent Tutorial_BtnPlay", first.Log);
        Assert.Matches(@"UITeachInRoom\(Clone\)/Message +\[Text\] \w", s[2]);
        Assert.DoesNotContain("XXXXXX", s[2]);
        Assert.DoesNotContain("UITeachInRoom", s[3]);
        // Running on without a jump dies at the room's first laser again: the lesson comes back, and its tap
        // sends the character running through the room once more.
        Assert.Matches(@"UITeachInRoom\(Clone\)/Message +\[Text\] \w", s[4]);
        Assert.Equal(2, Regex.Matches(first.Log, "CustomEvent Tutorial_LaserRoom_Fail").Count);
        Assert.DoesNotContain("UITeachInRoom", s[5]);
        Assert.Matches(@"(?m)^\w+\(Clone\)  \[SkeletonAnimation\] (run|jumpdown)$", s[5]); // the tutorial's Morph turns into another minion in the room
        Assert.Equal(1, Pref(first, "_TutorialEvent_INTRODUCE_SCIENTIST_Finished_"));
        Assert.Equal(1, Pref(first, "_TutorialEvent_TAP_TO_START_Finished_"));
        Assert.Equal(0, Pref(first, "_TutorialEvent_MAKE_A_MINION_Finished_"));

        // Next start: comic and scientist are done; play is no longer in the spotlight (TAP_TO_START is done). The
        // tutorial's character is staged again and PLAY runs it.
        const string Intro = "wait 1\nclick UIIntroScreen(Clone)\nwait 3\n", Play = "click UIMain(Clone)/PlayButton\n";
        PlayRun second = PlayRun.Start(Intro + "show\n" + Play + "wait 2\nquit\n", data);
        Assert.DoesNotContain("UIComic", second.Screen);
        Assert.Contains("CharStage/Stage_107/Morph(Clone)", second.Screen);
        Assert.DoesNotContain("SpotLightUIPopup(Clone)/Overlay", second.Screen);
        Assert.DoesNotContain("UIMain(Clone)/GalleryButton", second.Screen);
        Assert.DoesNotContain("CustomEvent Tutorial_BtnPlay", second.Log);
        Assert.Contains("CustomEvent StartGame_107_Morph", second.Log);
        Assert.DoesNotContain("Exception", second.Log);

        // Saved as a first run through the first three rooms leaves it, the room bar one point short. Dying in a
        // passed room ends the run; the game over's gacha makes the minion, and the hub stages it.
        string prefs = System.IO.Path.Combine(data, "playerprefs.json");
        var save = System.Text.Json.Nodes.JsonNode.Parse(System.IO.File.ReadAllText(prefs));
        foreach (string key in new[] { "_RoomInfo_1_IsPlayed_", "_RoomInfo_3_IsPlayed_", "_RoomInfo_16_IsPlayed_", "_TutorialEvent_INIT_ROOMS_PAUSED_Finished_" })
            save["ints"][key] = 1;
        save["floats"]["HistoryScore"] = 399;
        System.IO.File.WriteAllText(prefs, save.ToJsonString());
        const string Popup = "click UIScientistBottomMessageBlackBG(Clone)\nwait 1\n", Wake = "click MainRoom(Clone)/UI/CharInfo/Cooldown/WakeupButton\nwait 1\n";
        PlayRun third = PlayRun.Start(Intro + Play + "wait 20\nclick UIGameOver(Clone)/Banners/GachaChar\nwait 1\n" +
            "click UIGachaCharacter(Clone)/SpinButton\nwait 3\nclick UIGachaCharacter(Clone)/Result/BackButton\nwait 1\n" +
            "click UIGameOver(Clone)/PlayAgainButton\nwait 4\nshow\n" +
            // The run after the minion starts in the boxing ring, passes it with timed jumps, and its score wins the first new room.
            Play + "wait 7.5\nhold 0.3\nwait 1.1\nhold 0.3\nwait 20\nclick UIGameOver(Clone)/ScoreAnim/RoomGacha/Popup/PlayButton\nwait 3\nshow\n" +
            Popup + "click UIMain(Clone)/SelectRoomButton\nwait 3\nshow\n" + Popup +
            Wake + Play + "wait 7.8\ntap\nwait 25\nshow\nquit\n", data);
        s = Screens(third);
        Assert.Contains("CharStage/Stage_127/Tamer(Clone)", s[1]);
        Assert.Contains("Yodo1SDK analytics: StartLevel Boxing Ring", third.Log);
        Assert.Contains("CustomEvent Pass_Room_BoxingRing_EASY", third.Log);
        Assert.Contains("UIScientistBottomMessageBlackBG(Clone)/Message  [Text] Win new rooms", s[2]);
        Assert.Contains("UIScientistBottomMessageBlackBG(Clone)/Message  [Text] Minions rest", s[3]);
        foreach (string step in new[] { "MAKE_A_MINION", "UNLOCK_NEW_ROOM", "TEACH_ROOM_GALLERY", "SELECT_NEW_ROOM", "TEACH_WAKEUP_CHARACTER", "WAKEUP_CHARACTER" })
            Assert.Equal(1, Pref(third, "_TutorialEvent_" + step + "_Finished_"));
        // Woken, the minion runs: the new room (the mine cart) comes first and is jumped as in its room test. The game
        // over offers only the gift.
        Assert.Contains("CustomEvent Pass_Room_MineCart_EASY", third.Log);
        Assert.Contains("UIGameOver(Clone)/Banners/FreeGift", s[4]);
        Assert.DoesNotContain("UIGameOver(Clone)/Banners/GachaChar", s[4]);
        Assert.DoesNotContain("UIGameOver(Clone)/PlayAgainButton", s[4]);
        Assert.Equal(0, Pref(third, "_TutorialEvent_GETTING_FREE_GIFT_Finished_"));

        // A start before the gift stages a character (woken if resting), and PLAY runs it. Taking the gift then ends the regular
        // steps and opens the character gacha, from which PLAY AGAIN leads to the hub with every button.
        PlayRun fourth = PlayRun.Start(Intro + "show\n" + Wake + Play + "wait 25\n" +
            "click UIGameOver(Clone)/Banners/FreeGift\nwait 2\nclick PrizeScreen(Clone)/OpenButton\nwait 3\n" +
            "click PrizeScreen(Clone)/PlayButton\nwait 2\nclick PrizeScreen(Clone)/RemindPopup/CancelButton\nwait 2\n" +
            "click UIGameOver(Clone)/Banners/GachaChar\nwait 2\nclick UIGachaCharacter(Clone)/BackButton\nwait 1\n" +
            "click UIGameOver(Clone)/PlayAgainButton\nwait 4\n" + Popup + "show\nquit\n", data);
        s = Screens(fourth);
        Assert.Matches(@"CharStage/Stage_\d+/\w+\(Clone\)", s[1]);
        Assert.Contains("CustomEvent StartGame_", fourth.Log);
        foreach (string step in new[] { "GETTING_FREE_GIFT", "REGULAR_STEP_END", "GACHA_AFTER_GIFT", "TEACH_RANDOM_CHARACTER" })
            Assert.Equal(1, Pref(fourth, "_TutorialEvent_" + step + "_Finished_"));
        foreach (string button in new[] { "PlayButton", "RandomButton", "GalleryButton", "GachaButton" })
            Assert.Contains("UIMain(Clone)/" + button, s[2]);
        Assert.DoesNotContain("Exception", third.Log + fourth.Log);
    }

    [Fact]
    public void J31_EachSettingActsAndIsSaved()
    {
        PlayRun run = PlayRun.Start(PlayRun.ToHub + OpenOptions + "show\n" +
            Option + "SoundButton\n" + Option + "MusicButton\n" + Option + "ReminderButton\n" + Option + "FPSButton\n" +
            Option + "Version\n" + Option + "CreditsButton\n" + Option + "RestoreButton\nwait 0.5\nshow\nwait 5\nshow\n" +
            "click UIPopup_RestorePurchase(Clone)/CancelButton\n" + Option + "CloseButton\nwait 0.5\nshow\nquit\n");

        string[] s = Screens(run);
        Assert.Matches(@"MissionsOptionScreen\(Clone\)/Version +\[Text\] 1\.0\.0", s[1]);
        Assert.Matches(@"MissionsOptionScreen\(Clone\)/Version +\[Text\] local-device", s[2]);
        Assert.Contains("Restoring purchases...", s[2]);
        Assert.Contains("Nothing to restore.", s[3]);
        Assert.DoesNotContain("MissionsOptionScreen", s[4]);
        Assert.DoesNotContain("UIPopup_RestorePurchase", s[4]);
        // Mute flags are stored inverted (0 = muted).
        Assert.Equal(0, Pref(run, "is_mute_sound"));
        Assert.Equal(0, Pref(run, "is_mute_music"));
        Assert.Equal(1, Pref(run, "AcceptFreePrizeNotification"));
        Assert.Equal(1, Pref(run, "IsBatterySaving"));
        Assert.DoesNotContain("Exception", run.Log);
    }

    [Fact]
    public void J32_SignInIsRefused_NothingIsReported_KTPlayFromOptions_SwitchedOffButtonsHidden()
    {
        PlayRun run = PlayRun.Start(PlayRun.ToHub + "show\n" + OpenOptions + Option + "KTPlayButton\nquit\n");

        Assert.Contains("Social: sign-in is not available", run.Log);
        Assert.Contains("Failed to authenticate", run.Log);
        Assert.DoesNotContain("Social.ReportScore", run.Log);          // the fixed score goes only when signed in
        Assert.Contains("UpdateLeaderboardsScore TOTAL_ROOMS", run.Log);
        Assert.Contains("KTPlayController, Show", run.Log);
        // Remote config is empty: the hub's KTPlay and GMG buttons stay off; the Google panel is off in the hub.
        Assert.DoesNotContain("MainRoomButtons/KTPlayButton", run.Screen);
        Assert.DoesNotContain("MainRoomButtons/GMGButton", run.Screen);
        Assert.DoesNotContain("MainRoomButtons/Google", run.Screen);
    }

    [Fact]
    public void J33_PopupTextsComeFromTheLocalizationData()
    {
        PlayRun run = PlayRun.Start(PlayRun.ToHub + OpenOptions + Option + "RestoreButton\nwait 0.5\nshow\nquit\n");

        Assert.Matches(@"UIPopup_RestorePurchase\(Clone\)/Title +\[Text\] Restore\r?\n", run.Screen);
        Assert.Matches(@"UIPopup_RestorePurchase\(Clone\)/Content +\[Text\] Restoring purchases\.\.\.", run.Screen);
        Assert.DoesNotContain("XXXXXX", run.Screen);
    }

    [Fact]
    public void J33_TextKeySettingFillsTheFirstTextKind_MissingKeyShowsTheMarker_CsvLoaderReadsEachLanguage()
    {
        EngineLoop.Reset();
        var both = new GameObject("Both");
        var mesh = both.AddComponent<TextMesh>();
        var ui = both.AddComponent<Text>();
        both.AddComponent<TextKeySetting>().Key = "TXT_RESTORE_TITLE";
        var missing = new GameObject("Missing");
        var label = missing.AddComponent<Text>();
        missing.AddComponent<TextKeySetting>().Key = "TXT_NO_SUCH_KEY";
        EngineLoop.Frame(EngineLoop.FrameTime);

        Assert.Equal("Restore", mesh.text);
        Assert.NotEqual("Restore", ui.text);   // only the first kind found (TextMesh) is filled
        Assert.Equal("XXXXXX", label.text);
        Assert.Null(TextHelper.Text("TXT_NO_SUCH_KEY", "English"));
        Assert.Equal("구매 복원", TextHelper.Text("TXT_RESTORE_TITLE", "Korean"));

        Localization.SetLanguage(Localization.Language.Cn);
        Assert.Equal("恢复购买", Localization.Text("TXT_RESTORE_TITLE", false));
        Assert.Equal("Restore", Localization.Text("TXT_RESTORE_TITLE", true));
        Localization.SetLanguage(Localization.Language.Korean);
        Assert.Equal("구매 복원", Localization.Text("TXT_RESTORE_TITLE", false));
        Assert.Equal("the key \"TXT_NO_SUCH_KEY\" no value", Localization.Text("TXT_NO_SUCH_KEY", false));
        Assert.Equal("", Localization.Text(null, false));
        EngineLoop.Reset();
    }

    [Fact]
    public void J34_AnalyticsCallsReachTheLogWithTheirValues()
    {
        PlayRun run = PlayRun.Start(PlayRun.ToHub + "click UIMain(Clone)/PlayButton\nwait 12\nquit\n");

        Assert.Contains("Yodo1SDK analytics: CustomEvent UIComic_1  {\"data\":\"null\"}", run.Log);
        Assert.Contains("Yodo1SDK analytics: CustomEvent Tutorial_BtnPlay  {\"data\":\"null\"}", run.Log);
        // The room's English name goes to the level events as it is and into event names without spaces.
        Match start = Regex.Match(run.Log, "Yodo1SDK analytics: StartLevel (.+)");
        Assert.True(start.Success, run.Log);
        string room = start.Groups[1].Value.Trim();
        Assert.Contains("Yodo1SDK analytics: FailLevel " + room, run.Log);
        Assert.Contains("Yodo1SDK analytics: CustomEvent Tutorial_" + room.Replace(" ", "") + "_Fail ", run.Log);
    }

    [Fact]
    public void J34_EventNamesAreCleaned_LevelsOutsideTheRoomsAreNamedByNumber()
    {
        var log = new List<string>();
        BootInProcess(log);

        StatisticsAnalytics.CustomEvent("Room 1.2-a?");
        StatisticsAnalytics.CustomEvent("Say what?", "x y");
        StatisticsAnalytics.StartLevel(16);
        StatisticsAnalytics.FailLevel(99);
        StatisticsAnalytics.FinishLevel(0);
        StatisticsAnalytics.Use("Key", -3, 2);
        StatisticsAnalytics.ChargeRequest("o1", "coins_1", 0.99, "USD", 100);
        StatisticsAnalytics.ChargeSuccess("o1", StatisticsAnalytics.PaySource.Paypal);
        EngineLoop.Quit();

        Assert.Contains("Yodo1SDK analytics: CustomEvent Room1_2_a  {\"data\":\"null\"}", log);
        Assert.Contains("Yodo1SDK analytics: CustomEvent Saywhat?  {\"arg0\":\"x y\"}", log);
        Assert.Contains(log, l => Regex.IsMatch(l, "^Yodo1SDK analytics: StartLevel [A-Za-z]"));
        Assert.Contains("Yodo1SDK analytics: FailLevel Unknown(99)", log);
        Assert.DoesNotContain(log, l => l.Contains("FinishLevel"));
        Assert.Contains(log, l => l == "Yodo1SDK analytics: Use item=Key amount=3 price=2");
        Assert.Contains(log, l => l.Contains("ChargeRequest order=o1 iap=coins_1") && l.Contains("GooglePlay"));
        Assert.Contains("Yodo1SDK analytics: ChargeSuccess order=o1 source=8", log);
    }

    [Fact]
    public void J35_MusicPlaysBySoundId_ButtonsClick_MuteIsHonouredAndRemembered()
    {
        string data = PlayRun.NewDataDir();
        PlayRun first = PlayRun.Start("wait 0.5\nshow\nclick UIComic(Clone)\nwait 1\nclick UIComic(Clone)/SkipButton\nwait 2\n" +
            "click UIIntroScreen(Clone)\nwait 3\n" + OpenOptions + "show\n" + Option + "SoundButton\nshow\n" +
            Option + "MusicButton\nshow\nquit\n", data);

        string[] s = Screens(first);
        Assert.Matches(@"\nGlobal +\[AudioSource\] BGM_Comic\r?\n", "\n" + s[1]);
        Assert.Matches(@"\nGlobal +\[AudioSource\] BGM_MAIN\r?\n", "\n" + s[2]);
        Assert.Matches(@"\nGlobal +\[AudioSource\] BGM_MAIN\r?\n", "\n" + s[3]);   // sound mute leaves the music
        Assert.Matches(@"\nGlobal +\[AudioSource\] BGM_MAIN \(muted\)", "\n" + s[4]);
        // A press on a button plays the click sound, which the sound switch mutes.
        Assert.DoesNotContain("InputMonitor", s[1]);
        Assert.Matches(@"\nInputMonitor/New Game Object +\[AudioSource\] BUTTON_CLICK\r?\n", "\n" + s[2]);
        Assert.Contains("InputMonitor/New Game Object  [AudioSource] BUTTON_CLICK (muted)", s[4]);

        PlayRun second = PlayRun.Start("wait 1\nclick UIIntroScreen(Clone)\nwait 3\n" + OpenOptions + "show\nquit\n", data);
        Assert.Matches(@"\nGlobal +\[AudioSource\] BGM_MAIN \(muted\)", "\n" + second.Screen);
    }

    [Fact]
    public void J35_SoundsPlayByNameAndById_SoundMuteSilencesEffectsNotMusic()
    {
        BootInProcess(new List<string>());
        AudioManager audio = SingletonBehaviour<AudioManager>.Instance();
        var emitter = new GameObject("Emitter").transform;

        AudioSource byName = audio.Play("COIN_TAKEN", emitter);
        AudioSource byId = audio.Play(cfgSounds.GetAudioClip(cfgSounds.SoundID.COIN_TAKEN), new Vector3(1, 2, 0));
        Assert.Null(audio.Play("NO_SUCH_SOUND", emitter));
        Assert.Equal("COIN_TAKEN", byName.ScreenText);
        Assert.Same(emitter, byName.transform.parent);
        Assert.Equal("COIN_TAKEN", byId.ScreenText);

        SingletonBehaviour<GameController>.Instance().PlaySound(cfgSounds.SoundID.BGM_SPEED_2, true);
        AudioSource music = Singleton<GameManager>.Instance().GetGlobal().GetComponent<AudioSource>();
        music.volume = 1f;
        AudioListener.volume = 0f;   // what Options.MuteSounds sets
        Assert.Equal("COIN_TAKEN (muted)", byName.ScreenText);
        Assert.Equal("BGM_SPEED_2", music.ScreenText);
        AudioListener.volume = 1f;

        // A one-shot ends after its clip (placeholder clips last 1 s) and its object is destroyed; a loop stays.
        AudioSource loop = audio.Play("COIN_TAKEN", emitter, true);
        EngineLoop.RunFor(1.5f);
        Assert.Null(byName.ScreenText);
        Assert.True(byName == null, "the one-shot's object is destroyed");
        Assert.Equal("COIN_TAKEN", loop.ScreenText);
        EngineLoop.Quit();
    }

    [Fact]
    public void J36_DebugBgmCycle_FpsAndMemoryOverlays_ImageFilters()
    {
        BootInProcess(new List<string>());

        // SJDebug cycles the global music through the names in its debug XML and labels its button.
        var debug = new GameObject("Debug");
        var label = new GameObject("Text").AddComponent<Text>();
        var button = new GameObject("BtnSwitchBGM");
        button.transform.SetParent(debug.transform);
        label.transform.SetParent(button.transform);
        debug.AddComponent<SJDebug>().DebugXML = Resources.Load<TextAsset>("Debug/DebugBGM");

        var fps = new GameObject("Fps").AddComponent<Text>();
        fps.gameObject.AddComponent<FpsCalculate>().m_showText = fps;

        var memory = new GameObject("Memory");
        var memoryText = new GameObject("Text").AddComponent<Text>();
        memoryText.transform.SetParent(memory.transform);
        MemoryStats stats = memory.AddComponent<MemoryStats>();
        Set(stats, "m_showText", memoryText);

        var tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
        tex.SetPixels(new[] { new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1), new Color(0.2f, 0.4f, 0.6f) });
        var pic = new GameObject("Pic").AddComponent<SpriteRenderer>();
        pic.sprite = Sprite.Create(tex, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
        var image = new GameObject("Filters").AddComponent<TestImageProcessing>();
        image.pic = pic.gameObject;
        image.PixelateSize = 0;

        EngineLoop.RunFor(1f);
        SJDebug sj = debug.GetComponent<SJDebug>();
        AudioSource music = Singleton<GameManager>.Instance().GetGlobal().GetComponent<AudioSource>();
        sj.DebugNextBGMusic();
        Assert.Equal("BGM-BGM_SPEED_2", label.text);
        Assert.Equal("BGM_SPEED_2", music.clip.name);
        Assert.True(music.isPlaying && music.loop);
        sj.DebugNextBGMusic(); sj.DebugNextBGMusic(); sj.DebugNextBGMusic();
        Assert.Equal("BGM-BGM_MAIN", label.text);

        Assert.Equal("FPS: 60\nTimeScale: 1.00", fps.text);
        Assert.False(memoryText.gameObject.activeSelf);
        stats.OnClickSwitchButton();
        EngineLoop.RunFor(0.6f);
        Assert.True(memoryText.gameObject.activeSelf);
        Assert.StartsWith("Resident: 0.00 MB\nTotal: 0.00 MB", memoryText.text);

        image.Negative();
        AssertPixel(new Color(0, 1, 1), pic, 0, 0);
        image.GrayScale();
        AssertPixel(new Color(0.4f, 0.4f, 0.4f), pic, 1, 1);
        image.Sepia();
        float lum = 0.2f * 0.299f + 0.4f * 0.587f + 0.6f * 0.114f;
        AssertPixel(new Color(lum, lum * 0.95f, lum * 0.82f), pic, 1, 1);
        image.Pixelate();   // size 0 is raised to 2: the whole 2x2 texture takes its middle pixel
        AssertPixel(new Color(0.2f, 0.4f, 0.6f), pic, 0, 0);
        image.Reset();
        Assert.Same(tex, pic.sprite.texture);
        Assert.Equal(new Color(1, 0, 0), tex.GetPixel(0, 0));   // the filters never change the original
        EngineLoop.Quit();
    }

    static void AssertPixel(Color expected, SpriteRenderer pic, int x, int y)
    {
        Color c = pic.sprite.texture.GetPixel(x, y);
        Assert.True(Mathf.Abs(c.r - expected.r) < 1e-4f && Mathf.Abs(c.g - expected.g) < 1e-4f && Mathf.Abs(c.b - expected.b) < 1e-4f && c.a == 1f,
            "pixel " + c + " expected " + expected);
    }

    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }

    /// <summary>Boots the game in this process as the start does, on a fresh data folder, with the log kept.</summary>
    static void BootInProcess(List<string> log)
    {
        EngineLoop.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", PlayRun.NewDataDir());
        Application.logMessageReceived += (condition, stack, type) => log.Add(condition);
        Program.Boot();
        EngineLoop.RunFor(0.5f);
    }
}
