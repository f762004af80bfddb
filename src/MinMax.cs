/*
 * A serializable float interval used for random picks, clamping and ping-pong motion along a
 * range. The + and * operators shift or scale both ends together.
 */
using System;
using UnityEngine;

[System.Serializable] 
public struct MinMax {
    public static readonly MinMax zero = new MinMax(0, 0);
    [SerializeField]    private float m_min;
    [SerializeField]    private float m_max;

    public MinMax(float min, float max) {
        m_min = min;
        m_max = max;
    }

    public float Min { get { return m_min; } }
    public int MinInt{ get { return Mathf.FloorToInt(m_min); } }
    public float Max { get { return m_max; } }
    public int MaxInt { get { return Mathf.FloorToInt(m_max); } }

    public float RandomBetween() {
        return UnityEngine.Random.Range(m_min, m_max);
    }

    public int RandomBetweenInt() {
        // The int overload of Range excludes the upper end. For 2.7 to 5.9 the floors are 2 and 5,
        // so the result is 2, 3 or 4.
        return UnityEngine.Random.Range(Mathf.FloorToInt(m_min), Mathf.FloorToInt(m_max));
    }

    public override string ToString() {
        var res = base.ToString();
        res += " Min: " + Min + " Max: " + Max + " [ " + Min + ", " + Max + " )";
        return res;
    }

    public float PingPong(float value) {
        // An empty or inverted range collapses to Min. Otherwise the value bounces between the
        // ends: for range 2 to 5 and value 7, PingPong(5, 3) is 1, so the result is 3.
        if (Min >= Max) {
            return Min;
        }
        return Mathf.PingPong(value - Min, Max - Min) + Min;
    }

    public float Clamp(float value) {
        return Mathf.Clamp(value, m_min, m_max);
    }

    public static MinMax operator +(MinMax right, float left) {
        return new MinMax(right.Min + left, right.Max + left);
    }

    public static MinMax operator *(MinMax right, float left) {
        return new MinMax(right.Min * left, right.Max * left);
    }
}
