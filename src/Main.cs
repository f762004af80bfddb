/*
 * Boots the game from a scene object. On Awake it records a local timestamp, seeds Random, sets
 * the frame rate, adds analytics, and creates and starts the GameManager singleton. It then
 * forwards Update and LateUpdate to that singleton each frame. Pause and resume mark an
 * elapsed-time span that is passed to the character and mission managers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Main : MonoBehaviour
{
    public static bool IsBatterySaving = false;

    long m_localTimeStamp;
    [SerializeField]
    int m_frameRate = 60;

    void Awake()
    {
        m_localTimeStamp = LocalTimeStamp.Now;
        // Casting the long binary value to int keeps only its low 32 bits.
        UnityEngine.Random.seed = (int)DateTime.Now.ToUniversalTime().ToBinary();
        SetApplicationTargetFrameRate(m_frameRate);
        // The default is on when the configured frame rate is 30 or lower; a saved pref overrides
        // it.
        IsBatterySaving = PlayerPrefsX.GetBool("IsBatterySaving", m_frameRate <= 30);

        // StatisticsAnalytics
        gameObject.AddComponent<StatisticsAnalytics>();

        Singleton<GameManager>.CreateInstance();
        if (Singleton<GameManager>.Instance() != null)
            Singleton<GameManager>.Instance().Start();
    }

    void Update()
    {
       if (Singleton<GameManager>.Instance() != null)
            Singleton<GameManager>.Instance().Update();
    }

    void LateUpdate()
    {
        if (Singleton<GameManager>.Instance() != null)
            Singleton<GameManager>.Instance().LateUpdate();
    }

    void OnApplicationPause(bool isPause)
    {
        if (!isPause)
        {
            long localTimeStamp = LocalTimeStamp.Now;
            // For a pause at stamp 1000 and a resume at 1600, the managers receive 600. A smaller
            // new stamp is only logged, and the old stamp is kept.
            if (localTimeStamp >= m_localTimeStamp)
            {
                long passedTime = localTimeStamp - m_localTimeStamp;
                Singleton<CharacterManager>.Instance().SyncLocalPassedTime(passedTime);
                /// 兼容老玩家
                MissionManager.SyncLocalPassedTime(passedTime);
                m_localTimeStamp = localTimeStamp;
            }
            else
            {
                Debug.LogError(">>> Local Timestamp Error: Old [" + m_localTimeStamp + "] : New [" + localTimeStamp + "]");
            }

            ClearLocalNotifications();
        }
        else
        {
            // Pausing only records the time; the span is measured on the next resume.
            m_localTimeStamp = LocalTimeStamp.Now;
        }
    }

    void OnApplicationQuit()
    {
        Singleton<GameManager>.Instance().Quit();
    }

    public static void SetApplicationTargetFrameRate(int frameRate)
    {
        // Vsync is turned off because targetFrameRate is ignored while vSyncCount is nonzero.
        UnityEngine.QualitySettings.vSyncCount = 0;
        UnityEngine.Application.targetFrameRate = frameRate;
    }

    void CheckInputModule()
    {
        if (EventSystem.current.currentInputModule == null)
        {
            StandaloneInputModule inputModule = EventSystem.current.gameObject.GetComponent<StandaloneInputModule>();
            if (inputModule != null)
            {
                inputModule.forceModuleActive = true;
            }
        }
    }

    void ClearLocalNotifications()
    {
        if (PlayerPrefsX.GetBool("AcceptFreePrizeNotification") == false)
        {
            return;
        }
    }
}
