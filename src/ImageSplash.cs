/*
 * Hides its own object a set delay after each enable, 1.2 s by default.
 */
using UnityEngine;

public class ImageSplash : MonoBehaviour
{
    public float delay = 1.2f;

    void OnEnable()
    {
        Invoke("Hide", delay);
    }

    void Hide()
    {
        gameObject.SetActive(false);
    }    
}
