using UnityEngine;
using UnityEngine.Apple.ReplayKit;

/// <summary>
/// The HUD's record button (iPhone with ReplayKit only): one tap starts recording the run, the
/// next stops it. Global.VideoRecording tells the rest of the game a recording is running.
/// </summary>
public class VideoRecord : MonoBehaviour
{
    public void ClickBtnVideo()
    {
        if (Global.VideoRecording)
        {
            FinishVideo();
        }
        else if (ReplayKit.StartRecording())
        {
            Global.VideoRecording = true;
        }
    }

    /// <summary>
    /// Stops a running recording; the game-over screen can then preview it.
    /// </summary>
    public void FinishVideo()
    {
        if (!Global.VideoRecording)
            return;

        ReplayKit.StopRecording();
        Global.VideoRecording = false;
    }
}
