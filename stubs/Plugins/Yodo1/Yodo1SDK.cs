// Stands in for the Yodo1 publisher SDK's Yodo1SDK: remote config, video readiness and region come from the plain settings
// file sdk-settings.txt in the data folder (KEY=VALUE lines; video_ready=no, china_region=yes, every other key is remote
// config); with no file, config is empty, a video is ready and the region is not China. A video is always watched to the
// end; analytics go to the log.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Yodo1SDK : MonoBehaviour
{
    public delegate void Callback(string jsonData);

    /// <summary>What the stand-in answers when a rewarded video has been watched to the end.</summary>
    public const string AdVideoFinishedJson = "{\"resultCode\":1,\"event\":\"video_finished\"}";

    public static void Init()
    {
        Debug.Log("Yodo1SDK: Init");
    }

    static Dictionary<string, string> s_settings;

    /// <summary>The settings file's KEY=VALUE lines (blank lines and # comments skipped), read once.</summary>
    static string Setting(string key)
    {
        if (s_settings == null)
        {
            s_settings = new Dictionary<string, string>();
            string path = Path.Combine(Application.persistentDataPath, "sdk-settings.txt");
            if (File.Exists(path))
                foreach (string line in File.ReadAllLines(path))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0 && !line.TrimStart().StartsWith("#"))
                        s_settings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
        }
        string value;
        return s_settings.TryGetValue(key, out value) ? value : string.Empty;
    }

    /// <summary>Remote config as the settings file serves it; a key it does not set is empty, so the game's own defaults apply.</summary>
    public static string OnlineValue(string key)
    {
        return Setting(key);
    }

    public static bool IsChinaRegion()
    {
        return Setting("china_region") == "yes";
    }

    public static string GetDeviceID()
    {
        return "local-device";
    }

    public static bool HasAdVideo()
    {
        return Setting("video_ready") != "no";
    }

    public static void ShowAdVideo(MonoBehaviour obj, Callback callback)
    {
        Debug.Log("Yodo1SDK: ShowAdVideo (watched to the end)");
        Answer(obj, callback, AdVideoFinishedJson);
    }

    public static bool IsAdVideoRequestOrShowFinished(string jsonData, out string errorMsg)
    {
        bool finished = jsonData == AdVideoFinishedJson;
        errorMsg = finished ? string.Empty : "video not finished: " + jsonData;
        return finished;
    }

    public static void ShowInterstitialAd()
    {
        Debug.Log("Yodo1SDK: ShowInterstitialAd");
    }

    public static void Review()
    {
        Debug.Log("Yodo1SDK: Review");
    }

    public static void ShowGmG()
    {
        Debug.Log("Yodo1SDK: ShowGmG");
    }

    public static void ChargeRequestAnalytics(string orderId, string iapId, double currencyAmount, string currencyType,
        double virtualCurrencyAmount, string paymentType)
    {
        Debug.Log("Yodo1SDK analytics: ChargeRequest order=" + orderId + " iap=" + iapId + " amount=" + currencyAmount + " " +
            currencyType + " virtual=" + virtualCurrencyAmount + " payment=" + paymentType);
    }

    public static void ChargeSuccessAnalytics(string orderId, int source)
    {
        Debug.Log("Yodo1SDK analytics: ChargeSuccess order=" + orderId + " source=" + source);
    }

    public static void BuyAnalytics(string item, int amount, double price)
    {
        Debug.Log("Yodo1SDK analytics: Buy item=" + item + " amount=" + amount + " price=" + price);
    }

    public static void UseAnalytics(string item, int amount, double price)
    {
        Debug.Log("Yodo1SDK analytics: Use item=" + item + " amount=" + amount + " price=" + price);
    }

    public static void RewardAnalytics(double gamecoin, int type)
    {
        Debug.Log("Yodo1SDK analytics: Reward coins=" + gamecoin + " type=" + type);
    }

    public static void StartLevel(string level)
    {
        Debug.Log("Yodo1SDK analytics: StartLevel " + level);
    }

    public static void FinishLevel(string level)
    {
        Debug.Log("Yodo1SDK analytics: FinishLevel " + level);
    }

    public static void FailLevel(string level)
    {
        Debug.Log("Yodo1SDK analytics: FailLevel " + level);
    }

    public static void CustomEvent(string eventId, string label, string eventValue)
    {
        Debug.Log("Yodo1SDK analytics: CustomEvent " + eventId + " " + label + " " + eventValue);
    }

    public static void SetPlayerLevel(int level)
    {
        Debug.Log("Yodo1SDK analytics: SetPlayerLevel " + level);
    }

    /// <summary>Native answers arrive on a later frame, through the caller's object.</summary>
    internal static void Answer(MonoBehaviour obj, Callback callback, string jsonData)
    {
        obj.StartCoroutine(AnswerNextFrame(callback, jsonData));
    }

    static IEnumerator AnswerNextFrame(Callback callback, string jsonData)
    {
        yield return null;
        if (callback != null)
            callback(jsonData);
    }
}
