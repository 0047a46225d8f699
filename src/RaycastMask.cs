/*
 * Filters UI raycasts on an Image so that hits count only where the sprite's texel under the
 * pointer has alpha above zero, and, for Filled images, only inside the filled part.
 * IsRaycastLocationValid turns the screen point into a bottom-left-based position in the
 * RectTransform. It then maps that position to a texel of the sprite's texture rect according to
 * the Image type, and reads the texel. The sprite is re-read on every call, so sprite swaps apply
 * at once, while the Image is cached in Start. If the texture is not readable, every query is
 * rejected and an error is logged.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter {
    private Image          m_Image;
    private Sprite         m_Sprite;

    public bool IsRaycastLocationValid(Vector2 screenPosition, Camera eventCamera)
    {
        m_Sprite = m_Image.sprite;

        RectTransform thisRectTransform = (RectTransform)this.transform;

        Vector2 localPositionInRect;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            thisRectTransform, screenPosition, eventCamera, out localPositionInRect);
        // Shifts the pivot-relative local point so that (0,0) is the rect's bottom-left. With
        // width 200 and pivot x 0.5, a local x of -100 becomes 0 and 100 becomes 200.
        Vector2 alignedPosition = new Vector2(
            localPositionInRect.x + thisRectTransform.pivot.x * thisRectTransform.rect.width,
            localPositionInRect.y + thisRectTransform.pivot.y * thisRectTransform.rect.height);

        Rect texRect  = m_Sprite.textureRect;
        Rect rectRect = thisRectTransform.rect;
        
        Vector2Int reference = new Vector2Int(0, 0);

        // normalize position to make further calculations easier
        Vector2 normPos = new Vector2(alignedPosition.x / rectRect.width, alignedPosition.y / rectRect.height);
        
        bool valid = false;
        // different types need different types of handling
        switch(m_Image.type) {
            case Image.Type.Filled:
                // Filled images sample the whole sprite stretched over the rect, the same way as
                // Simple.
                reference = new Vector2Int(
                    Mathf.FloorToInt(texRect.x + (texRect.width  * normPos.x)), 
                    Mathf.FloorToInt(texRect.y + (texRect.height * normPos.y)));
                // fill mode only exists for filled types
                if (m_Image.fillMethod == Image.FillMethod.Horizontal ||
                    m_Image.fillMethod == Image.FillMethod.Vertical) {
                    float normalPos = 0f;
                    switch (m_Image.fillMethod) {
                        case Image.FillMethod.Horizontal:
                            normalPos = normPos.x;
                            break;
                        case Image.FillMethod.Vertical:
                            normalPos = normPos.y;
                            break;
                    }

                    // Origin 0 fills from the left or bottom, so points up to fillAmount pass.
                    // Origin 1 fills from the other end, so with fillAmount 0.3 only points at 0.7
                    // or above pass.
                    valid = (m_Image.fillOrigin == 0 && normalPos <= m_Image.fillAmount ||
                             m_Image.fillOrigin == 1 && normalPos >= (1f - m_Image.fillAmount));
                }
                else {
                    // Radial fills: fillPosition is the point relative to the corner, edge
                    // midpoint or center the fill pivots on. offset is the angle where the fill
                    // starts, and tau is the full sweep (a quarter, half or whole turn).
                    Vector2 fillCenter = new Vector2(0.5f, 0.5f);
                    Vector2 fillPosition = new Vector2();
                    float sample = 0f;
                    float offset = 0f;
                    float tau = 0f;

                    switch (m_Image.fillMethod) {
                        case Image.FillMethod.Radial90:
                            tau = 0.25f * Mathf.PI * 2;
                            switch ((Image.Origin90)m_Image.fillOrigin) {
                                case Image.Origin90.BottomLeft:
                                    fillPosition = normPos;
                                    offset = 0f;
                                    break;
                                case Image.Origin90.BottomRight:
                                    fillPosition = normPos + Vector2.left;
                                    offset = Mathf.PI / 2f;
                                    break;
                                case Image.Origin90.TopLeft:
                                    fillPosition = normPos + Vector2.down;
                                    offset = -Mathf.PI / 2f;
                                    break;
                                case Image.Origin90.TopRight:
                                    fillPosition = normPos - Vector2.one;
                                    offset = -Mathf.PI;
                                    break;
                            }
                            break;
                        case Image.FillMethod.Radial180:
                            tau = 0.5f * Mathf.PI * 2;

                            switch ((Image.Origin180)m_Image.fillOrigin) {
                                case Image.Origin180.Bottom:
                                    // For half-circle fills, one axis is doubled and recentered so
                                    // the midpoint of the pivot edge becomes the origin.
                                    fillPosition = new Vector2(normPos.x * 2f - 1f, normPos.y);
                                    offset = 0f;
                                    break;
                                case Image.Origin180.Right:
                                    fillPosition = new Vector2(normPos.x - 1f, normPos.y * 2f - 1f);
                                    offset = Mathf.PI / 2;
                                    break;
                                case Image.Origin180.Left:
                                    fillPosition = new Vector2(normPos.x, normPos.y * 2f - 1f);
                                    offset = -Mathf.PI / 2f;
                                    break;
                                case Image.Origin180.Top:
                                    fillPosition = new Vector2(normPos.x * 2f - 1f, normPos.y - 1f);
                                    offset = -Mathf.PI;
                                    break;
                            }
                            break;
                        case Image.FillMethod.Radial360:
                            // The whole rect is rescaled to -1..1 around its center.
                            fillPosition = new Vector2(normPos.x * 2f - 1f, normPos.y * 2f - 1f);
                            tau = 1f * Mathf.PI * 2f;

                            switch ((Image.Origin360)m_Image.fillOrigin) {
                                case Image.Origin360.Bottom:
                                    offset = -Mathf.PI / 2f;
                                    break;
                                case Image.Origin360.Left:
                                    offset = -Mathf.PI;
                                    break;
                                case Image.Origin360.Right:
                                    offset = 0;
                                    break;
                                case Image.Origin360.Top:
                                    offset = Mathf.PI / 2f;
                                    break;
                            }
                            break;
                    }

                    // Atan2 gives an angle in -π..π. Angles below offset are lifted by a full
                    // turn, so every angle is measured from the start angle onward.
                    sample = Mathf.Atan2(fillPosition.y, fillPosition.x);

                    if (sample < offset)
                        sample += 2f * Mathf.PI;

                    // Counter-clockwise, the filled wedge spans offset up to offset + tau ×
                    // fillAmount; clockwise, it spans the last fillAmount of the sweep. Example:
                    // Radial360 from Right (offset 0), counter-clockwise, fillAmount 0.25. normPos
                    // (0.75, 0.75) gives fillPosition (0.5, 0.5) and angle π/4, which is ≤ π/2, so
                    // the point passes.
                    valid = m_Image.fillClockwise
                        ? sample >= offset + tau * (1f - m_Image.fillAmount)
                        : sample <= offset + tau *      m_Image.fillAmount;
                }
                break;
            // Sliced: border holds sprite pixels as left, bottom, right, top. Points inside a
            // border map one rect unit to one texel, measured from the nearest edge; only the
            // middle is stretched. Example: rect width 300, texRect x 0 and width 100, left and
            // right borders 20. An aligned x of 160 gives 20 + (140 / 260) × 60 ≈ 52.3, floored to
            // 52.
            case Image.Type.Sliced:
                // on the slices it should pretend its simple
                Vector4 border = m_Sprite.border;

                //필받침 버그 예방
                valid = true;

                // calculate correct x pixel coord
                if(alignedPosition.x < border.x) reference.x = Mathf.FloorToInt(texRect.x + alignedPosition.x);
                else if(alignedPosition.x > rectRect.width - border.z) reference.x = Mathf.FloorToInt(texRect.x + texRect.width - (rectRect.width - alignedPosition.x));
                else reference.x = Mathf.FloorToInt(texRect.x + border.x + (((alignedPosition.x - border.x) / (rectRect.width  - border.x - border.z)) * (texRect.width  - border.x - border.z)));
                // y
                if(alignedPosition.y < border.y) reference.y = Mathf.FloorToInt(texRect.y + alignedPosition.y);
                else if(alignedPosition.y > rectRect.height - border.w) reference.y = Mathf.FloorToInt(texRect.y + texRect.height - (rectRect.height - alignedPosition.y));
                else reference.y = Mathf.FloorToInt(texRect.y + border.y + (((alignedPosition.y - border.y) / (rectRect.height - border.y - border.w)) * (texRect.height - border.y - border.w)));

                break;
            case Image.Type.Simple:
            // Simple, Tiled and every other type stretch the whole sprite over the rect. With
            // texRect x 64, width 128 and normPos.x 0.5, x maps to floor(64 + 64) = 128.
            default:
                valid = true;
                reference = new Vector2Int(
                    Mathf.FloorToInt(texRect.x + (texRect.width  * normPos.x)), 
                    Mathf.FloorToInt(texRect.y + (texRect.height * normPos.y)));
                break;
        }
        
        try {
            // Any non-zero alpha counts as a hit. GetPixel throws UnityException on a texture that
            // is not readable, which is handled by the catch below.
            valid &= m_Sprite.texture.GetPixel(reference.x, reference.y).a > 0.0f;

            return valid;
        }
        catch(UnityException) {
            Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'");
            return false;
        }
    }
   
    /// <summary>
    /// IsRaycastLocationValid reads m_Image, so it depends on Start having run first.
    /// </summary>
    private void Start() {
        m_Image = GetComponent<Image>();
    }
}
