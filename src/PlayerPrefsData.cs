/*
 * Holds two string constant keys so every caller uses the same spelling.
 */
using UnityEngine;


public class PlayerPrefsData
{
    public const string DATA_ENTER_ROOMS = "data_enter_rooms";
    public const string DATA_COLLECT_COINS = "data_collect_coins";
}
