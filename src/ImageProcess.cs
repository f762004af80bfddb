/*
 * Filters that each return a new ARGB32 texture with mipmaps, the same size as the input, and
 * leave the input unchanged. The source texture must be readable. Sepia, grayscale and negative
 * transform each pixel on its own, using the array from GetPixels. Pixelate fills square blocks
 * with GetPixel and SetPixel. Each filter calls Apply once at the end to upload its result.
 */
using UnityEngine;

public static class ImageProcess
{
    public static Texture2D SetSepia(Texture2D t)
    {
        Texture2D tMod = new Texture2D(t.width, t.height, TextureFormat.ARGB32, true);
        Color[] colorsToTransform = t.GetPixels();


        for (int i = 0, n = colorsToTransform.Length; i < n; i++)
        {
            // Alpha is kept so transparency survives. The grayscale and negative filters use the
            // three-argument Color constructor, which sets alpha to 1.
            float alpha = colorsToTransform[i].a;

            //Get grayscale value
            float luminance = (colorsToTransform[i].r * 0.299f) + (colorsToTransform[i].g * 0.587f) + (colorsToTransform[i].b * 0.114f);

            //Convert the grayscale value back into a color
            Color colorGrayscale = new Color(luminance, luminance, luminance);

            //Finally, apply sepia tints to grayscale for the typical brownish tint
            colorsToTransform[i] = new Color(colorGrayscale.r * 1f, colorGrayscale.g * 0.95f, colorGrayscale.b * 0.82f, alpha);
        }

        tMod.SetPixels(colorsToTransform);
        tMod.Apply();

        return tMod;
    }

    public static Texture2D SetGrayscale(Texture2D t)
    {
        Texture2D tMod = new Texture2D(t.width, t.height, TextureFormat.ARGB32, true);
        Color[] colorsToTransform = t.GetPixels();


        for (int i = 0, n = colorsToTransform.Length; i < n; i++)
        {
            // This is a plain average rather than a weighted one: (0.9, 0.3, 0.0) becomes 0.4 in
            // every channel.
            colorsToTransform[i] = new Color(
                (colorsToTransform[i].r + colorsToTransform[i].g + colorsToTransform[i].b) / 3.0f,
                (colorsToTransform[i].r + colorsToTransform[i].g + colorsToTransform[i].b) / 3.0f,
                (colorsToTransform[i].r + colorsToTransform[i].g + colorsToTransform[i].b) / 3.0f);
        }

        tMod.SetPixels(colorsToTransform);
        tMod.Apply();

        return tMod;
    }

    public static Texture2D SetPixelate(Texture2D t, int size)
    {
        Texture2D tMod = new Texture2D(t.width, t.height, TextureFormat.ARGB32, true);
        Rect rTo = new Rect(0, 0, t.width, t.height);

        // loop through each pixel using square chunks of size
        for (int x = (int)rTo.x; x < rTo.x + rTo.width && x < t.width; x += size)
        {
            // Both loops advance by size, so size must be at least 1 or they never move forward.
            for (int y = (int)rTo.y; y < rTo.y + rTo.height && y < t.height; y += size)
            {
                // Get the middle pixel from the square as the sample color
                int offsetX = size / 2;
                // Samples the block's middle pixel: a size of 8 gives an offset of 4.
                int offsetY = size / 2;

                // take care of odd chunk sizes
                while (x + offsetX >= t.width)
                {
                    // Keeps the sample inside a block that is cut off at the edge. For example,
                    // with width 10, size 8 and a block at x=8, the offset falls from 4 to 1,
                    // which samples column 9.
                    offsetX--;
                }
                while (y + offsetY >= t.height)
                {
                    offsetY--;
                }

                // get and assign color
                Color pixel = t.GetPixel(x + offsetX, y + offsetY);

                // loop through a square using the chunk size, assigning each pixel the same color
                for (int indexX = x; indexX < x + size && indexX < t.width; indexX++)
                {
                    // The inner loops stop at the texture edge, so a partial block is filled only
                    // inside the bounds.
                    for (int indexY = y; indexY < y + size && indexY < t.height; indexY++)
                    {
                        tMod.SetPixel(indexX, indexY, pixel);
                    }
                }
            }
        }

        tMod.Apply();

        return tMod;
    }

    public static Texture2D SetNegative(Texture2D t)
    {
        Texture2D tMod = new Texture2D(t.width, t.height, TextureFormat.ARGB32, true);
        Color[] colorsToTransform = t.GetPixels();


        for (int i = 0, n = colorsToTransform.Length; i < n; i++)
        {
            Color c = colorsToTransform[i];
            // Inverts each channel: (0.2, 0.5, 1) becomes (0.8, 0.5, 0).
            colorsToTransform[i] = new Color(1 - c.r, 1 - c.g, 1 - c.b);
        }

        tMod.SetPixels(colorsToTransform);
        tMod.Apply();

        return tMod;
    }
}
