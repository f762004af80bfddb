/*
 * Shows either the login panel or the function panel depending on the Android login state, and
 * hides both on other platforms. It rechecks the state on enable and then every 5 seconds. The
 * login button opens a confirm popup whose confirm action starts a login, rechecks the state when
 * the response arrives and hands the callback object back to Store. The other buttons forward
 * directly to capture, achievement and leaderboard calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIInfoGoogle : MonoBehaviour
{
    public GameObject loginModel;
    public GameObject functionModel;

    public Button btnLogin;
    public Button btnVideo;
    public Button btnAchievement;
    public Button btnRanking;

    void OnEnable()
    {
        UpadteGoogleStatus();
        // Cancelling first keeps repeated enables from stacking several repeating checks.
        CancelInvoke("UpadteGoogleStatus");
        InvokeRepeating("UpadteGoogleStatus", 5, 5);
    }

    public void UpadteGoogleStatus()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Yodo1ManagerAndroid.isLogin())
            {
                loginModel.SetActive(false);
                functionModel.SetActive(true);
            }
            else
            {
                loginModel.SetActive(true);
                functionModel.SetActive(false);
            }
        }
        else
        {
            loginModel.SetActive(false);
            functionModel.SetActive(false);
        }
    }

    public void ClickBtnLogin()
    {
        UIPopupConfirmBase confirmBase = SingletonBehaviour<UIManager>.Instance().LoadUI<UIPopupConfirmBase>("UIPopup_GoogleLogin");
        if (confirmBase != null)
        {
            confirmBase.onClickConfirm = () =>
            {
                CallbackBehaviour requestBehaviour = CallbackBehaviour.New();
                requestBehaviour.OnResponseCallback = (jsonData) =>
                {
                    UpadteGoogleStatus();
                    CallbackBehaviour.Store(requestBehaviour);
                };
                Yodo1ManagerAndroid.Login(requestBehaviour, requestBehaviour.OnResponse);
            };
        }
    }

    public void ClickBtnVideo()
    {
        Yodo1ManagerAndroid.CaptureScreen();
    }

    public void ClickBtnAchievement()
    {
        Yodo1ManagerAndroid.OpenAchievement();
    }

    public void ClickBtnRanking()
    {
        Yodo1ManagerAndroid.OpenLeaderboards();
    }
}
