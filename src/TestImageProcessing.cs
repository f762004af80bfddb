/*
 * Applies ImageProcess filters to a target object's texture and puts the result back on it. Start
 * captures the original texture once, either from the Renderer material or else from the
 * SpriteRenderer sprite. Because tex is never reassigned, each filter works from that original
 * instead of stacking, and Reset restores it. When a sprite was captured, results are wrapped in a
 * new sprite with the original rect and a centered pivot; otherwise they replace the material's
 * main texture.
 */
using UnityEngine;

public class TestImageProcessing : MonoBehaviour
{
    /// <summary>
    /// This is the lower bound for the block size passed to SetPixelate, so a PixelateSize of 0 or
    /// 1 is raised to 2.
    /// </summary>
    private const int minSize = 2;

    public GameObject pic;

    private Texture2D tex;
    private Sprite s;
    public int PixelateSize;
    
    public readonly Vector2 PIVOT_CENTER = new Vector2(0.5f, 0.5f);

    void Start()
    {
        if (pic)
        {
            tex = pic.GetComponent<Renderer>().material.mainTexture as Texture2D;            
            // When the material has no Texture2D, the sprite's texture is used and s is set, which
            // sends every filter method down the sprite path.
            if (tex == null)
            {
                tex = pic.GetComponent<SpriteRenderer>().sprite.texture as Texture2D;
                s = pic.GetComponent<SpriteRenderer>().sprite;
            }
        }
    }

    public void Negative()
    {
        if (s)
        {                        
            pic.GetComponent<SpriteRenderer>().sprite = Sprite.Create(ImageProcess.SetNegative(tex), s.rect, PIVOT_CENTER);                  
        } else
        {                   
            pic.GetComponent<Renderer>().material.mainTexture = ImageProcess.SetNegative(tex);
        }
    }

    public void GrayScale()
    {
        if (s)
        {            
            pic.GetComponent<SpriteRenderer>().sprite = Sprite.Create(ImageProcess.SetGrayscale(tex), s.rect, PIVOT_CENTER);                  
        }
        else
        {
            pic.GetComponent<Renderer>().material.mainTexture = ImageProcess.SetGrayscale(tex);
        }
    }

    public void Pixelate()
    {
        if (s)
        {           
            Texture2D t = ImageProcess.SetPixelate(tex, Mathf.Max(minSize, PixelateSize));
            pic.GetComponent<SpriteRenderer>().sprite = Sprite.Create(t, s.rect, PIVOT_CENTER);
        }
        else
        {
            pic.GetComponent<Renderer>().material.mainTexture = ImageProcess.SetPixelate(tex, Mathf.Max(minSize, PixelateSize));
        }
    }

    public void Sepia()
    {
        if (s)
        {            
            pic.GetComponent<SpriteRenderer>().sprite = Sprite.Create(ImageProcess.SetSepia(tex), s.rect, PIVOT_CENTER);            
        }
        else
        {
            pic.GetComponent<Renderer>().material.mainTexture = ImageProcess.SetSepia(tex);
        }
    }

    public void Reset()
    {
        if (s)
        {           
            pic.GetComponent<SpriteRenderer>().sprite = Sprite.Create(tex, s.rect, PIVOT_CENTER);            
        }
        else
        {
            pic.GetComponent<Renderer>().material.mainTexture = tex;
        }
    }
}
