/*
 * Animates a renderer's main texture in one of two modes, chosen each frame by Update. In
 * sprite-sheet mode, Start scales the texture to show one cell of a rows by columns grid, and
 * AnimateSpriteSheet steps the offset to the next cell. In texture mode, AnimateTexture scrolls
 * the offset at a constant speed. When the root object has a Rigidbody2D, sprite-sheet mode also
 * rotates the object by that body's velocity.
 */
using UnityEngine;

public class TextureAnimation : MonoBehaviour {

    Renderer rend;
    int area;
    int xIndex;
    int yIndex;
    int lastIndex;
    Vector2 offset;

    public int rows;
    public int columns;
    public int fps;

    public bool isSpriteSheet;
    public bool isTexture;
    public bool fixScale;

    Rigidbody2D rb;

    public float xScaleMultiplier = 1f;
    public float yScaleMultiplier = 1f;

    public float xSpeed = 0.1f;
    public float ySpeed = 0.1f;

    void Start () {
        rend = GetComponent<Renderer>();
        if (isSpriteSheet)
        {
            // Shows one cell per frame. For example, 4 columns and 2 rows give a scale of (0.25,
            // 0.5) and an area of 8 cells.
            rend.material.SetTextureScale("_MainTex", new Vector2(xScaleMultiplier / columns, yScaleMultiplier / rows));
            area = rows * columns;
        }
        rb = transform.root.GetComponent<Rigidbody2D>();
        if (isTexture && fixScale)
        {
            // The local scale's y goes into the texture's x scale, and x into y.
            rend.material.SetTextureScale("_MainTex", new Vector2(transform.localScale.y, transform.localScale.x));
        }
    }

    public void AnimateSpriteSheet()
    {
        // In the editor, scale and area are recomputed every frame, so inspector changes to rows
        // or columns show without restarting.
        if (Application.isEditor)
        {
            rend.material.SetTextureScale("_MainTex", new Vector2(xScaleMultiplier / columns, yScaleMultiplier / rows));
            area = rows * columns;
        }
        // Requires area to be non-zero, since int modulo by zero throws. The frame number only
        // decides when to step: each change moves one cell, even if several frames were skipped.
        int frameIndex = (int)(Time.time * fps) % area;
        if (frameIndex != lastIndex)
        {
            xIndex++;
            if (xIndex >= columns)
            {
                yIndex++;
                xIndex = 0;
            }
            if (yIndex >= rows)
            {
                yIndex = 0;
            }
            // For example, xIndex 1 of 4 columns and yIndex 1 of 2 rows give an offset of (0.25,
            // 0.5).
            offset = new Vector2((float)xIndex / (float)columns, (float)yIndex / (float)rows);
            rend.material.SetTextureOffset("_MainTex", offset);
        }
        lastIndex = frameIndex;
        if (rb != null)
        {
            transform.Rotate(rb.velocity.y / 10f, rb.velocity.x / 10f, rb.velocity.y + rb.velocity.x);
        }
    }

    public void AnimateTexture()
    {
        offset = rend.material.GetTextureOffset("_MainTex");
        // Scaling by deltaTime keeps the speed independent of frame rate. An xSpeed of 0.1 scrolls
        // one full texture width every 10 seconds.
        offset = new Vector2(offset.x + xSpeed * Time.deltaTime, offset.y + ySpeed * Time.deltaTime);
        rend.material.SetTextureOffset("_MainTex", offset);
    }

    void Update () {
        // Sprite-sheet mode wins when both flags are set.
        if (isSpriteSheet)
        {
            AnimateSpriteSheet();
            return;
        }
        if (isTexture)
        {
            AnimateTexture();
        }
    }
}
