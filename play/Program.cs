using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The start: does what the game's first scene holds (a camera tagged MainCamera with an AudioSource,
/// an EventSystem, the InputMonitor with its click sound, a GameObject carrying Main) and runs the
/// stand-in engine's frame loop, one typed line at a time: wait SECONDS | tap | hold SECONDS | key NAME |
/// click PATH | drag PATH DX | pause SECONDS | show | quit.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Boot();
        Run(Console.In, Console.Out);
        return 0;
    }

    /// <summary>Builds the first scene and runs its first frame (Main.Awake boots the game).</summary>
    public static void Boot()
    {
        // The scene's camera: GameCamera finds it by name, the game reaches it as Camera.main.
        // Built inactive so its scripts wake with their references set, as a scene loads.
        var camera = new GameObject("GameCamera");
        camera.SetActive(false);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>();
        camera.AddComponent<AudioListener>();
        var screenCam = new GameObject("ScreenCam");
        screenCam.transform.SetParent(camera.transform);
        var blackBG = new GameObject("BlackBG");
        blackBG.transform.SetParent(camera.transform);
        blackBG.SetActive(false);
        var gameCamera = camera.AddComponent<GameCamera>();
        gameCamera.m_screenCam = screenCam.AddComponent<Camera>();
        gameCamera.m_blackBG = blackBG;
        camera.AddComponent<CameraFollow>();
        camera.AddComponent<CameraMove>();
        camera.AddComponent<CameraZoom>();
        camera.SetActive(true);

        var eventSystem = new GameObject("EventSystem");
        eventSystem.AddComponent<EventSystem>();
        eventSystem.AddComponent<StandaloneInputModule>();

        // The scene's click sound: a press on a button plays it.
        new GameObject("InputMonitor").AddComponent<InputMonitor>().m_soundButtonClicked = Resources.Load<AudioClip>("Audios/BUTTON_CLICK");

        new GameObject("Main").AddComponent<global::Main>();
        EngineLoop.Frame(EngineLoop.FrameTime);
    }

    /// <summary>Reads input lines until quit or the end of input, then quits as the app does.</summary>
    public static void Run(TextReader input, TextWriter output)
    {
        string line;
        while ((line = input.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
                continue;
            string arg = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "wait":
                    EngineLoop.RunFor(Number(arg));
                    break;
                case "tap":
                    EngineLoop.SetTouch(true, new Vector2(Screen.width / 2f, Screen.height / 2f));
                    EngineLoop.Frame(EngineLoop.FrameTime);
                    EngineLoop.SetTouch(false, new Vector2(Screen.width / 2f, Screen.height / 2f));
                    EngineLoop.Frame(EngineLoop.FrameTime);
                    break;
                case "hold":
                    EngineLoop.SetTouch(true, new Vector2(Screen.width / 2f, Screen.height / 2f));
                    EngineLoop.RunFor(Number(arg));
                    EngineLoop.SetTouch(false, new Vector2(Screen.width / 2f, Screen.height / 2f));
                    EngineLoop.Frame(EngineLoop.FrameTime);
                    break;
                case "key":
                    EngineLoop.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                    EngineLoop.Frame(EngineLoop.FrameTime);
                    break;
                case "click":
                    GameObject target = GameObject.Find(arg);
                    if (target == null)
                        output.WriteLine("no active object at " + arg);
                    else
                        EngineLoop.Click(target);
                    EngineLoop.Frame(EngineLoop.FrameTime);
                    break;
                case "drag":
                    // drag PATH DX: drags the UI object at that path sideways by DX.
                    int cut = arg.LastIndexOf(' ');
                    GameObject dragged = cut > 0 ? GameObject.Find(arg.Substring(0, cut)) : null;
                    if (dragged == null)
                        output.WriteLine("no active object at " + arg);
                    else
                        EngineLoop.Drag(dragged, new Vector2(Number(arg.Substring(cut + 1)), 0));
                    EngineLoop.Frame(EngineLoop.FrameTime);
                    break;
                case "pause":
                    // The app goes to the background for that much wall-clock time, as a phone does.
                    EngineLoop.ApplicationPause(true);
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(Number(arg)));
                    EngineLoop.ApplicationPause(false);
                    EngineLoop.Frame(EngineLoop.FrameTime);
                    break;
                case "show":
                    EngineLoop.Show(output);
                    break;
                case "quit":
                    EngineLoop.Quit();
                    return;
                default:
                    output.WriteLine("unknown input: " + line);
                    break;
            }
            if (EngineLoop.HasQuit)
                return;
        }
        EngineLoop.Quit();
    }

    static float Number(string arg)
    {
        return float.Parse(arg, CultureInfo.InvariantCulture);
    }
}
