using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary> 评价UI控制类 </summary>
public class UIRateUs : MonoBehaviour
{
    #region 成员变量
    public Action callback;
    #endregion

    #region 按钮UI交互
    /// <summary> 关闭UI按钮 </summary>
    public void Close()
    {
        if (callback != null)
        {
            callback();
        }
        Destroy(this.gameObject);
    }

    /// <summary> 评价 按钮交互 </summary>
    public void Rate()
    {
        // 1 marks rated and 2 marks declined. The delay gives the review call time to run before
        // the close.
        PlayerPrefs.SetInt("rating", 1);
        Yodo1SDK.Review();
        Invoke("Close", 2);
    }

    /// <summary> 暂不评价 按钮交互 </summary>
    public void NotNow()
    {
        // Stores only the day of the month, so the same day number in a later month also matches.
        PlayerPrefs.SetInt("rating_exclude_day", System.DateTime.Now.Day);
        Close();
    }

    /// <summary> 不评价 按钮交互 </summary>
    public void NoThanks()
    {
        PlayerPrefs.SetInt("rating", 2);
        Close();
    }
    #endregion
}
