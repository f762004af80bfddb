// Stands in for the community iTween script: MoveTo/ValueTo tweens run by an iTween component on the target, with delay, easing and callbacks.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeInCubic,
        easeOutExpo,
    }

    enum Kind { Move, Value }

    Kind m_kind;
    Hashtable m_args;
    float m_time, m_delay, m_elapsed;
    bool m_begun, m_stopped, m_local;
    EaseType m_ease;
    Vector3 m_from, m_to;
    float m_fromValue, m_toValue;

    /// <summary>Pairs of key and value; keys are lower-cased, so "isLocal" and "islocal" are one key.</summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i].ToString().ToLowerInvariant()] = args[i + 1];
        return table;
    }

    /// <summary>Moves to "x"/"y"/"z" (in local space with "islocal"); a new move replaces a running one.</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move);
    }

    /// <summary>Runs from "from" to "to", calling "onupdate" with the value.</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Value);
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
            tween.Dispose();
    }

    /// <summary>
    /// Keys such as "looptype", "position" and "onstart" are ignored in this stub, unlike iTween,
    /// which loops, moves to a given position and calls an onstart method.
    /// </summary>
    static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        if (kind == Kind.Move)
        {
            foreach (iTween running in target.GetComponents<iTween>())
                if (running.m_kind == Kind.Move)
                    running.Dispose();
        }
        iTween tween = target.AddComponent<iTween>();
        tween.m_kind = kind;
        tween.m_args = args;
        tween.m_time = tween.Float("time", 1f);
        tween.m_delay = tween.Float("delay", 0f);
        tween.m_local = tween.m_args["islocal"] is bool local && local;
        object ease = tween.m_args["easetype"];
        // A string ease type such as "easeInCubic" falls back to easeOutExpo in this stub, unlike
        // iTween, which also parses ease names given as strings.
        tween.m_ease = ease is EaseType e ? e : EaseType.easeOutExpo;
    }

    float Float(string key, float fallback)
    {
        object value = m_args[key];
        return value == null ? fallback : Convert.ToSingle(value);
    }

    Vector3 Position
    {
        get { return m_local ? transform.localPosition : transform.position; }
        set { if (m_local) transform.localPosition = value; else transform.position = value; }
    }

    void Begin()
    {
        m_begun = true;
        if (m_kind == Kind.Value)
        {
            // Only numbers work here, unlike iTween's ValueTo, which also tweens Vector2, Vector3,
            // Color and Rect values.
            m_fromValue = Float("from", 0f);
            m_toValue = Float("to", 0f);
            return;
        }
        m_from = Position;
        m_to = m_from;
        m_to.x = Float("x", m_to.x);
        m_to.y = Float("y", m_to.y);
        m_to.z = Float("z", m_to.z);
        if (m_args["speed"] != null)
            m_time = Vector3.Distance(m_from, m_to) / Float("speed", 1f);
    }

    void Update()
    {
        if (m_stopped)
            return;
        m_elapsed += m_args["ignoretimescale"] is bool ignore && ignore ? Time.unscaledDeltaTime : Time.deltaTime;
        if (m_elapsed < m_delay)
            return;
        if (!m_begun)
            Begin();

        float p = m_time <= 0 ? 1f : Mathf.Clamp01((m_elapsed - m_delay) / m_time);
        float eased = Ease(p);
        if (m_kind == Kind.Move)
            Position = m_from + (m_to - m_from) * eased;

        if (m_args["onupdate"] is string onUpdate)
        {
            GameObject receiver = m_args["onupdatetarget"] as GameObject ?? gameObject;
            if (m_kind == Kind.Value)
                receiver.SendMessage(onUpdate, m_fromValue + (m_toValue - m_fromValue) * eased, SendMessageOptions.DontRequireReceiver);
            else
                receiver.SendMessage(onUpdate, SendMessageOptions.DontRequireReceiver);
        }

        if (p >= 1f)
        {
            Dispose();
            if (m_args["oncomplete"] is string onComplete)
            {
                GameObject receiver = m_args["oncompletetarget"] as GameObject ?? gameObject;
                if (m_args.ContainsKey("oncompleteparams"))
                    receiver.SendMessage(onComplete, m_args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
                else
                    receiver.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    float Ease(float p)
    {
        switch (m_ease)
        {
            case EaseType.easeInCubic: return p * p * p;
            case EaseType.easeOutExpo: return p >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * p);
            default: return p;
        }
    }

    void Dispose()
    {
        m_stopped = true;
        Destroy(this);
    }
}
