/*
 * Lists the current stage missions on the mission start screen. _refreshAll runs from Start and
 * from the public Refresh. It first hides every UIMissionCanvas/MissionN slot, then shows one slot
 * per stage mission from the global MissionManager, filling its mission text and a rounded
 * percentage. _refresh instead fills a single shared text and percentage pair for the mission at
 * _curMissionPageIndex.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionStartScreen : MonoBehaviour
{
    [SerializeField]
    public int MissionItemNumber = 3;
    /// <summary>
    /// Seconds copied into autoSwipTimer once Start has refreshed the list.
    /// </summary>
    public float AutoSwipTime = 2.0f;
    private float autoSwipTimer = 0.0f;

    /// <summary>
    /// Zero-based index of the mission that _refresh shows; _refresh does nothing while it is not
    /// below the mission count.
    /// </summary>
    private int _curMissionPageIndex = 0;

    void Awake()
    {
    }

    void Start()
    {
        _refreshAll();
        autoSwipTimer = AutoSwipTime;
    }
    public void Refresh()
    {
        _refreshAll();
    }

    void _refreshAll()
    {
        // Hide all slots up to MissionItemNumber first, so a refresh with fewer missions leaves no
        // stale rows; if the MissionManager is missing they all stay hidden.
        for (int i = 0; i < MissionItemNumber; i++)
        {
            var missionName = "UIMissionCanvas/Mission" + (i + 1).ToString();
            var ctrlMission = transform.FindChild(missionName);
            if (ctrlMission != null)
            {
                ctrlMission.gameObject.SetActive(false);
            }
        }

        var global = Singleton<GameManager>.Instance().GetGlobal();
        if (global)
        {
            var missionManager = global.GetComponent<MissionManager>();
            if (missionManager)
            {
                var missions = missionManager.GetStageMissions();
                for (int i = 0; i < missions.Count; i++)
                {
                    var missionIconId = missions[i]._missionParams._other.iconID;
                    var missionProgress = missions[i].GetMissionProgress();
                    var missionText = missions[i].GetMissionInfo();

                    // Slot names are one-based: mission index 0 fills Mission1.
                    string missionName = "UIMissionCanvas/Mission" + (i + 1).ToString();

                    var ctrlMission = transform.FindChild(missionName);
                    if (ctrlMission != null)
                    {
                        ctrlMission.gameObject.SetActive(true);
                    }

                    var ctrlText = transform.FindChild(missionName + "/MissionText");
                    if (ctrlText)
                    {
                        var txt = ctrlText.GetComponent<Text>();
                        if (txt)
                        {
                            txt.text = missionText;
                        }
                    }

                    var ctrlPercentageText = transform.FindChild(missionName + "/PercentageText");
                    if (ctrlPercentageText)
                    {
                        var txt = ctrlPercentageText.GetComponent<Text>();
                        if (txt)
                        {
                            // Progress is a fraction: 0.456 becomes 45.6, which N0 formats as 46,
                            // and then a percent sign is appended. N0 rounds to a whole number and
                            // adds the culture's group separators.
                            txt.text = (missionProgress * 100.0f).ToString("N0") + "%";
                        }
                    }
                }
            }
        }
    }

    void _refresh()
    {
        var global = Singleton<GameManager>.Instance().GetGlobal();
        if (global)
        {
            var missionManager = global.GetComponent<MissionManager>();
            if (missionManager)
            {
                var missions = missionManager.GetStageMissions();
                // Guard against an index past the end of the mission list, which would otherwise
                // throw.
                if (missions.Count > _curMissionPageIndex)
                {
                    var missionIconId = missions[_curMissionPageIndex]._missionParams._other.iconID;
                    var missionProgress = missions[_curMissionPageIndex].GetMissionProgress();
                    var missionText = missions[_curMissionPageIndex].GetMissionInfo();

                    var ctrlText = transform.FindChild("UIMissionCanvas/MissionText");
                    if (ctrlText)
                    {
                        var txt = ctrlText.GetComponent<Text>();
                        if (txt)
                        {
                            txt.text = missionText;
                        }
                    }

                    var ctrlPercentageText = transform.FindChild("UIMissionCanvas/PercentageText");
                    if (ctrlPercentageText)
                    {
                        var txt = ctrlPercentageText.GetComponent<Text>();
                        if (txt)
                        {
                            txt.text = (missionProgress * 100.0f).ToString("N0") + "%";
                        }
                    }
                }
            }
        }
    }

    void Update()
    {
    }
}
