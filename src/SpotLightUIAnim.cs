/*
 * Fades a tk2d sliced sprite's alpha from 0 to 0.6 over 0.6 seconds with iTween, optionally after
 * a delay, and keeps a button hidden until ShowClickButton is called.
 */
using UnityEngine;

public class SpotLightUIAnim : MonoBehaviour {

    public tk2dSlicedSprite sprite;
    public GameObject button;

    void OnEnable()
    {
        if (button)
        {
            button.SetActive(false);
        }
    }

    /// <summary>
    /// Resets the alpha to 0 so the next showing starts transparent. Hide triggers this too.
    /// </summary>
    void OnDisable()
    {
        tk2dSlicedSprite image = sprite.GetComponent<tk2dSlicedSprite>();
        image.color = new Color(image.color.r, image.color.g, image.color.b, 0f);
        if (button)
        {
            button.SetActive(false);
        }
    }

    public void ShowByAnim() {

        iTween.ValueTo(sprite.gameObject, iTween.Hash("from", 0, "to", 0.6, "time", 0.6f, "onupdate", "OnUpdateTween", "onupdatetarget", gameObject));
    }

    public void ShowAnimByDelay(float delay)
    {
        // Cancels any pending or running fade and clears the alpha, so repeated calls restart the
        // delay instead of stacking fades.
        CancelInvoke("ShowByAnim");
        iTween.Stop(sprite.gameObject);
        tk2dSlicedSprite image = sprite.GetComponent<tk2dSlicedSprite>();
        image.color = new Color(image.color.r, image.color.g, image.color.b, 0f);
        Invoke("ShowByAnim", delay);
    }

    /// <summary>
    /// Receives each iTween value and applies it as the sprite's alpha.
    /// </summary>
    void OnUpdateTween(float value)
    {
        tk2dSlicedSprite image = sprite.GetComponent<tk2dSlicedSprite>();
        image.color = new Color(image.color.r, image.color.g, image.color.b, value);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void ShowClickButton()
    {
        if (button)
        {
            button.SetActive(true);
        }
    }
}
