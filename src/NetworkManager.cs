/*
 * Keeps an estimate of the server's Unix time in seconds. Init starts a coroutine that downloads
 * the time, and ParseTime reads the server_time value from the reply. Update then adds frame time,
 * so GetCurrentTimeInSeconds returns the last server value plus the seconds since. Each successful
 * fetch also resyncs character cooldowns to that time.
 */
using UnityEngine;
using System.Collections;
public class NetworkManager : SingletonBehaviour<NetworkManager>
{

	private const string TIME_SERVER_URL = "http://time.example/sgs/getUnixTime";
	
	/// <summary>
	/// Zero or below means no fetch has succeeded yet, and both Update and GetCurrentTimeInSeconds
	/// test for this.
	/// </summary>
	private long m_lastTimeInSeconds = 0;

	private float m_elapsedTime = 0.0f;
	
	// Use this for initialization
	public bool Init()
	{
		GetTime();
		
		return true;
	}

	public void GetTime()
	{
		StartCoroutine(AsyncGetTime());
	}

	// 异步获取时间用于校准
	private IEnumerator AsyncGetTime()
	{
		WWW www = new WWW (TIME_SERVER_URL);
		yield return www;
		if(www.error != null)
		{
			Debug.LogError("NetworkManager get time error: " + www.error);
		}
		else
		{
			// Elapsed time restarts with each fresh server value. On an error both fields keep
			// their previous values.
			m_elapsedTime = 0;
			m_lastTimeInSeconds = ParseTime(www.text);
			
			//同步冷却时间
			CharacterManager.Instance().SyncColdDown(GetCurrentTimeInSeconds());
		}
	}

	private long ParseTime(string text)
	{
		long retTime = 0;

		// Example: {"server_time":12345} gives one pair whose key contains server_time, and
		// "12345}" loses its brace and parses to 12345. No matching key leaves 0, and a value that
		// is not a plain integer makes long.Parse throw.
		string[] keyValues = text.Split(new char[]{ ',' });
		for (int i = 0; i < keyValues.Length; ++i)
		{
			string[] keyValue = keyValues[i].Split(new char[]{ ':' });
			if (keyValue.Length >= 2 && keyValue[0].Contains("server_time"))
			{
				keyValue[1] = keyValue[1].Trim(new char[]{ '}' });
				retTime = long.Parse(keyValue[1]);
				break;
			}
		}

		return retTime;
	}

	//获取服务器当前时间戳(秒)
	public long GetCurrentTimeInSeconds()
	{
		if (m_lastTimeInSeconds <= 0)
		{
			return 0;
		}
		
		// The cast truncates, so 2.9 elapsed seconds adds 2.
		return m_lastTimeInSeconds + (long)m_elapsedTime;
	}

	// Update is called once per frame
	private void Update()
	{
		if (m_lastTimeInSeconds <= 0)
		{
			return;
		}
		
		// Time.deltaTime follows Time.timeScale, so a slowed or paused game slows this clock too.
		m_elapsedTime += UnityEngine.Time.deltaTime;
	}
}
