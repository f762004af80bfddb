/*
 * Weighted random selection over preset entries, each a target GameObject with an integer weight
 * from 0 to 100 that defaults to 100. Both selector classes cache the weights in an ArrayList for
 * Ratio.GetRandomIndex. When any weight is 0, they replace every weight with an even split of 100.
 * The plain serializable class builds its cache lazily in Get. The generic MonoBehaviour builds it
 * in Awake and can also keep inactive instantiated copies of each target as children, destroying
 * and recreating them whenever the weights are rebuilt.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class RatioParameter {
    public GameObject  target;
    /// <summary>
    /// Setting any one preset to 0 makes CheckRatios overwrite every preset's ratio, not just that
    /// one.
    /// </summary>
    [Range(0, 100)]     public int     ratio = 100;
}

[System.Serializable]
public class RatioParameters {
    public      RatioParameter[]            presets;
    private     System.Collections.ArrayList m_probability = new System.Collections.ArrayList();

    public RatioParameter Get() {
        if (m_probability.Count <= 0) {
            CheckRatios();
        }

        // Rebuilds when presets changed length. An empty presets array leaves the cache empty, so
        // Get logs an error and returns null.
        if (m_probability.Count != presets.Length) {
            CheckRatios();
        }

        if (m_probability.Count <= 0) {
            Debug.LogError("RatioParameters, Create Error: " + typeof(RatioParameter).ToString());
            return null;
        }

        int index = Ratio.GetRandomIndex(m_probability, 0);
        // A failed draw falls back to the first preset.
        if (index < 0) {
            index = 0;
        }

        return presets[index];
    }

    void CheckRatios() {
        m_probability.Clear();

        bool toAssignValue = false;
        for (int i = 0; i < presets.Length; i++) {
            if (presets[i].ratio == 0) {
                toAssignValue = true;
                break;
            }
        }
        if (toAssignValue) {
            // With six presets the quotient is 16 and the remainder 4, so the ratios become 17,
            // 17, 17, 17, 16, 16.
            int quotient = 100 / presets.Length;
            int remainder = 100 % presets.Length;

            for (int i = 0; i < presets.Length; i++) {
                if (remainder > 0) {
                    presets[i].ratio = quotient + 1;
                    --remainder;
                } else {
                    presets[i].ratio = quotient;
                }

                m_probability.Add(presets[i].ratio);
            }
        } else {
            for (int i = 0; i < presets.Length; i++) {
                m_probability.Add(presets[i].ratio);
            }
        }
    }
}

public class RatioParameters<T> : MonoBehaviour where T : RatioParameter {
    public T[] presets;

    /// <summary>
    /// Inactive copies of the targets, index-aligned with presets. The array stays null unless
    /// m_needFirstInstantiate is set.
    /// </summary>
    protected UnityEngine.GameObject[] m_prefabList;
    [SerializeField] private    bool m_needFirstInstantiate;

    protected System.Collections.ArrayList m_probability = new System.Collections.ArrayList();

    void Awake() {
        CheckRatios();
    }

    public T Get() {
        // Only a change in length triggers a rebuild, which also destroys the copies and
        // instantiates them again.
        if (m_probability.Count != presets.Length) {
            CheckRatios();
        }

        if (m_probability.Count <= 0) {
            Debug.LogError("RatioParameters, Create Error: " + typeof(T).ToString());
            return null;
        }

        int index = Ratio.GetRandomIndex(m_probability, 0);
        if (index < 0) {
            index = 0;
        }

        return presets[index];
    }

    /// <summary>
    /// An override that skips the base call leaves m_probability empty, so Get logs an error and
    /// returns null for a non-empty presets array.
    /// </summary>
    protected virtual void CheckRatios() {
        m_probability.Clear();

        if (m_prefabList != null) {
            for (int i = 0; i < m_prefabList.Length; i++) {
                if (m_prefabList[i] != null) {
                    // Object.Destroy takes effect at the end of the frame, so the old copies still
                    // exist briefly alongside the new ones.
                    UnityEngine.Object.Destroy(m_prefabList[i]);
                }
            }
            m_prefabList = null;
        }

        bool toAssignValue = false;
        for (int i = 0; i < presets.Length; i++) {
            if (presets[i].ratio == 0) {
                toAssignValue = true;
                break;
            }
        }
        if (toAssignValue) {
            int quotient = 100 / presets.Length;
            int remainder = 100 % presets.Length;

            for (int i = 0; i < presets.Length; i++) {
                if (remainder > 0) {
                    presets[i].ratio = quotient + 1;
                    --remainder;
                } else {
                    presets[i].ratio = quotient;
                }

                m_probability.Add(presets[i].ratio);

                // Instantiates an inactive copy of each target under this object, with indices
                // aligned to presets; copies from an earlier run were destroyed above.
                if (m_needFirstInstantiate) {
                    if (m_prefabList == null) {
                        m_prefabList = new UnityEngine.GameObject[presets.Length];
                    }
                    // A null target makes Instantiate throw.
                    var go = UnityEngine.Object.Instantiate(presets[i].target);
                    go.transform.SetParent(transform);
                    go.SetActive(false);

                    m_prefabList[i] = go;
                }
            }
        } else {
            for (int i = 0; i < presets.Length; i++) {
                m_probability.Add(presets[i].ratio);

                // Same instantiation as in the branch above, for the case where the configured
                // weights are kept.
                if (m_needFirstInstantiate) {
                    if (m_prefabList == null) {
                        m_prefabList = new UnityEngine.GameObject[presets.Length];
                    }
                    var go = UnityEngine.Object.Instantiate(presets[i].target);
                    go.transform.SetParent(transform);
                    go.SetActive(false);

                    m_prefabList[i] = go;
                }
            }
        }
    }
}
