/*
 * Static helpers that start a button's Flash animation, toggle a button's visibility, and open a
 * scientist message popup.
 */
using UnityEngine;

public class UIEffect {
	public const string BUTTON_TIGGER_FLASH = "Flash";
	public const string BUTTON_TIGGER_NORMAL = "Normal";
	public const string BUTTON_TIGGER_DISABLE = "Disable";

	public static void SetButtonFlash(Component btnCom)
	{
		if(btnCom != null && btnCom.gameObject != null)
		SetButtonFlash(btnCom.gameObject);
	}

	public static void SetButtonFlash(GameObject btnObj)
	{
		if(btnObj != null)
		{
			Animator animator = btnObj.GetComponent<Animator>();
			if(animator)
			{
				// Sets the trigger only when layer 0 is not already in the Flash state, so
				// repeated calls while the button is flashing leave it alone.
				if(!animator.GetCurrentAnimatorStateInfo(0).IsName(BUTTON_TIGGER_FLASH))
				{
					animator.SetTrigger(BUTTON_TIGGER_FLASH);
				}
			}
		}
	}

	public static void SetButtonVisible(GameObject btnObj, bool isVisible = true)
	{
		if(btnObj != null)
		{
			btnObj.SetActive(isVisible);
		}
	}

	public static UIScientistBottomMessage ShowScientistPopup(string msgKey, System.Action clickCallback)
	{
		// Returns null if the popup is not created. On a click, the caller's callback runs first,
		// then the popup is destroyed.
		UIScientistBottomMessage sbm = SingletonBehaviour<UIManager>.Instance().CreateUIPopup<UIScientistBottomMessage>(
			"UIScientistBottomMessageBlackBG");
		if(sbm)
		{
			sbm.SetMessageKey(msgKey);
			sbm.OnClick = () =>
			{
				if(clickCallback != null)
				{
					clickCallback();
				}
				SingletonBehaviour<UIManager>.Instance().DestroyUI(sbm.gameObject, true);
			};
			return sbm;
		}
		return null;
	}
}
