using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Hit flash where a score amount reaches the bar; it plays its particles and hands itself back
/// to the pool when done.
/// </summary>
public class UIGameOverScoreFX : MonoBehaviour
{
    [SerializeField]
    private float m_duration = 0.5f;

    public void Play(Action<GameObject> onDone)
    {
        ParticleSystem ps = GetComponentInChildren<ParticleSystem>();
        if (ps != null)
            ps.Play();

        StopAllCoroutines();
        StartCoroutine(Finish(onDone));
    }

    private IEnumerator Finish(Action<GameObject> onDone)
    {
        yield return new WaitForSeconds(m_duration);
        if (onDone != null)
            onDone(gameObject);
    }
}
