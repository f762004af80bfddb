/*
 * Collects each frame's pointer input into a small reusable array of TouchEvent records and
 * delivers it to the active room. Update calls DetectTouch, which rewrites the first
 * numTouchEvents slots, from the mouse in the editor or Windows player and from touches elsewhere.
 * It then calls HandleTouch, which reads only those slots and calls the room's OnTouch, OnHold or
 * OnRelease. Input reaches a room only while the game controller is playing or initialising and
 * the pointer is not over UI.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchEvent
{
    /// <summary>
    /// State codes stored in TouchEvent.state; a new record starts as INVALID, which HandleTouch
    /// never dispatches.
    /// </summary>
    public static int STATE_INVALID = 0;
    public static int STATE_TOUCHED = 1;
    public static int STATE_RELEASED = 2;
    public static int STATE_HOLD = 3;

    public Vector2 location;
    public int state;
    public int id;

    public TouchEvent()
    {
        state = STATE_INVALID;
    }
}

public class InputManager : Singleton<InputManager>
{
    private int numTouchEvents;
    /// <summary>
    /// A pool of five records, created on the first DetectTouch and reused every frame. Only the
    /// first numTouchEvents entries are current; the rest hold stale data.
    /// </summary>
    public TouchEvent[] touches;

	private InputManager() {}

    public bool Init()
    {
        numTouchEvents = 0;
        return true;
    }

    public void Update()
    {       
        DetectTouch();
        HandleTouch();
    }

    // Functions
    void InitTouch()
    {
        touches = new TouchEvent[5];
        for (int i = 0; i < touches.Length; i++)
        {
            touches[i] = new TouchEvent();
        }
    }
    void DetectTouch()
    {
        numTouchEvents = 0;
        if (touches == null)
        {
            InitTouch();
        }
		// The mouse path yields at most two events, one per button, left first. For each button a
		// press outranks holding, which outranks release, and id is left as it was.
		if (Application.isEditor || (Application.platform == RuntimePlatform.WindowsPlayer) ) {
			if (Input.GetMouseButtonDown (0)) {
				touches [numTouchEvents].state = TouchEvent.STATE_TOUCHED;
				touches [numTouchEvents].location = Input.mousePosition;
				numTouchEvents++;
			}
			else if (Input.GetMouseButton (0)) {
				touches [numTouchEvents].state = TouchEvent.STATE_HOLD;
				touches [numTouchEvents].location = Input.mousePosition;
				numTouchEvents++;
			}
			else if (Input.GetMouseButtonUp (0)) {
				touches [numTouchEvents].state = TouchEvent.STATE_RELEASED;
				touches [numTouchEvents].location = Input.mousePosition;
				numTouchEvents++;
			}

            if (Input.GetMouseButtonDown(1))
            {
                touches[numTouchEvents].state = TouchEvent.STATE_TOUCHED;
                touches[numTouchEvents].location = Input.mousePosition;
                numTouchEvents++;
            }
            else if (Input.GetMouseButton(1))
            {
                touches[numTouchEvents].state = TouchEvent.STATE_HOLD;
                touches[numTouchEvents].location = Input.mousePosition;
                numTouchEvents++;
            }
            else if (Input.GetMouseButtonUp(1))
            {
                touches[numTouchEvents].state = TouchEvent.STATE_RELEASED;
                touches[numTouchEvents].location = Input.mousePosition;
                numTouchEvents++;
            }       
        }
        else {
            // The touch path stops once all five slots are filled and skips cancelled touches
            // without using a slot. A phase not matched below is stored as INVALID, so it is
            // counted but ignored later.
            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touches.Length; i++ )
                {
                    if (numTouchEvents >= touches.Length)
                    {
                        break;
                    }

                    Touch touch = Input.touches[i];
                    if (touch.phase == TouchPhase.Canceled)
                    {
                        continue;
                    }

                    touches[numTouchEvents].location = touch.position;
                    touches[numTouchEvents].id = touch.fingerId;

                    if (touch.phase == TouchPhase.Began)
                    {
                        touches[numTouchEvents].state = TouchEvent.STATE_TOUCHED;
                    }
                    else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                    {
                        touches[numTouchEvents].state = TouchEvent.STATE_HOLD;
                    }
                    else if (touch.phase == TouchPhase.Ended)
                    {
                        touches[numTouchEvents].state = TouchEvent.STATE_RELEASED;
                    }
                    else
                    {
                        touches[numTouchEvents].state = TouchEvent.STATE_INVALID;
                    }

                    numTouchEvents++;
                }
            }
        }
    }

    void HandleTouch()
    {
        // In the editor or Windows player, a pointer over UI drops every event of the frame, not
        // just one.
        if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            if (EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }
        }

        for (int i = 0; i < numTouchEvents; ++i)
        {            
            TouchEvent touch = touches[i];

            if (!Application.isEditor && Application.platform != RuntimePlatform.WindowsPlayer) 
            {
                // On touch devices a touch that lands over UI is skipped; later touches in that
                // frame are still handled.
                if(EventSystem.current.IsPointerOverGameObject(touch.id))
                    continue;
            }
            
            GameController gc = SingletonBehaviour<GameController>.Instance();
            Room room = null;
            if (gc!=null)
            {
                // The room is fetched only in PLAYING or INIT, so in any other state events are
                // read but go nowhere. Example: a left click pressed in PLAYING gives one TOUCHED
                // event and a single room.OnTouch call with the mouse position.
                if (gc.GetGameState() == GameController.eGameState.PLAYING
                    || gc.GetGameState() == GameController.eGameState.INIT )
                {
                    room = gc.GetActiveRoom();
                }
            }

            if (touch.state == TouchEvent.STATE_TOUCHED)
            {
                if (room != null && gc.GetGameState() != GameController.eGameState.PAUSE)
                    room.OnTouch(touch.location);
            }
            else if (touch.state == TouchEvent.STATE_HOLD)
            {
                if (room != null && gc.GetGameState() != GameController.eGameState.PAUSE)
                    room.OnHold(touch.location);
            }
            else if (touch.state == TouchEvent.STATE_RELEASED)
            {
                if (room != null && gc.GetGameState() != GameController.eGameState.PAUSE)
                    room.OnRelease(touch.location);
            }
        }
    }
}
