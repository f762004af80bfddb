/*
 * Shows the text of the completed mission that the MissionManager on the GameManager's global
 * object returns from PeekCompeleteMission. It also wires the child CloseButton to dequeue that
 * mission and open the end screen. The text is set once in Start, so peeking there and dequeuing
 * on close deal with the same mission.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MissionCompleteScreen : MonoBehaviour
{
    public MissionCompleteScreen()
    {

    }
    void Awake()
    {
    }

    void OnNextButton()
    {
        GameObject gameObjectMissionManager = Singleton<GameManager>.Instance().GetGlobal();
        if (gameObjectMissionManager)
        {
            MissionManager mm = gameObjectMissionManager.GetComponent<MissionManager>();
            if (mm)
            {
                // Removes the mission that was shown before the end screen opens; if no
                // MissionManager is found, the end screen still opens.
                mm.DequeueCompeleteMission();
            }
        }
		
		UIMissions.ShowEndScreen ();
    }

    void Start()
    {
        Transform closeButtonTF = transform.FindChild("CloseButton");
        if (closeButtonTF != null)
        {
            Button closeButton = closeButtonTF.GetComponent<Button>();
            if (closeButton != null)
            {
                // The listener is added once in Start; each press dequeues one mission.
                closeButton.onClick.AddListener
                (

                () => { OnNextButton(); }
                );
            }
        }

        _refresh();
    }

    void _refresh()
    {
        RoDMission curComMission = null;
        GameObject gameObjectMissionManager = Singleton<GameManager>.Instance().GetGlobal();
        if (gameObjectMissionManager)
        {
            MissionManager mm = gameObjectMissionManager.GetComponent<MissionManager>();
            if (mm)
            {
                curComMission = mm.PeekCompeleteMission();
            }
        }
        // With no completed mission, the text keeps its prefab content.
        if (curComMission == null)
        {
            return;
        }
        int curMissionIconID = curComMission._missionParams._other.iconID;
        string curMissionInfo = curComMission.GetMissionInfo();

        Transform txtTF = transform.FindChild("Text");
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
