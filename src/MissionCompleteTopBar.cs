/*
 * Announces completed missions one at a time by sliding a child MissionBar down, holding it, and
 * sliding it back up. EnqueueCompleteMission queues missions, and a state machine in Update moves
 * the bar from idle through moving down, showing and moving up. Each time the bar is back at the
 * top, the next queued mission starts or the bar goes idle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MissionCompleteTopBar : MonoBehaviour
{
    private enum BarStatus
    {
        BS_IDLE,
        BS_MOVINGDOWN,
        BS_MOVINGUP,
        BS_SHOWINGPERIOD
    }

    /// <summary>
    /// Missions waiting to be shown; _refresh dequeues each one just as its bar starts down.
    /// </summary>
    Queue<RoDMission> compeleteMissionQueue = new Queue<RoDMission>();

    public float MovingSpeed = 120f;

    public float ShowingTime = 1f;

    /// <summary>
    /// Distance in local units the bar drops below its start position.
    /// </summary>
    float DownOffset = 75f;

    /// <summary>
    /// Current drop, kept between 0 and DownOffset.
    /// </summary>
    private float _movingoffset;

    private float _showingTimer;

    private BarStatus _bs;

    /// <summary>
    /// Taken in Start, and every bar position is measured from it.
    /// </summary>
    private Vector3 _missionBarOriginalLocalPos;

    void Awake()
    {
        _bs = BarStatus.BS_IDLE;
        _movingoffset = 0;
    }

    void Start()
    {
        Transform mbTF = transform.FindChild("MissionBar");
        if (mbTF != null)
        {
            _missionBarOriginalLocalPos = mbTF.localPosition;
        }
    }

    /// <summary>
    /// Only starts the bar when it is idle; while it is busy, the mission waits in the queue until
    /// the bar returns to the top.
    /// </summary>
    public void EnqueueCompleteMission(RoDMission completeMission)
    {
        compeleteMissionQueue.Enqueue(completeMission);


        if (_bs == BarStatus.BS_IDLE)
        {
            _refresh();
            _bs = BarStatus.BS_MOVINGDOWN;
        }
    }

    /// <summary>
    /// Takes the next mission off the queue and writes its text into MissionBar/Text; with an empty
    /// queue it changes nothing.
    /// </summary>
    void _refresh()
    {
        if (compeleteMissionQueue.Count > 0)
        {
            RoDMission curComMission = compeleteMissionQueue.Dequeue();
            int curMissionIconID = curComMission._missionParams._other.iconID;
            string curMissionInfo = curComMission.GetMissionInfo();

            Transform txtTF = transform.FindChild("MissionBar/Text");
            if (txtTF != null)
            {
                Text text = txtTF.GetComponent<Text>();
                if (text != null)
                {
                    text.text = curMissionInfo;
                }
            }
        }
    }

    /// <summary>
    /// Sets y to the start position minus the drop, so a drop of 75 puts the bar 75 units lower.
    /// </summary>
    void _updateMissionBarPos()
    {
        Transform mbTF = transform.FindChild("MissionBar");
        if (mbTF != null)
        {

            Vector3 pos = mbTF.localPosition;
            pos.y = _missionBarOriginalLocalPos.y - _movingoffset;
            mbTF.localPosition = pos;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (_bs == BarStatus.BS_MOVINGDOWN)
        {
            if (_movingoffset < DownOffset)
            {
                // At 120 units per second the 75-unit drop takes about 0.625 s.
                _movingoffset += Time.deltaTime * MovingSpeed;
                if (_movingoffset > DownOffset)
                {
                    _movingoffset = DownOffset;
                    // The checks below are separate ifs, so the showing timer starts counting down
                    // in this same frame.
                    _bs = BarStatus.BS_SHOWINGPERIOD;
                    _showingTimer = ShowingTime;
                }

                _updateMissionBarPos();
            }
            else
            {
                _bs = BarStatus.BS_SHOWINGPERIOD;
                _showingTimer = ShowingTime;
            }
        }

        if (_bs == BarStatus.BS_MOVINGUP)
        {
            if (_movingoffset > 0f)
            {
                // Once the bar is back at 0, it shows the next queued mission or goes idle.
                _movingoffset -= Time.deltaTime * MovingSpeed;
                if (_movingoffset < 0f)
                {
                    _movingoffset = 0f;

                    if (compeleteMissionQueue.Count > 0)
                    {
                        _refresh();
                        _bs = BarStatus.BS_MOVINGDOWN;
                    }
                    else
                        _bs = BarStatus.BS_IDLE;
                }

                _updateMissionBarPos();
            }
            else
            {
                if (compeleteMissionQueue.Count > 0)
                {
                    _refresh();
                    _bs = BarStatus.BS_MOVINGDOWN;
                }
                else
                    _bs = BarStatus.BS_IDLE;
            }
        }

        if (_bs == BarStatus.BS_SHOWINGPERIOD)
        {
            // Holds the bar for ShowingTime seconds, then starts it moving up.
            if (_showingTimer > 0f)
            {
                _showingTimer -= Time.deltaTime;
                if (_showingTimer < 0f)
                {
                    _bs = BarStatus.BS_MOVINGUP;
                }
            }
            else
            {
                _bs = BarStatus.BS_MOVINGUP;
            }
        }
    }
}
