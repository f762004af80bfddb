/*
 * Fills the title screen counters: unlocked over total characters, unlocked over total rooms, and
 * the best saved score. It refreshes on Start and on every enable, and skips any label that is not
 * assigned.
 */
using UnityEngine;
using UnityEngine.UI;


public class LogoScreen : MonoBehaviour
{
    [SerializeField]
    private Text MinionsNumber;

    [SerializeField]
    private Text RoomsNumber;

    [SerializeField]
    private Text BestScore;

    void Start()
    {
        RefreshData();

        

    }

    void OnEnable()
    {
        RefreshData();
    }

    public void RefreshData()
    {
        if(MinionsNumber != null)
        {
            int totalCount = Singleton<CharacterManager>.Instance().GetCount();
            int unlockedCount = Singleton<CharacterManager>.Instance().GetUnlockedCount();
            // Example: 3 unlocked out of 12 reads "3/12".
            MinionsNumber.text = unlockedCount.ToString() + "/" + totalCount.ToString();
        }

        if (RoomsNumber != null)
        {
            int totalCount = Singleton<RoomManager>.Instance().GetCount();
            int unlockedCount = Singleton<RoomManager>.Instance().GetUnlockedCount();
            RoomsNumber.text = unlockedCount.ToString() + "/" + totalCount.ToString();
        }

        if (BestScore != null)
        {
            // Reads the BestScore key from PlayerPrefs, using 0 when nothing has been saved.
            int Score = PlayerPrefs.GetInt("BestScore", 0);
            BestScore.text = Score.ToString();
        }
    }    
}
