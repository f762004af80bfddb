/*
 * Tints the capsule's glass sprites from white toward magenta as a cooldown display. Start
 * collects the SpriteRenderers of the children cylinder_glass1 and cylinder_glass2. Cooldown
 * starts the fade, and ClearCooldown stops it and resets the glass to white.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainCapsule : MonoBehaviour {

    List<SpriteRenderer> glassRenderers = new List<SpriteRenderer>(); 

    void Start()
    {
        glassRenderers.Clear();

        for (int i=1; i < 3; ++i)
        {
            var child = transform.FindChild("cylinder_glass" + i.ToString());
            if (child != null)
            {
                var spriteRenderer = child.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    glassRenderers.Add(spriteRenderer);
                }
            }
        }
    }

    public void ClearCooldown()
    {
        // The coroutine was started by its name, so it can be stopped with the same string.
        StopCoroutine("lerpcolor");

        foreach (var renderer in glassRenderers)
        {
            renderer.color = Color.white;
        }
    }

    public void Cooldown()
    {
        StartCoroutine("lerpcolor");
    }

    IEnumerator lerpcolor()
    {
        float lerptime = 0;
        Color lerpMagenta = Color.magenta;

        if (glassRenderers.Count > 0)
        {
            while (true)
            {
                lerpMagenta = Color.Lerp(Color.white, Color.magenta, lerptime);
                foreach (var renderer in glassRenderers)
                {
                    renderer.color = lerpMagenta;
                }

                // Color.Lerp clamps its t to 1, so once lerptime reaches 1 the color equals
                // magenta exactly and the loop ends; adding half of deltaTime per frame, that
                // takes about two seconds.
                if (lerpMagenta.Equals(Color.magenta))
                   break;
                lerptime += Time.deltaTime / 2.0f;
                yield return null;
            }
        }
        yield return 0;
    }
}
