/*
 * Connects to Unity's Social API. Init starts authentication, and on success a fixed score is
 * reported to one leaderboard. ShowLeaderboardUI opens the platform leaderboard and separately
 * loads that leaderboard's scores, only to print them to the log. Score reporting and the
 * leaderboard calls are skipped while the local user is not authenticated.
 */
using UnityEngine;

using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class SocialManager : Singleton<SocialManager>
{

    SocialManager()
    {
    }

    public void Init()
    {
        Social.localUser.Authenticate(ProcessAuthentication);
    }

    /// <summary>
    /// Runs as the authentication callback; the score 200 and the leaderboard ID are fixed
    /// literals.
    /// </summary>
    void ProcessAuthentication(bool success)
    {
        if (success)
        {
            // report score
            ReportScore(200, "Leaderboard01");
        }
        else
        {
            Debug.Log("Failed to authenticate");
        }
    }

    /// <summary>
    /// Logs how many achievements arrived, then reports one achievement as complete (100.0)
    /// whatever that count was.
    /// </summary>
    void ProcessLoadedAchievements(IAchievement[] achievements)
    {
        if (achievements.Length == 0)
        {
            Debug.Log("Error: no achievements found");
        }
        else
        {
            Debug.Log("Got " + achievements.Length + " achievements");
        }

        // report the progress to the platform
        Social.ReportProgress("Achievement01", 100.0, (bool result) =>
        {
            if (result)
            {
                Debug.Log("Successfully reported achievement progress");
            }
            else
            {
                Debug.Log("Failed to report achievement");
            }
        });
    }

    void ReportScore(long score, string leaderboardID)
    {
        // An unauthenticated call returns without reporting and without calling back.
        if (Social.localUser.authenticated)
        {
            Social.ReportScore(score, leaderboardID, success =>
            {
                if (!success)
                {

                }
            });
        }
    }

    public void ShowLeaderboardUI()
    {
        if (Social.localUser.authenticated)
        {
            // show leader board
            Social.ShowLeaderboardUI();

            // load score
            Social.LoadScores("Leaderboard01", scores =>
            {
                // The scores are only logged, one tab-indented line each with user ID, formatted
                // value and date.
                if (scores.Length > 0)
                {
                    Debug.Log("Got " + scores.Length + " scores");
                    string myScores = "Leaderboard:\n";
                    foreach (IScore score in scores)
                    {
                        myScores += "\t" + score.userID + " " + score.formattedValue + " " + score.date + "\n";
                    }
                    Debug.Log(myScores);
                }
                else
                {
                    Debug.Log("No scores loaded");
                }
            });
        }
    }
}
