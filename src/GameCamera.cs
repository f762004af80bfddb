/*
 * Wraps the game camera as a lazily resolved singleton. Instance first looks for a scene object
 * named after the class, otherwise tries to instantiate a loaded resource, and then runs Init.
 * Init hides the secondary screen camera, makes this camera current and creates a screen-sized
 * render texture. GetScreenShot briefly enables the secondary camera, renders it into that texture
 * and hides it again. The follow, move and zoom companion components are looked up on first access
 * and then cached.
 */
using System;
using UnityEngine;

public class GameCamera : MonoBehaviour {
    const string PREFAB_PATH = "";

    public Camera m_screenCam;

    public GameObject   m_blackBG;

    static GameCamera   m_instance;
    /// <summary>
    /// Instance may be read before this object's Awake runs. The isInit guard in Init makes the
    /// extra call harmless, and Awake skips its own call once m_instance is set.
    /// </summary>
    public static GameCamera Instance { get { 
            string name = typeof(GameCamera).Name;
            if (m_instance == null) {
                GameObject go = GameObject.Find(name);
                if (go == null) {
                    go = GameObject.Instantiate(Resources.Load(String.Empty)) as GameObject;
                }
                if (go != null) {
                    m_instance = go.GetComponent<GameCamera>();
                    m_instance.Init();
                }
            }
            return m_instance;
        }
    }
	
    Camera              m_camera;
    public Camera Camera { get { 
            if (m_camera == null) {
                m_camera = GetComponent<Camera>();   
            }
            return m_camera;
        }
    }
    /// <summary>
    /// Reads activeInHierarchy, so it reports false when a parent of the backdrop is inactive, even
    /// if the backdrop itself was set active.
    /// </summary>
    public bool IsShowBG { get { return m_blackBG.activeInHierarchy; } set { m_blackBG.SetActive(value); } }

    CameraFollow        m_follow;
    public CameraFollow Follower { get { 
            if (m_follow == null) {
                m_follow = GetComponent<CameraFollow>();   
            }
            return m_follow;
        }
    }
    CameraMove          m_move;
    public CameraMove Mover { get { 
            if (m_move == null) {
                m_move = GetComponent<CameraMove>();   
            }
            return m_move;
        }
    }
    CameraZoom          m_zoom;
    public CameraZoom Zoomer { get {
            if (m_zoom == null) {
                m_zoom = GetComponent<CameraZoom>();   
            }
            return m_zoom;
        } 
    }

    bool isInit = false;

    RenderTexture m_screenShotTexture;

    void Awake() {
        if (m_instance == null) {
            m_instance = this;
            m_instance.Init();
        }
    }

    /// <summary>
    /// GetScreenShot relies on this having run, because the target texture is only created here.
    /// </summary>
    public void Init() {
        if (isInit) {
            return;
        }
        m_screenCam.gameObject.SetActive(false);
        Camera.SetupCurrent(Camera);
        // Sized from the screen at Init time with a 24-bit depth buffer. A later resolution change
        // does not resize it.
        m_screenShotTexture = new RenderTexture(Screen.width, Screen.height, 24);

        isInit = true;
    }

    public RenderTexture GetScreenShot() {
        // Matches the main camera's zoom so the capture frames the same area.
        m_screenCam.orthographicSize = Camera.orthographicSize;
        m_screenCam.gameObject.SetActive(true);
        m_screenCam.targetTexture = m_screenShotTexture;
        m_screenCam.Render();
        // Clearing the target and deactivating the camera keeps it from rendering into the texture
        // or onto the screen every frame. Each call overwrites and returns the same texture.
        m_screenCam.targetTexture = null;
        m_screenCam.gameObject.SetActive(false);
        return m_screenShotTexture;
    }
}
