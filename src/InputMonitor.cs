/*
 * Plays a click sound when a left mouse press, or the start of the first touch, lands over UI and
 * the EventSystem's currently selected object has a Button. Awake gives the sound its own child
 * object carrying an AudioSource.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using UnityEngine.UI;

public class InputMonitor : MonoBehaviour {
    public AudioClip m_soundButtonClicked;

    private GameObject oAudioSrc_;
    private AudioSource audioSrc_;


	public InputMonitor(){}
	
    // Use this for initialization
    void Awake()
    {
        oAudioSrc_ = new GameObject();

        audioSrc_ = oAudioSrc_.AddComponent<AudioSource>();
        oAudioSrc_.transform.SetParent(this.transform);
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if(EventSystem.current.IsPointerOverGameObject())
            {
                GameObject itemButton = EventSystem.current.currentSelectedGameObject;
                if (itemButton != null && null != itemButton.GetComponent<Button>())
                {
                    // PlayOneShot lets clicks overlap instead of cutting off a sound already
                    // playing.
                    audioSrc_.PlayOneShot(m_soundButtonClicked);
                }
            }
        }

        if (Input.touchCount > 0)
        {
            // Only the first touch is checked, and only in the frame it begins, so other fingers
            // never trigger the sound.
            if(Input.GetTouch(0).phase == TouchPhase.Began)
            {
                if(EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                {
                    GameObject itemButton = EventSystem.current.currentSelectedGameObject;
                    if (itemButton != null && null != itemButton.GetComponent<Button>())
                    {
                        audioSrc_.PlayOneShot(m_soundButtonClicked);
                    }
                }
            }
        }
    }
}
