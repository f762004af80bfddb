/*
 * Shows the end-of-stage mission list. Start wires the close button and records the resting x of
 * the first mission slot. It then calls _refresh, which fills one MissionItemN slot per stage
 * mission from the global MissionManager and pairs each completed mission with the next new
 * mission in a NewMissionItemN slot. _refresh stores the completed indices in _movingIndices, and
 * Update reads that list every frame to slide each pair left until the new item reaches the
 * recorded x. Slot names are one-based, built from the zero-based mission index plus one.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionEndScreen : MonoBehaviour
{
    private float _horizonMovingOffset = 0.0f;
    /// <summary>
    /// Resting x of MissionItem1, read once in Start before any sliding; Update stops each
    /// new-mission item here. It stays 0 if MissionItem1 is missing.
    /// </summary>
    private float _missionItemPosX = 0.0f;

    /// <summary>
    /// Number of MissionItemN and NewMissionItemN slots that _resetMissionControls hides; _refresh
    /// shows slots by the stage mission count, not by this number.
    /// </summary>
    [SerializeField]
    public int MissionItemNumber = 3;

    /// <summary>
    /// Slide speed in local units per second of unscaled time; at 60 frames per second each frame
    /// moves about 12 units.
    /// </summary>
    float _movingSpeed = 720.0f;

    /// <summary>
    /// Zero-based indices of completed stage missions, rebuilt by each _refresh; Update slides the
    /// slots for these indices.
    /// </summary>
    System.Collections.Generic.List<int> _movingIndices = new System.Collections.Generic.List<int>();

    void Start()
    {
        var closeBtn = transform.FindChild("CloseButton");
        if (closeBtn != null)
        {
            var btn = closeBtn.GetComponent<Button>();
            if (btn != null)
            {
                // On close, missions are restaged before the next screen is shown. In the INIT
                // state this screen destroys itself first; otherwise it is left in place. Unity's
                // Destroy takes effect at the end of the frame, so the rest of the handler still
                // runs.
                btn.onClick.AddListener(() =>
                {
                    if (SingletonBehaviour<GameController>.Instance().GetCurrentGameState() == GameController.eGameState.INIT)
                    {
                        Destroy(gameObject);
                        var global = Singleton<GameManager>.Instance().GetGlobal();
                        if (global)
                        {
                            var missionManager = global.GetComponent<MissionManager>();
                            if (missionManager)
                            {
                                missionManager.StageMissions();
                            }
                        }
                        UIMissions.ShowStartScreen();
                    }
                    else
                    {
                        var global = Singleton<GameManager>.Instance().GetGlobal();
                        if (global)
                        {
                            var missionManager = global.GetComponent<MissionManager>();
                            if (missionManager)
                            {
                                missionManager.StageMissions();
                            }
                        }
                        UIMissions.ShowGameoverScreen();
                    }
                });
            }
        }

        // Capture MissionItem1's x before any Update moves it; this is the column the new items
        // slide into.
        var controlName = "MissionItem" + 1;
        var ctrl = transform.FindChild(controlName);
        if (ctrl != null)
        {
            _missionItemPosX = ctrl.localPosition.x;
        }

        _refresh();
    }

    /// <summary>
    /// Hides both the mission slot and the new-mission slot for every index up to
    /// MissionItemNumber, so slots from an earlier refresh with more missions or completions do not
    /// stay visible.
    /// </summary>
    void _resetMissionControls()
    {
        for (int i = 0; i < MissionItemNumber; i++)
        {
            var newMissionAniCtrlName = "NewMissionItem" + (i + 1).ToString();
            var ctrlNew = transform.FindChild(newMissionAniCtrlName);
            if (ctrlNew != null)
            {
                ctrlNew.gameObject.SetActive(false);
            }

            var missionCtrlName = "MissionItem" + (i + 1).ToString();
            var ctrl = transform.FindChild(missionCtrlName);
            if (ctrl)
            {
                ctrl.gameObject.SetActive(false);
            }
        }
    }

    void _setMissionTextBox(string controlName, string missionText)
    {
        var ctrl = transform.FindChild(controlName);
        if (ctrl)
        {
            var txt = ctrl.GetComponent<Text>();
            if (txt)
            {
                txt.text = missionText;
            }
        }
    }

    void _setMissionProgressBar(string controlName, float missionProgress)
    {

    }

    /// <summary>
    /// Exits without touching the UI if the global object or its MissionManager is missing, so the
    /// previous slots and moving list stay as they were.
    /// </summary>
    void _refresh()
    {
        var global = Singleton<GameManager>.Instance().GetGlobal();
        if (global == null) { return; }
        var missionManager = global.GetComponent<MissionManager>();
        if (missionManager == null) { return; }

        _horizonMovingOffset = 0.0f;

        // Reset the slide list before hiding controls so Update never moves slots from an earlier
        // refresh.
        _movingIndices.Clear();

        _resetMissionControls();

        var orgMissions = missionManager.GetStageMissions();
        var newMissions = missionManager.GetNewMissions();

        // Counts new missions already placed; completed missions take new missions in order. For
        // example, with missions 0 and 2 complete and new missions [A, B], NewMissionItem1 shows A
        // and NewMissionItem3 shows B.
        int newMissionCound = 0;

        for (int missionIndex = 0; missionIndex < orgMissions.Count; missionIndex++)
        {
            var missionIconId = orgMissions[missionIndex]._missionParams._other.iconID;
            var missionProgress = orgMissions[missionIndex].GetMissionProgress();
            var missionText = orgMissions[missionIndex].GetMissionInfo();

            var controlName = "MissionItem" + (missionIndex + 1).ToString();
            var ctrlMission = transform.FindChild(controlName);
            if (ctrlMission != null)
            {
                ctrlMission.gameObject.SetActive(true);
            }

            var textCtrlName = "MissionItem" + (missionIndex + 1).ToString() + "/Text";
            _setMissionTextBox(textCtrlName, missionText);

            var progressCtrlName = "MissionItem" + (missionIndex + 1).ToString() + "/Progress";
            _setMissionProgressBar(progressCtrlName, missionProgress);

            // A completed mission is queued for sliding even when no new mission is left for it;
            // its NewMissionItem slot then stays hidden from _resetMissionControls.
            if (orgMissions[missionIndex].GetState() == RoDMission.RoDMissionState.MS_COMPELETE)
            {
                _movingIndices.Add(missionIndex);
                if (newMissionCound < newMissions.Count)
                {
                    var nmissionIconId = newMissions[newMissionCound]._missionParams._other.iconID;
                    var nmissionProgress = newMissions[newMissionCound].GetMissionProgress();
                    var nmissionText = newMissions[newMissionCound].GetMissionInfo();
                    newMissionCound++;
                    // The new item uses the same one-based number as the completed mission, so it
                    // takes over that mission's row.
                    var newMissionAniCtrlName = "NewMissionItem" + (missionIndex + 1).ToString();
                    var ctrl = transform.FindChild(newMissionAniCtrlName);
                    if (ctrl != null)
                    {
                        ctrl.gameObject.SetActive(true);
                        _setMissionTextBox(newMissionAniCtrlName + "/Text", nmissionText);
                        _setMissionProgressBar(newMissionAniCtrlName + "/Progress", nmissionProgress);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses unscaledDeltaTime so the slide keeps running when Time.timeScale is 0.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < _movingIndices.Count; i++)
        {
            var missionCtrlName = "MissionItem" + (_movingIndices[i] + 1).ToString();
            var newMissionAniCtrlName = "NewMissionItem" + (_movingIndices[i] + 1).ToString();
            var ctrlNewMission = transform.FindChild(newMissionAniCtrlName);
            // While the new item is right of the resting x, it and the completed item move left by
            // the same step, so they travel together.
            if (ctrlNewMission.localPosition.x > _missionItemPosX)
            {
                var movingForce = Time.unscaledDeltaTime * _movingSpeed;
                Vector2 mpos = ctrlNewMission.localPosition;
                mpos.x -= movingForce;
                ctrlNewMission.localPosition = mpos;

                var ctrlOrgMission = transform.FindChild(missionCtrlName);
                mpos = ctrlOrgMission.localPosition;
                mpos.x -= movingForce;
                ctrlOrgMission.localPosition = mpos;
            }
            else
            {
                // The last step can overshoot; from x 5 with a 12-unit step it lands at -7. This
                // branch snaps the new item to the resting x, while the completed item keeps its
                // last position.
                Vector2 mpos = ctrlNewMission.localPosition;
                mpos.x = _missionItemPosX;
                ctrlNewMission.localPosition = mpos;
            }
        }
    }
}
