using UnityEngine;

public static class MathTool {

    public const float MIN_DISTANCE_2_FLOAT = 0.0001f;

    /// <summary>
    /// The tolerance of 0.0001 is absolute, so it does not scale with large values.
    /// </summary>
    public static bool FloatEqual(float f1, float f2) {
        return Mathf.Abs(f1 - f2) < MIN_DISTANCE_2_FLOAT;
    }

    /// <summary>
    /// Counts as less only by more than the tolerance. For example, 1.0 is not less than 1.00005.
    /// </summary>
    public static bool FloatLess(float f1, float f2) {
        return f1 < f2 && !FloatEqual(f1, f2);
    }

    /// <summary>
    /// Compares x and y only and ignores z. Touching edges count as contained.
    /// </summary>
    public static bool Contains(this Bounds a, Bounds b) {
        return a.min.x <= b.min.x &&
               a.min.y <= b.min.y &&
               a.max.x >= b.max.x &&
               a.max.y >= b.max.y;
    }

    /// <summary>
    /// Largest scale about b's center that keeps b inside the container. For example, center (0,0),
    /// size (2,2), container x[-3,5], y[-1,1] gives min(6/2, 2/2) = 1. A zero size returns 1
    /// instead of dividing by zero.
    /// </summary>
    public static float ScaleToFill(this Bounds b, Bounds container) {
        if (b.size.x == 0 || b.size.y == 0) {
            return 1f;
        }
        float scaleX = Mathf.Min(b.center.x - container.min.x, container.max.x - b.center.x) * 2;
        float scaleY = Mathf.Min(b.center.y - container.min.y, container.max.y - b.center.y) * 2;
        return Mathf.Min(scaleX / b.size.x, scaleY / b.size.y);
    }

    //return distance from x to max: max - x, if x is not inside (min, max), return 0
    public static float ClampToMax(float min, float max, float x) {
        float res = x - min;
        if (res > 0) {
            res = max - x;
            if (res > 0) {
                return res;
            }
        }
        return 0f;
    }

    //return the distance from laneMin to max: max - laneMin,
    //if |min, max| and [laneMin, laneMax] not have lane, return 0
    public static float ClampToMax(float min, float max, float laneMin, float laneMax) {
        if (laneMin < min && laneMax > max) {
            return max - laneMin;
        }

        float res = MathTool.ClampToMax(min, max, laneMin);
        if (res > 0) {
            return res;
        }
        res = MathTool.ClampToMax(min, max, laneMax);
        if (res > 0) {
            return res + laneMax - laneMin;
        }
        return 0f;
    }
}
