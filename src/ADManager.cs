/*
 * Wraps the SDK's video and interstitial ad calls in a singleton, silencing game audio before a
 * video plays and logging analytics events for shows and for finished or unfinished results.
 */
using UnityEngine;

/// <summary>
/// 广告管理类
/// </summary>
public class ADManager : Singleton<ADManager>
{
	private ADManager()
    {
    }

    public void Init()
    {
    }

	public bool HasVideoAd()
    {
        bool has = false;
        has = Yodo1SDK.HasAdVideo();
        return has;
	}

    public void ShowVideoAd(MonoBehaviour obj, Yodo1SDK.Callback callback)
    {
        Debug.Log("ADManager, ShowVideoAd");
        // Both the global listener volume and the global object's own AudioSource are zeroed so no
        // game sound plays under the video.
        AudioListener.volume = 0;
        Singleton<GameManager>.Instance().GetGlobal().GetComponent<AudioSource>().volume = 0;
        Yodo1SDK.ShowAdVideo(obj, callback);
        StatisticsAnalytics.CustomEvent("ShowAdVideo");
    }

    public static bool IsShowAdVideoFinished(string jsonData, out string errorMsg)
    {
        bool ret = false;
        ret = Yodo1SDK.IsAdVideoRequestOrShowFinished(jsonData, out errorMsg);
        if(ret == false)
        {
            StatisticsAnalytics.CustomEvent("UnFinishShowAdVideo");
        }
        else
        {
            StatisticsAnalytics.CustomEvent("FinishShowAdVideo");
        }

        return ret;
    }

    public void ShowInterstitialAd()
    {
        // A missing ROD_VIP key also reads as 0, so such players count as non-VIP here.
        if (Yodo1SDK.IsChinaRegion() && !Global.VideoRecording && PlayerPrefs.GetInt("ROD_VIP") == 0)
            Yodo1SDK.ShowInterstitialAd();
    }
}
