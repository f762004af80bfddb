/*
 * Shows one prefab from ScreenList at a time as a child of this object and cycles through them
 * with LeftSwitch and RightSwitch. Start creates the first screen. Each switch wraps the index
 * around at either end, destroys the current instance and instantiates the new one at the local
 * origin. _curScreen and _curScreenIndex are the state shared by these calls.
 */
using UnityEngine;

public class StartRoomMonitor : MonoBehaviour
{
    [SerializeField]
    public Transform[] ScreenList;

    private Transform _curScreen;

    /// <summary>
    /// Stays within 0 to ScreenList.Length - 1, and starts at the first screen.
    /// </summary>
    private int _curScreenIndex = 0;

    // Use this for initialization
    private void Start()
    {
        // An empty ScreenList leaves nothing shown.
        if(_curScreenIndex < ScreenList.Length)
        {
            _curScreen = Instantiate(ScreenList[_curScreenIndex], transform.position, Quaternion.identity);
            _curScreen.transform.SetParent(transform);
            _curScreen.transform.localPosition = Vector3.zero;
        }
    }

    // Handle Switch Left Trigger
    public void LeftSwitch()
    {
        // With zero or one screen a switch does nothing, so a single screen stays in place.
        if(ScreenList.Length > 1)
        {
            // Update current Index
            if (_curScreenIndex > 0)
            {
                _curScreenIndex--;
            }
            else
            {
                // Wraps backward: with three screens, index 0 becomes 2.
                _curScreenIndex = ScreenList.Length - 1;
            }

            // Destroy current screen
            if(_curScreen != null)
            {
                // Unity defers Destroy until the end of the frame, so the old and new screens
                // exist together briefly.
                Destroy(_curScreen.gameObject);
            }

            // Create new working
            _curScreen = Instantiate(ScreenList[_curScreenIndex], transform.position, Quaternion.identity);
            _curScreen.transform.SetParent(transform);
            // Resetting localPosition after SetParent centres the screen on this object.
            _curScreen.transform.localPosition = Vector3.zero;
        }
    }

    // Handle Switch right Trigger
    public void RightSwitch()
    {
        if (ScreenList.Length > 1)
        {
            // Update Current index
            if (_curScreenIndex < ScreenList.Length - 1)
            {
                _curScreenIndex++;
            }
            else
            {
                // Wraps forward: with three screens, index 2 becomes 0.
                _curScreenIndex = 0;
            }


            // Destroy current screen
            if (_curScreen != null)
            {
                Destroy(_curScreen.gameObject);
            }

            // Create new working
            _curScreen = Instantiate(ScreenList[_curScreenIndex], transform.position, Quaternion.identity);
            _curScreen.transform.SetParent(transform);
            _curScreen.transform.localPosition = Vector3.zero;
        }
    }

}
