/*
 * Moves a helper sprite through a small state machine: asleep and unparented, flying in along
 * InPath while parented to the camera, hinting for three seconds, then flying back out along
 * OutPath to sleep again. FollowUp starts the cycle and Unfollow jumps to the fly-out.
 * OnStateChanged handles entry actions such as reparenting, showing the hint child and sound.
 * Update advances distance and timers each frame.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class KAI : MonoBehaviour
{
    enum KAIState
    {
        KSINIT = 0,

        KSSLEEP,
        KSHINTING,
        KSFOLLOWINGUP,
        KSUNFOLLOWING
    };

    [SerializeField]
    public AnimationCurve InPath;

    [SerializeField]
    public AnimationCurve OutPath;

    [SerializeField]
    public float InSpeed;

    [SerializeField]
    public float OutSpeed;

    [SerializeField]
    public Vector2 OffsetScreenCenter;  //通过屏幕偏移量调节小精灵位置

    GameObject _goFollowing;

    /// <summary>
    /// Horizontal travel in world units. _curDistance counts down from it on the way in and back up
    /// to it on the way out.
    /// </summary>
    float _startDistance = 9.8f;
    float _curDistance;
    float _yfactor = 3f;

    Vector2 _worldOffset;
    KAIState _myState;

    float _screenFadeinTimer;
    float _hintTimer;
   
    void SetState(KAIState newState)
    {
        // Setting the current state again does nothing, so entry actions such as playing the sound
        // run once per transition.
        if (_myState != newState)
        {
            _myState = newState;
            OnStateChanged();
        }
    }

    void OnStateChanged()
    {
        if (_myState == KAIState.KSSLEEP)
        {
            _curDistance = _startDistance;
            transform.parent = null;

            _goFollowing = null;
        }

        if (_myState == KAIState.KSFOLLOWINGUP)
        {
            Vector3 vBackupScale = transform.localScale;
            // FollowUp must set _goFollowing before this runs. Reparenting alters localScale to
            // keep the world scale, so the saved local scale is put back afterwards.
            transform.parent = _goFollowing.transform;
            transform.localScale = vBackupScale;

            transform.GetChild(0).gameObject.SetActive(false);

            if (GetComponent<AudioSource>())
            {
                GetComponent<AudioSource>().Play();
            }
        }

        if (_myState == KAIState.KSUNFOLLOWING)
        {
            Animator _cScreenffect = transform.GetChild(0).GetComponentInChildren<Animator>();

            if (_cScreenffect)
            {
                _cScreenffect.Play("ScreenScalingIn");
            }
        }

        if (_myState == KAIState.KSHINTING)
        {
            transform.GetChild(0).gameObject.SetActive(true);           //小精灵开始提示
            _hintTimer = 3f;

            Text ttHint = this.GetComponentInChildren<Text>() as Text;
            if (ttHint)
            {
                Room _cRoom = SingletonBehaviour<GameController>.Instance().GetActiveRoom();
                if (_cRoom)
                {
                    cfgKAI _cfgKAI = Singleton<GameManager>.Instance().GetConfigsCenter().GetComponent<cfgKAI>();
                    if (_cfgKAI)
                    {

                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Searches TipMap in order and returns the AITip of the first entry whose RoomID matches.
    /// Returns an empty string when nothing matches or the config is missing.
    /// </summary>
    string findRoomAITip(int roomID)
    {
        String strHint = String.Empty;
        cfgKAI _cfgKAI = Singleton<GameManager>.Instance().GetConfigsCenter().GetComponent<cfgKAI>();
        if (_cfgKAI)
        {
            for (int i = 0; i < _cfgKAI.TipMap.Length; ++i)
            {
                if (_cfgKAI.TipMap[i].RoomID == roomID)
                {
                    strHint = _cfgKAI.TipMap[i].AITip;

                    break;
                }
            }
        }
        return strHint;
    }

    public void FollowUp(GameObject target)
    {
        _goFollowing = target;
        GameObject _goCamera = GameCamera.Instance.gameObject;
        // When the camera object exists it replaces the given target, so the sprite attaches under
        // the camera.
        if (_goCamera)
            _goFollowing = _goCamera;

        SetState(KAIState.KSFOLLOWINGUP);
    }

    public void Unfollow()
    {
        SetState(KAIState.KSUNFOLLOWING);
    }

    void Awake()
    {
    }

    void Start()
    {
        // Converts screen pixels to world units, since orthographicSize is half the view height.
        // With size 5 on a 1080-pixel-high screen the factor is 5/540, so an offset of 108 pixels
        // becomes 1 unit.
        float yoffFactor = Camera.main.orthographicSize / (Screen.height / 2f); //世界单位：屏幕像素
        _worldOffset.y = OffsetScreenCenter.y * yoffFactor;

        float xoffFactor = Camera.main.orthographicSize / (Screen.width / 2f);  //世界单位：屏幕像素
        _worldOffset.x = OffsetScreenCenter.x * xoffFactor;

        SetState(KAIState.KSSLEEP);         //默认睡眠
    }

    // Update is called once per frame
    void Update()
    {
        if (_myState == KAIState.KSFOLLOWINGUP)
        {
            if (_curDistance > 0)
            {
                _curDistance -= InSpeed * Time.deltaTime;
                // Progress runs from 0 to 1 as the distance shrinks. With InSpeed 4.9, the 9.8
                // units take 2 s, and at 1 s the curve is sampled at 0.5.
                float fypath = InPath.Evaluate((_startDistance - _curDistance) / _startDistance);

                // X is negative, so the sprite closes in from the parent's left; its height is the
                // curve value times _yfactor plus the y offset.
                Vector3 curPos = new Vector3(-(_curDistance + _worldOffset.x), (fypath * _yfactor) + _worldOffset.y);
                transform.localPosition = curPos;
            }
            else
            {
                SetState(KAIState.KSHINTING);
            }
        }

        if (_myState == KAIState.KSUNFOLLOWING)
        {
            if (_curDistance < _startDistance)
            {
                _curDistance += OutSpeed * Time.deltaTime;
                float fypath = OutPath.Evaluate((_startDistance - _curDistance) / _startDistance);

                Vector3 curPos = new Vector3(-(_curDistance + _worldOffset.x), (fypath * _yfactor) + _worldOffset.y);
                transform.localPosition = curPos;
            }
            else
            {
                SetState(KAIState.KSSLEEP);
            }
        }
        if (_myState == KAIState.KSHINTING)
        {
            if(_hintTimer>0)
            {
                _hintTimer -= Time.deltaTime;
            }
            else
            {
                SetState(KAIState.KSUNFOLLOWING);
            }
        }
    }
}
