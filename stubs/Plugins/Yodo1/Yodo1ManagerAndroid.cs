// Stands in for the Yodo1 SDK's Android manager: billing is not rebuilt (every purchase answers unpaid), no sign-in, leaderboards to the log.
using System.Collections.Generic;
using UnityEngine;

public static class Yodo1ManagerAndroid
{
    public enum LeaderBoardType
    {
        MAX_SCORE,
        TOTAL_ROOMS,
    }

    public class ProductData
    {
        public string productId;
        public string title;
        public double price;
        public string description;
        public string currency;
        public string priceDisplay;
    }

    const string PurchaseUnpaidJson = "{\"resultCode\":0,\"productId\":\"{0}\",\"error\":\"billing is not available\"}";

    /// <summary>The store is not reached: the answer holds no products.</summary>
    public static void RequestProductData(MonoBehaviour obj, Yodo1SDK.Callback callback)
    {
        Debug.Log("Yodo1ManagerAndroid: RequestProductData (no store)");
        Yodo1SDK.Answer(obj, callback, "{\"resultCode\":0,\"error\":\"store is not available\"}");
    }

    /// <summary>The stand-in store never sends products, so its answers parse to an empty list.</summary>
    public static List<ProductData> ParseFromResponseProductData(string jsonData)
    {
        return new List<ProductData>();
    }

    public static void PurchaseConsumable(string productId, MonoBehaviour obj, Yodo1SDK.Callback callback)
    {
        // Billing is not rebuilt: every purchase answers unpaid.
        Debug.Log("Yodo1ManagerAndroid: PurchaseConsumable " + productId + " (unpaid)");
        Yodo1SDK.Answer(obj, callback, PurchaseUnpaidJson.Replace("{0}", productId));
    }

    public static bool IsPurchaseConsumableSucceeded(string jsonData, out string message)
    {
        bool paid = jsonData != null && jsonData.StartsWith("{\"resultCode\":1,");
        message = paid ? string.Empty : jsonData;
        return paid;
    }

    /// <summary>Nothing was ever bought, so a restore finds nothing.</summary>
    public static void Restore(MonoBehaviour obj, Yodo1SDK.Callback callback)
    {
        Debug.Log("Yodo1ManagerAndroid: Restore (nothing to restore)");
        Yodo1SDK.Answer(obj, callback, "{\"resultCode\":0,\"restored\":[]}");
    }

    public static bool isLogin()
    {
        return false;
    }

    public static void Login(MonoBehaviour obj, Yodo1SDK.Callback callback)
    {
        Debug.Log("Yodo1ManagerAndroid: Login (not signed in)");
        Yodo1SDK.Answer(obj, callback, "{\"resultCode\":0,\"error\":\"not signed in\"}");
    }

    public static void UpdateLeaderboardsScore(LeaderBoardType board, int score)
    {
        Debug.Log("Yodo1ManagerAndroid: UpdateLeaderboardsScore " + board + " " + score);
    }

    public static void OpenLeaderboards()
    {
        Debug.Log("Yodo1ManagerAndroid: OpenLeaderboards (not signed in)");
    }

    public static void OpenAchievement()
    {
        Debug.Log("Yodo1ManagerAndroid: OpenAchievement (not signed in)");
    }

    public static void CaptureScreen()
    {
        Debug.Log("Yodo1ManagerAndroid: CaptureScreen");
    }

    public static string GetVersion()
    {
        return "1.0.0";
    }

    public static string GetDeviceID()
    {
        return Yodo1SDK.GetDeviceID();
    }
}
