/*
 * Singleton with empty Init and ShowInterstitial methods; Show only writes a log line.
 */
using UnityEngine;

public class KTPlaySDK : SingletonBehaviour<KTPlaySDK> {

    public void Init()
    {
    }

    public void Show()
    {
        Debug.Log("KTPlayController, Show");
    }

    public void ShowInterstitial()
    {
    }
}
