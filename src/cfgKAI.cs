using System;
using UnityEngine;

/// <summary>
/// Hint texts the KAI guide shows, one per room, set on the Configs prefab.
/// </summary>
public class cfgKAI : MonoBehaviour
{
    [Serializable]
    public struct sRoomAITip
    {
        public int RoomID;
        public string AITip;
    }

    [SerializeField]
    public sRoomAITip[] TipMap = new sRoomAITip[0];
}
