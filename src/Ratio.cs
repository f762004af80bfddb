/*
 * Picks random indices with probability proportional to weights. An instance holds serialized
 * percentages from 0 to 100. GetRandomIndex draws from the full list. GetRandomIndexAndDelete
 * draws from a working copy, removes each picked entry and refills the copy from the originals
 * once it is empty, so no entry repeats until all have been used. The static overload takes an
 * ArrayList of numbers, rounds each to a given number of decimals and scales it to an integer
 * before drawing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Ratio {
    public const int INVALID_INDEX = -1;

    [System.Serializable] private struct Percentage {
        [SerializeField][UnityEngine.Range(0, 100)] private float m_value;
        public float Value {
            get { return m_value; }
            set { m_value = Mathf.Clamp(value, 0, 100); } 
        }
    }
    public struct RatioIndex {
        public  int m_index;
    }

    [SerializeField]
    private List<Percentage> m_percentages;
    /// <summary>
    /// Points at the list DoGetRandomIndex should read. It is set just before each call.
    /// </summary>
    List<Percentage> m_percentagesCur;
    /// <summary>
    /// Working copy for drawing without repetition. An empty list means the next call refills it.
    /// </summary>
    List<Percentage> m_percentagesDup = new List<Percentage>(0);
    public Ratio() {

    }

    /// <summary>
    /// Copies only the percentages, not the draw state, so the duplicate starts with an empty
    /// working copy.
    /// </summary>
    public Ratio Duplicate() {
        return new Ratio(){
            m_percentages = new List<Percentage>(m_percentages.ToArray())
        };
    }

    public int GetRandomIndex() {
        m_percentagesCur = m_percentages;
        return DoGetRandomIndex();
    }

    public int GetRandomIndexAndDelete() {
        if (m_percentagesDup.Count < 1) {
            m_percentagesDup = new List<Percentage>(m_percentages.ToArray());
        }
        m_percentagesCur = m_percentagesDup;
        var res = DoGetRandomIndex();
        // Removal shifts later entries down. After the first draw, the returned index refers to
        // the shrunken copy, not to m_percentages.
        if (res != INVALID_INDEX) {
            m_percentagesDup.RemoveAt(res);
        }
        return res;
    }

    private int DoGetRandomIndex() {
        if (m_percentagesCur.Count < 1) {
            return INVALID_INDEX;
        }
        float total = 0;
        bool bHasNotZero = false;
        foreach (var percentage in m_percentagesCur) {
            total += percentage.Value;
            if (percentage.Value != 0) {
                bHasNotZero = true;
            }
        }
        // When every weight is zero, the choice is uniform over all entries: three zeros give 0, 1
        // or 2 with equal chance.
        if (!bHasNotZero) {
            return UnityEngine.Random.Range(0, m_percentagesCur.Count);
        }
        if (total <= 0) {
            return INVALID_INDEX;
        }
        // Example with weights 20, 0, 30: total is 50. A draw of 35 skips the zero entry, is not
        // in (0, 20], lands in (20, 50] and returns 2.
        float temp = UnityEngine.Random.Range(0, total);
        total = 0;
        for (int i = 0; i < m_percentagesCur.Count; ++i) {
            if (m_percentagesCur[i].Value == 0) {
                continue;
            }
            if (total < temp) {
                if (temp <= total + m_percentagesCur[i].Value) {
                    return i;
                }
            }
            total += m_percentagesCur[i].Value;
        }
        return INVALID_INDEX;
    }

    //ratios, ArrayList<int>, may be decimalPlaces[0, 5];
    //return ratios.index;
    public static int GetRandomIndex(ArrayList ratios, int decimalPlaces = 0) {
        //deal ratios
        //ratios 进行对应数量级放大
        int index = INVALID_INDEX;
        if (ratios.Count <= 0) {
            return index;
        }
        // The decimal count is clamped to 0..5.
        if (decimalPlaces < 0) {
            decimalPlaces = 0;
        } else if (decimalPlaces > 5) {
            decimalPlaces = 5;
        }
        //除数的格式
        string divisor_format = "f" + decimalPlaces.ToString();
        // This is 10 raised to decimalPlaces, so 5 places give 100000.
        System.Int32 divisor_int = 1;
        for (int i = 0; i < decimalPlaces; ++i) {
            divisor_int *= 10;
        }
        int total = 0;
        int[] scaled = new int[ratios.Count];
        //float to int, 数量级减少, 导致所有数据变为, 大于零的小于1的误差
        for (var i = 0; i < ratios.Count; ++i) {
            // Each element is read through its string form, so ints, floats and numeric strings
            // all work. A non-numeric element throws FormatException.
            float ratio = float.Parse(ratios[i].ToString());
            string temp = ratio.ToString(divisor_format);
            // With 0 places, 0.4 rounds to 0 and that entry can never be chosen. With 1 place, 0.5
            // becomes 5.
            ratio = float.Parse(temp) * divisor_int;
            int ratio_index = (int)ratio;
            scaled[i] = ratio_index;
            total += ratio_index;
        }
        if (total <= 0) {
            return index;
        }
        //end deal ratios
        System.Int32 range = UnityEngine.Random.Range(0, total);
        System.Int32 ratio_total = 0;
        for (var i = 0; i < ratios.Count; ++i) {
            System.Int32 ratio = scaled[i];
            // Entries that scaled to zero or below get no slot.
            if (ratio <= 0) {
                continue;
            }
            //遍历ratios, 当range在ratio_total, ratio_total + ratio
            if (range >= ratio_total && range < (ratio_total + ratio)) {
                index = i;
                break;
            }
            ratio_total += ratio;
        }
        // If no slot matched, index stays INVALID_INDEX and is returned after the log.
        if (index < 0 || index >= ratios.Count) {
            Debug.LogError("Ratio, GetRandomIndex, ratios index error");
        }
        return index;
    }

}
