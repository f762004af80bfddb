using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 位置生成器
/// </summary>
class PositionsGenerator
{
    /// <summary>
    /// 为一段长度内的 n 个位置分配数组
    /// </summary>
    /// <param name="len">Len.</param>
    /// <param name="minSpan">Minimum span.</param>
    /// <param name="maxSpan">Max span.</param>
    /// <param name="fixedNumberOfPositions">Fixed number of positions.</param>
    static float[] GetPositions(float len, float minSpan, float maxSpan, uint fixedNumberOfPositions)
    {
        // A zero count gives an infinite average and an empty array; the returned array is all
        // zeros.
        float averageSpan = len/fixedNumberOfPositions;
        float[] positions = new float[fixedNumberOfPositions];
        return positions;
    }

    /// <summary>
    /// 在一段长度内, 随机生成 n 个位置坐标,每个坐标之间的最小和最大间距
    /// </summary>
    /// <returns>The positions.</returns>
    /// <param name="len">Len.</param>
    /// <param name="minSpan">Minimum span.</param>
    /// <param name="maxSpan">Max span.</param>
    public static List<float> GetPositions(float len, float minSpan, float maxSpan)
    {
        List<float> positions = new List<float>();
        positions.Clear();

        float currentPostion = 0;
        while (currentPostion < len)
        {
            // Each step adds a random span in [minSpan, maxSpan]; with len 10, min 2, max 4 this
            // yields about 2 to 5 positions.
            currentPostion += Random.Range(minSpan, maxSpan);
            // Positions are strictly below len and strictly increasing; if minSpan is zero or less
            // the loop may never end.
            if (currentPostion < len)
            {
                positions.Add(currentPostion);
            }
            else
            {
                break;
            }
        }
        return positions;
    }
}
