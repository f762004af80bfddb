/*
 * Static wrappers that forward purchase, item, reward, level and custom events to the Yodo1SDK
 * analytics calls, adjusting arguments first. Level events resolve an English room name through
 * RoomManager, and custom events clean up the event id and wrap their payload in a JSON object.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using Yodo1SDKJson;

public class StatisticsAnalytics : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{
        
	}

    /// <summary>
    /// Payment channels numbered 1 to 8; ChargeRequest sends the member name and ChargeSuccess
    /// sends the number.
    /// </summary>
    public enum PaySource
    {
        GooglePlay = 1,
        支付宝 = 2,
        网银 = 3,
        财付通 = 4,
        移动 = 5,
        联通 = 6,
        电信 = 7,
        Paypal = 8
    }

    public enum RewardSource
    {
        VideoAd = 1
    }

    public static void ChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType,
        double virtualCurrencyAmount, PaySource source = PaySource.GooglePlay)
    {
        // Format "g" yields the member name, so the default sends "GooglePlay".
        Yodo1SDK.ChargeRequestAnalytics(orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount,
            source.ToString("g"));
    }

    public static void ChargeSuccess(string orderId, PaySource source = PaySource.GooglePlay)
    {
        Yodo1SDK.ChargeSuccessAnalytics(orderId, (int)source);
    }
    public static void Buy(string item, int amount, double price)
    {
        Yodo1SDK.BuyAnalytics(item, amount, price);
    }

    public static void Use(string item, int amount, double price)
    {
        // Amount is sent as its absolute value, so a use recorded as -3 reports 3.
        Yodo1SDK.UseAnalytics(item, Mathf.Abs(amount), price);
    }

    public static void Reward(double gamecoin, int type)
    {
        Yodo1SDK.RewardAnalytics(gamecoin, type);
    }

    public static void StartLevel(int levelID)
    {
        // Non-positive level ids are ignored and nothing is sent.
        if (levelID <= 0) return;

        RoomManager.RoomInfo info = RoomManager.Instance().GetRoomInfo(levelID);
        // Falls back to a placeholder when the room lookup returns null; level 7 without info
        // reports "Unknown(7)".
        string roomName = info != null ? info.m_enName : "Unknown(" + levelID.ToString() + ")";
        Yodo1SDK.StartLevel(roomName);
    }

    public static void FinishLevel(int levelID)
    {
        if (levelID <= 0) return;

        RoomManager.RoomInfo info = RoomManager.Instance().GetRoomInfo(levelID);
        string roomName = info != null ? info.m_enName : "Unknown(" + levelID.ToString() + ")";
        Yodo1SDK.FinishLevel(roomName);
    }

    public static void FailLevel(int levelID)
    {
        if (levelID <= 0) return;

        RoomManager.RoomInfo info = RoomManager.Instance().GetRoomInfo(levelID);
        string roomName = info != null ? info.m_enName : "Unknown(" + levelID.ToString() + ")";
        Yodo1SDK.FailLevel(roomName);
    }

    public static void CustomEvent(string eventId)
    {
        // Round-trips the id through UTF-8 bytes before the character replacements.
        eventId = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(eventId));

        // Example: "Level 1.5-a?" becomes "Level1_5_a" after removing spaces and question marks
        // and turning dots and hyphens into underscores.
        eventId = eventId.Replace(" ", string.Empty);
        eventId = eventId.Replace("?", string.Empty);
        eventId = eventId.Replace(".", "_");
        eventId = eventId.Replace("-", "_");

        string eventValue = string.Empty;
        Hashtable eventCustomParam = new Hashtable();
        // With no argument, the payload is a JSON object whose data field holds the text null.
        eventCustomParam["data"] = "null";
        eventValue = YODO1JSON.jsonEncode(eventCustomParam);

        Yodo1SDK.CustomEvent(eventId, string.Empty, eventValue);
    }

    public static void CustomEvent(string eventId, string arg0)
    {
        // Same id cleanup as the single-argument overload, except that question marks are kept.
        eventId = eventId.Replace(" ", string.Empty);
        eventId = eventId.Replace(".", "_");
        eventId = eventId.Replace("-", "_");

        string eventValue = string.Empty;
        Hashtable eventCustomParam = new Hashtable();
        eventCustomParam["arg0"] = arg0;
        eventValue = YODO1JSON.jsonEncode(eventCustomParam);

        Yodo1SDK.CustomEvent(eventId, string.Empty, eventValue);
    }
}
