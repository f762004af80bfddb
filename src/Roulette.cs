/*
 * Plays a roulette animation whose stopping moment is picked at random inside a hit or miss
 * window, which is marked by events on the animator's first clip. Init strips any OnHit or OnMiss
 * event left on that clip, adds one at a random time between the chosen window's start and stop
 * markers, restarts the clip and loops the spin sound. When the added event fires, OnHit or OnMiss
 * calls OnStop, which freezes the animator, swaps to the landing sound and shows the mask. One
 * second later CallRevive notifies the SkillRevive and destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Roulette : MonoBehaviour
{
    private const float FLASH_INTERVAL = 0.1f;

    public AudioClip m_sfxSpin;
    public AudioClip m_sfxLand;

    protected Animator m_kAnimator;
    protected SkillRevive m_skillRevive;
    protected AudioSource m_kAudioSource;

    [SerializeField]
    private SpriteRenderer[] m_pieces;

    private float m_flashTimer;
    private bool m_isFlashing;

    [SerializeField]
    private GameObject m_mask;

    [SerializeField]
    private GameObject m_revivePiece;

    /// <summary>
    /// result picks the window: true places an OnHit event between the hit markers, false places an
    /// OnMiss event between the miss markers.
    /// </summary>
    public void Init(bool result, SkillRevive skill) {
        m_kAnimator = this.GetComponent<Animator>();
        m_skillRevive = skill;
        m_isFlashing = false;

        if (m_kAnimator)
        {
            RuntimeAnimatorController ac = m_kAnimator.runtimeAnimatorController;
            AnimationClip clip = ac.animationClips[0];
            // Events added by AddEvent stay on the clip, so without this removal each earlier Init
            // would leave its event behind and the wheel could stop at an older time.
            RemoveEventFromAnimator("OnMiss", clip);
            RemoveEventFromAnimator("OnHit", clip);
            if (clip)
            {
                float currAnimEndTime = clip.length;

                float randomEventStart = 0.0f;
                float randomEventEnd = 0.0f;

                AnimationEvent newEvent = new AnimationEvent();
                if (result)
                {
                    for(int i = 0; i < clip.events.Length; i++)
                    {
                        if(clip.events[i].functionName == "StartRandomHitRangeMarker")
                        {
                            randomEventStart = clip.events[i].time;
                        }
                        else if(clip.events[i].functionName == "StopRandomHitRangeMarker")
                        {
                            randomEventEnd = clip.events[i].time;
                        }

                    }

                    newEvent.functionName = "OnHit";
                }
                else
                {
                    for (int i = 0; i < clip.events.Length; i++)
                    {
                        if (clip.events[i].functionName == "StartRandomMissRangeMarker")
                        {
                            randomEventStart = clip.events[i].time;
                        }
                        else if (clip.events[i].functionName == "StopRandomMissRangeMarker")
                        {
                            randomEventEnd = clip.events[i].time;
                        }

                    }

                    newEvent.functionName = "OnMiss";
                }

                // A missing marker leaves its time at 0, which is logged but does not stop the
                // event from being added; a marker placed exactly at time 0 is reported the same
                // way.
                if(randomEventStart == 0.0f || randomEventEnd == 0.0f)
                {
                    Debug.LogError("couldn't find required anim events in Roulette");
                }

                // For example, a start marker at 1.2 s and a stop marker at 1.8 s put the event
                // anywhere from 1.2 to 1.8 s into the clip.
                newEvent.time = Random.Range(randomEventStart, randomEventEnd);
                clip.AddEvent(newEvent);
            }

            m_kAnimator.Play("Roulette", -1, 0.0f);
        }

        m_kAudioSource = this.GetComponent<AudioSource>();
        if (m_kAudioSource == null)
        {
            Debug.LogError("AudioSource is miss!");
        }

        //BGM
        if (m_sfxSpin)
        {
            m_kAudioSource.clip = m_sfxSpin;
            m_kAudioSource.loop = true;
            m_kAudioSource.Play();
        }

        Helper.GetGameController().RecycleBin(gameObject);
    }

    private void RemoveEventFromAnimator (string functionName, AnimationClip givenAnimationClip) {
        AnimationEvent[] allEvents = givenAnimationClip.events;
        List<AnimationEvent> newEvents = new List<AnimationEvent>();
        for (int i = 0; i < allEvents.Length; i++) {
            AnimationEvent tempEvent = allEvents[i];
            if (tempEvent.functionName != functionName) {
                newEvents.Add(tempEvent);
            }
        }

        givenAnimationClip.events = newEvents.ToArray();
    }

    private void OnMiss()
    {
        //BGM
        OnStop();
    }

    private void OnHit()
    {
        //BGM
        OnStop();

        if(m_revivePiece)
        {
            SetSortingLayer.UpgradeSortingOrder(m_revivePiece.transform, 5);
        }
    }

    //BGM
    private void OnStop()
    {
        // Setting speed to 0 holds the wheel on the frame where the event fired instead of letting
        // the clip run on.
        m_kAnimator.speed = 0.0f;
        m_kAudioSource.Stop();
        if (m_sfxLand)
        {
            m_kAudioSource.clip = m_sfxLand;
            m_kAudioSource.loop = false;
            m_kAudioSource.Play();
        }

        if(m_mask)
        {
            m_mask.SetActive(true);
        }

        // CallRevive runs one second after the stop, so the landing sound and the mask stay on
        // screen for that time before the revive is reported.
        Invoke("CallRevive", 1.0f);
    }

    void CallRevive()
    {
        if(m_skillRevive)
        {
            m_skillRevive.RouletteOnStop();
        }
        transform.parent = null;
        Destroy(this.gameObject, 0.5f);
    }

    /// <summary>
    /// These empty handlers give the marker events a receiver when the clip passes them; the
    /// markers serve only as time stamps that Init reads.
    /// </summary>
    private void StartRandomMissRangeMarker()
    {

    }

    private void StopRandomMissRangeMarker()
    {

    }

    private void StartRandomHitRangeMarker()
    {

    }

    private void StopRandomHitRangeMarker()
    {

    }
}
