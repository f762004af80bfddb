using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Runs the start (play) as the README does, in its own process with its own data folder, feeding it
/// input lines; the screen comes back from standard output and the game's log from standard error.
/// </summary>
public sealed class PlayRun
{
    public string Screen;
    public string Log;
    public string DataDir;

    /// <summary>Saved PlayerPrefs as the game wrote them.</summary>
    public string Prefs
    {
        get
        {
            string path = Path.Combine(DataDir, "playerprefs.json");
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }
    }

    public static string NewDataDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "runner-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Starts the game with these input lines; a data folder from an earlier run continues that save. The game's
    /// process gets the given environment variables besides.</summary>
    public static PlayRun Start(string input, string dataDir = null, IDictionary<string, string> environment = null)
    {
        var run = new PlayRun { DataDir = dataDir ?? NewDataDir() };
        var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "play.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        info.Environment["GAME_DATA_DIR"] = run.DataDir;
        foreach (var variable in environment ?? new Dictionary<string, string>())
            info.Environment[variable.Key] = variable.Value;
        using (Process process = Process.Start(info))
        {
            var log = process.StandardError.ReadToEndAsync();
            process.StandardInput.Write(input.Replace("\r", ""));
            process.StandardInput.Close();
            run.Screen = process.StandardOutput.ReadToEnd();
            if (!process.WaitForExit(120000))
            {
                process.Kill(true);
                throw new TimeoutException("the game did not quit");
            }
            run.Log = log.Result;
        }
        return run;
    }

    /// <summary>First run: skips the comic and taps the intro, leaving the player in the hub.</summary>
    public const string ToHub = "wait 1\nclick UIComic(Clone)\nwait 1\nclick UIComic(Clone)/SkipButton\nwait 2\nclick UIIntroScreen(Clone)\nwait 3\n";
}
