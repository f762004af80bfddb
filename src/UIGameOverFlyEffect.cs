using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the game-over effects that fly a coin or score amount from where it was earned to its
/// counter. The screen pools them and takes them back when they arrive.
/// </summary>
public abstract class UIGameOverFlyEffect : MonoBehaviour
{
    // What is carried: the coin kind or score kind, and the amount.
    public int type;
    public int value;

    [SerializeField]
    private float m_moveTime = 0.5f;

    /// <summary>
    /// Starts at from and eases out to to over m_moveTime, then calls onArrive once. A new move
    /// replaces one still running.
    /// </summary>
    protected void StartMove(Vector3 from, Vector3 to, Action onArrive)
    {
        StopAllCoroutines();
        transform.position = from;
        StartCoroutine(Moving(from, to, onArrive));
    }

    private IEnumerator Moving(Vector3 from, Vector3 to, Action onArrive)
    {
        float time = 0f;
        while (time < m_moveTime)
        {
            time += Time.deltaTime;
            float t = Mathf.Clamp01(time / m_moveTime);
            transform.position = Vector3.Lerp(from, to, 1f - (1f - t) * (1f - t));
            yield return null;
        }

        transform.position = to;
        if (onArrive != null)
            onArrive();
    }
}
