using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Room helper that drops coin groups halfway between neighbouring hazard positions, each gap
/// getting one with probability m_ratio. The room's GenerateCoins then fills them.
/// </summary>
public class RandomCreateCoinBetweenHazard : MonoBehaviour
{
    [SerializeField] private GameObject[] m_coinPrefabs;
    [SerializeField, Range(0f, 1f)] private float m_ratio = 0.5f;

    /// <summary>
    /// Coin groups go under parent, or under this object when none is given, and are handed to the
    /// room's recycle bin so a reset removes them.
    /// </summary>
    public void Create(List<Vector3> hazardPositions, Transform parent = null)
    {
        if (m_coinPrefabs == null || m_coinPrefabs.Length == 0 || hazardPositions == null)
        {
            return;
        }
        if (parent == null)
        {
            parent = transform;
        }
        RoomBase room = GetComponentInParent<RoomBase>();

        for (int i = 0; i + 1 < hazardPositions.Count; ++i)
        {
            if (Random.Range(0f, 1f) >= m_ratio)
            {
                continue;
            }
            GameObject prefab = m_coinPrefabs[Random.Range(0, m_coinPrefabs.Length)];
            GameObject coins = Instantiate(prefab) as GameObject;
            coins.transform.SetParent(parent);
            coins.transform.position = (hazardPositions[i] + hazardPositions[i + 1]) / 2f;
            if (room)
            {
                room.RecycleBin(coins);
            }
        }
    }
}
