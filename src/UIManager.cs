/*
 * Loads UI prefabs from Resources under "UI/" and keeps each instance in a two-level hierarchy: a
 * "<name>__Root__" child of this object holding "<name>(Clone)", where name is the path with every
 * "/" removed. FindUI and GetUIRoot rely on those exact names, so LoadUI can reuse an existing
 * instance by reactivating it, and DestroyUI can hide or destroy the whole root. Frequently used
 * screens are cached by typed accessors that reload when the cached reference is gone.
 */
using System;

using UnityEngine;

public class UIManager : SingletonBehaviour<UIManager>
{
	private const string UIDir = "UI/";
	private const string UIRootSuffix = "__Root__";
	
	public const string UI_SPEECH_BUBBLE			= "UISpeechBubble";
	public const string UI_POPUP_MESSAGE_BG			= "UIScientistBottomMessageBlackBG";	
	public const string UI_POPUP_LOCKED				= "UIPopup_CharLocked";
    public const string UI_POPUP_WAKEUP             = "UIPopup_Wakeup";
    public const string UI_POPUP_RESTORE_CONFIRM     = "UIPopup_Restore";

    public const string UI_LOADING					= "UILoading";
	public const string UI_MAIN    					= "UIMain";
	public const string UI_GAMEOVER					= "UIGameOver";
	public const string UI_INFO    					= "UIInfo";
	public const string UI_REVIVE_SCREEN    		= "UIReviveScreen";
	public const string UI_GACHA_CHARACTER 			= "UIGachaCharacter";
	public const string UI_MISSION_COMPLETE_HINT 	= "Missions/UIMissionComptetHint";
	public const string UI_MISSION_REWADS_SCREEN 	= "Missions/UIMissionRewardsScreen";
    public const string UI_POPUP_RESTORE 			= "UIPopup_RestorePurchase";
	
	private UIMain m_uiMain;
	private UIInfo m_uiInfo;
	private UIGameOver m_uiGameOver;
	private UILoading m_uiLoading;
	private UIMissionCompleteHint m_uiMissionCompleteHint;
	
	public GameObject LoadUI(string path)
	{
		// Replace strips every "UI/" occurrence, so "UI/UIMain" and "UIMain" both resolve to
		// "UIMain".
		if (path.StartsWith(UIDir))
		{
			path = path.Replace(UIDir, string.Empty);
		}
		
		GameObject uiObj = null;
		GameObject uiPrefab = null;
		
		// A previously loaded screen is reused: its root and the screen itself are reactivated
		// rather than instantiated again.
		uiPrefab = FindUI(path);
		if (uiPrefab != null)
		{
			uiObj = GetUIRoot(uiPrefab);
			if (uiObj != null)
			{
				uiObj.SetActive(true);
			}
			uiPrefab.SetActive(true);
			
			return uiPrefab;
		}
		
		string uiPrefabPath = UIDir + path;
		UnityEngine.Object uiPrefabObj = Resources.Load(uiPrefabPath);
		if (uiPrefabObj == null)
		{
			Debug.LogError("Can't load UI: " + uiPrefabPath);
			return null;
		}
		
		uiPrefab = Instantiate(uiPrefabObj) as GameObject;
		if (uiPrefab == null)
		{
			Debug.LogError("Can't create UI: " + uiPrefabPath);
			return null;
		}
		
		// Example: "Missions/UIMissionRewardsScreen" becomes
		// "MissionsUIMissionRewardsScreen(Clone)" under "MissionsUIMissionRewardsScreen__Root__",
		// the names FindUI looks up.
		path = path.Replace("/", string.Empty);
		uiPrefab.name = path + "(Clone)";
		uiObj = CreateUIRoot(path);
		// The root is parented here because CreateUIRoot leaves a newly made root unparented.
		uiObj.transform.SetParent(this.transform);
		uiPrefab.transform.SetParent(uiObj.transform);
		
		CheckKeyUI(path, uiPrefab);
		
		return uiPrefab;
	}
	
	public T LoadUI<T>(string path)
	{
		GameObject uiPrefab = LoadUI(path);
		if (uiPrefab != null)
		{
			// Looks on the loaded object first, then in its children, returning the first match.
			T ui = uiPrefab.GetComponent<T>();
			if (ui != null)
			{
				return ui;
			}
			
			return uiPrefab.GetComponentInChildren<T>();
		}
		
		return default(T);
	}
	
	public GameObject FindUI(string name)
	{
		name = name.Replace("/", string.Empty);
		
		string uiRootName = name + UIRootSuffix;
		// Find checks only direct children of this object, so screens parented elsewhere are not
		// found.
		Transform uiRoot = this.transform.Find(uiRootName);
		if (uiRoot == null)
		{
			return null;
		}
		
		Transform uiPrefab = uiRoot.Find(name + "(Clone)");
		if (uiPrefab == null)
		{
			return null;
		}
		
		return uiPrefab.gameObject;
	}
	
	public void DestroyUI(string name, bool destroy = false)
	{
		DestroyUI(FindUI(name), destroy);
	}
	
	public void DestroyUI(GameObject ui, bool destroy = false)
	{
		if (ui == null)
		{
			return;
		}
		
		// When no ancestor is a root, as for a root passed directly by DestroyAllUI, the object
		// itself is hidden or destroyed.
		GameObject uiRoot = GetUIRoot(ui);
		if (uiRoot == null)
		{
			uiRoot = ui;
		}
		uiRoot.SetActive(false);
		
		if (destroy)
		{
			Destroy(uiRoot);
			// Destroy takes effect at the end of the frame, so detaching now keeps FindUI and
			// DestroyAllUI from seeing the dying root in the meantime.
			uiRoot.transform.SetParent(null);

            StartCoroutine(DelayToInvoke.DelayToInvokeDo(() => 
                {
                    SingletonBehaviour<ResourceManager>.Instance().UnloadUnusedAssets();
                    return;
                },
                0
            ));
		}
	}
	
	public void DestroyAllUI(bool destroy = false)
	{
		// Iterates backward because destroying detaches a child and shifts the indices of those
		// after it.
		for (int i = this.transform.childCount - 1; i >= 0; --i)
		{
			Transform child = this.transform.GetChild(i);
			if (child == null)
			{
				continue;
			}
			
			DestroyUI(child.gameObject, destroy);
		}
	}
	
	public GameObject GetUIRoot(GameObject ui)
	{
		// Climbs parents recursively until a name ends in the root suffix, returning null at the
		// top of the hierarchy.
		Transform parent = ui.transform.parent;
		if (parent == null)
		{
			return null;
		}
		
		string name = parent.name;
		if (name.EndsWith(UIRootSuffix))
		{
			return parent.gameObject;
		}
		else
		{
			GameObject uiObj = GetUIRoot(parent.gameObject);
			return uiObj;
		}
	}
	
	private GameObject CreateUIRoot(string name)
	{
		string uiRootName = name + UIRootSuffix;
		Transform uiRoot = this.transform.Find(uiRootName);
		if (uiRoot == null)
		{
			GameObject uiObj = new GameObject(uiRootName);
			uiObj.layer = LayerMask.NameToLayer("UI");
			return uiObj;
		}
		uiRoot.gameObject.SetActive(true);
		
		return uiRoot.gameObject;
	}
	
	public T CreateUIPopup<T>(string path) where T : MonoBehaviour
	{
		if (!path.StartsWith(UIDir))
		{
			path = UIDir + path;
		}
		
		// Popups go straight under this object without a root wrapper, so FindUI and the reuse
		// path in LoadUI do not see them; a failed load returns null.
		UnityEngine.Object uiPrefabObj = Resources.Load(path);
		if (uiPrefabObj == null)
		{
			return default(T);
		}
		
		GameObject uiPrefab = Instantiate(uiPrefabObj) as GameObject;
		if (uiPrefab == null)
		{
			return default(T);
		}
		
		uiPrefab.transform.SetParent(this.transform);
		
		T ret = uiPrefab.GetComponent<T>();
		return ret;
	}
	
	public UIMain MainUI()
	{
		// Unity objects compare equal to null after destruction, so a destroyed screen is loaded
		// again on the next access.
		if (m_uiMain == null || m_uiMain.gameObject == null)
		{
			m_uiMain = LoadUI<UIMain>(UI_MAIN);
		}
		
		return m_uiMain;
	}
	
	public UIInfo InfoUI()
	{
		if (m_uiInfo == null || m_uiInfo.gameObject == null)
		{
			m_uiInfo = LoadUI<UIInfo>(UI_INFO);
		}
		
		return m_uiInfo;
	}
	
	public UILoading LoadingUI()
	{
		if (m_uiLoading == null || m_uiLoading.gameObject == null)
		{
			m_uiLoading = LoadUI<UILoading>(UI_LOADING);
		}
		
		return m_uiLoading;
	}
	
	public UIGameOver GameOver()
	{
		if (m_uiGameOver == null || m_uiGameOver.gameObject == null)
		{
			m_uiGameOver = LoadUI<UIGameOver>(UI_GAMEOVER);
		}

		return m_uiGameOver;
	}
	
	public UIMissionCompleteHint MissionCompleteHint()
	{
		if (m_uiMissionCompleteHint == null || m_uiMissionCompleteHint.gameObject == null)
		{
			m_uiMissionCompleteHint = LoadUI<UIMissionCompleteHint>(UI_MISSION_COMPLETE_HINT);
		}
		
		return m_uiMissionCompleteHint;
	}
	
	/// <summary>
	/// Fills the typed cache when a key screen is freshly instantiated, so later accessor calls
	/// skip the lookup.
	/// </summary>
	private void CheckKeyUI(string path, GameObject uiObj)
	{
		if (uiObj == null)
		{
			return;
		}
		
		switch (path)
		{
		case UI_MAIN:
			m_uiMain = uiObj.GetComponent<UIMain>();
			break;
		case UI_INFO:
			m_uiInfo = uiObj.GetComponent<UIInfo>();
			break;
		case UI_GAMEOVER:
			m_uiGameOver = uiObj.GetComponent<UIGameOver>();
			break;
		case UI_LOADING:
			m_uiLoading = uiObj.GetComponent<UILoading>();
			break;
		case UI_MISSION_COMPLETE_HINT:
			m_uiMissionCompleteHint = uiObj.GetComponent<UIMissionCompleteHint>();
			break;
		}
	}

	public bool GameRating(Action callback){
		// Offers the rating popup only after the regular tutorial steps are done and while the
		// "rating" flag is 0; it also needs an online switch set to "on" and a day of month
		// different from the stored excluded day, so a stored 5 blocks every 5th of a month.
		if (TutorialManager.IsRegularStepEnd && PlayerPrefs.GetInt ("rating") == 0) {
			if (PlayerPrefs.GetInt ("rating_exclude_day") != DateTime.Now.Day 
				&& Yodo1SDK.OnlineValue("ROD_RATE").Equals("on")){
				GameObject go = SingletonBehaviour<UIManager>.Instance().LoadUI("UIRateUs");
				UIRateUs ratingUI = go.GetComponent<UIRateUs>();
				ratingUI.callback = callback;
				// True means the popup was shown and now owns the callback; false means the caller
				// must continue on its own.
				return true;
			}
		}
		return false;
	}

	public void ShowMissionCompleteHint(string msg)
	{
		UIMissionCompleteHint uiComptet = MissionCompleteHint();

		if (uiComptet != null)
		{
			GameObject root = GetUIRoot(uiComptet.gameObject);
			
			// DestroyUI may have hidden the root while keeping the screen, so the root is
			// reactivated before the message is shown.
			if (root != null && root.activeInHierarchy == false)
			{
				root.SetActive(true);
			}

			uiComptet.ShowWithInfo(msg);
		}
	}
	

}
