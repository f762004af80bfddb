/*
 * A pause panel that lists staged missions, with each one's description and a percentage. Start
 * binds the CloseButton child to _close and fills the labels once through _refresh. Closing
 * destroys the panel and resumes the game if it is paused. AbortMission saves and restarts play
 * instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MissionPauseScreen : MonoBehaviour
{
    /// <summary>
    /// The number of Mission{N} slot groups hidden at refresh. Slots are numbered from 1, so 3
    /// covers Mission1 to Mission3.
    /// </summary>
    [SerializeField]
    public int MissionItemNumber = 3;

    private void Awake()
    {
    }

    /// <summary>
    /// Saving comes before PlayAgain, so progress is written before the restart.
    /// </summary>
    public void AbortMission()
    {
        Singleton<GameManager>.Instance().SaveAll();
        SingletonBehaviour<GameController>.Instance().PlayAgain();
    }

	void Start ()
    {

        Transform closeButtonObj = this.transform.FindChild("CloseButton");
        if (closeButtonObj !=null)
        {
            Button closeButton = closeButtonObj.GetComponent<Button>();
            if(closeButton!=null)
            {
                closeButton.onClick.AddListener(() => {
                    this._close();
                });
            }
        }

        _refresh();
        
    }
	
	/// <summary>
	/// Destroy is deferred to the end of the frame, so the resume check below still runs. Resume
	/// happens only when the state is PAUSE.
	/// </summary>
	void _close()
    {
        GameObject.Destroy(this.gameObject);
        if (SingletonBehaviour<GameController>.Instance().GetCurrentGameState() == GameController.eGameState.PAUSE)
        {
            SingletonBehaviour<GameController>.Instance().GameResume();
        }
    }
    /// <summary>
    /// First every slot's Text, Progress and PercentageText child is hidden. Then one slot is shown
    /// per staged mission. Progress children are only ever hidden here. A mission beyond the
    /// existing slot names finds no child and is skipped.
    /// </summary>
    protected void _refresh()
    {
        // setup default

        for (int i = 0; i < MissionItemNumber; ++i)
        {

            string strTextN = "Mission" + (i + 1).ToString() + "Text";
            Transform transText = this.transform.FindChild(strTextN);
            if (transText)
            {
                transText.gameObject.SetActive(false);
            }

            string strProgressN = "Mission" + (i + 1).ToString() + "Progress";
            Transform transProgress = this.transform.FindChild(strProgressN);
            if(transProgress)
            {
                transProgress.gameObject.SetActive(false);
            }
            string strPercentageN = "Mission" + (i + 1).ToString() + "PercentageText";
            Transform transPercentage = this.transform.FindChild(strPercentageN);
            if(transPercentage)
            {
                transPercentage.gameObject.SetActive(false);
            }
            
        }
        // If the global object or its MissionManager component is missing, every slot stays
        // hidden.
        GameObject global = Singleton<GameManager>.Instance().GetGlobal();
        if (global)
        {
            MissionManager mm = global.GetComponent<MissionManager>();
            if (mm)
            {

                List<RoDMission> stageMissions = mm.GetStageMissions();
                for (int j = 0; j < stageMissions.Count; ++j)
                {
                    int iconID = stageMissions[j]._missionParams._other.iconID;
                    float progress = stageMissions[j].GetMissionProgress();
                    string desc = stageMissions[j].GetMissionInfo();


                    string strTextN = "Mission" + (j + 1).ToString() + "Text";
                    Transform tt = this.transform.FindChild(strTextN);
                    if (tt)
                    {
                       
                        Text text = tt.GetComponent<Text>();
                        if(text)
                        {
                            text.text = desc;
                        }
                        tt.gameObject.SetActive(true);
                    }
                    string strPercentageN = "Mission" + (j + 1).ToString() + "PercentageText";
                    Transform transPercentage = this.transform.FindChild(strPercentageN);
                    if (transPercentage)
                    {
                        transPercentage.gameObject.SetActive(true);
                        Text text = transPercentage.GetComponent<Text>();
                        if (text)
                        {
                            // N0 rounds to a whole number: a progress of 0.456 gives 45.6, shown
                            // as "46%".
                            text.text = (progress*100.0f).ToString("N0")+"%";
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Restarts through AbortMission first, then logs the analytics event.
    /// </summary>
    public void ClickBtnBackInGameplay()
    {
        AbortMission();
        StatisticsAnalytics.CustomEvent("Gameplay_PlayAgain");
    }
}
