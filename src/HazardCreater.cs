using UnityEngine;

/// <summary>
/// Sits on a copy of a difficulty's hazard creater, next to the RatioGameObjects that list what
/// it may place. Create places m_count weighted picks (hazards or "CoinMarker" coin groups) at the
/// creater and returns them.
/// </summary>
public class HazardCreater : MonoBehaviour
{
    [SerializeField] private int m_count = 1;

    /// <summary>
    /// Each pick keeps its prefab's own position as an offset from the creater. An empty list
    /// places nothing and returns an empty array.
    /// </summary>
    public Transform[] Create()
    {
        RatioGameObjects ratios = GetComponent<RatioGameObjects>();
        if (ratios == null || ratios.Ratios == null || ratios.Ratios.Length == 0)
        {
            return new Transform[0];
        }

        Transform[] created = new Transform[Mathf.Max(m_count, 1)];
        int amount = 0;
        for (int i = 0; i < created.Length; ++i)
        {
            GameObject target = ratios.Get();
            if (target == null)
            {
                continue;
            }
            GameObject go = Instantiate(target) as GameObject;
            go.transform.SetParent(transform);
            go.transform.position = transform.position + target.transform.localPosition;
            go.SetActive(true);
            created[amount++] = go.transform;
        }

        if (amount < created.Length)
        {
            System.Array.Resize(ref created, amount);
        }
        return created;
    }
}
