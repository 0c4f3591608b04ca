/*
 * Draws an Image as a nine-sliced sprite cut off by a horizontal or vertical fill amount.
 * OnPopulateMesh calls GenerateSliceFillImage, which falls back to one quad when the sprite has no
 * border. Otherwise it builds four x and four y cut positions in shared static scratch arrays and
 * pairs them with the sprite's outer and inner UVs. It then emits up to nine cells through
 * AddQuad, skipping cells beyond the fill and shortening the cell that straddles it.
 * GetAdjustedBorders shrinks the borders first when the rect is too small to hold them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Sprites;

public class SliceFillImage : Image
{
    /// <summary>
    /// Four cuts per axis: padded near edge, near border, far border, padded far edge. Static, so
    /// every instance shares them and each mesh build overwrites them.
    /// </summary>
    static readonly Vector2[] s_VertScratch = new Vector2[4];
    /// <summary>
    /// UVs matching the four cuts: outer min, inner min, inner max, outer max.
    /// </summary>
    static readonly Vector2[] s_UVScratch = new Vector2[4];
	
    /// <summary>
    /// Replaces the base Image mesh with the slice-fill mesh, passing the preserveAspect setting.
    /// </summary>
    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        GenerateSliceFillImage(toFill, preserveAspect);
    }
    
    /// <summary>
    /// Appends corners in the order min-min, min-max, max-max, max-min after the existing vertices,
    /// then adds two triangles sharing the first and third corners.
    /// </summary>
    private static void AddQuad(VertexHelper vertexHelper, Vector2 posMin, Vector2 posMax, Color32 color, Vector2 uvMin, Vector2 uvMax)
    {
        int currentVertCount = vertexHelper.currentVertCount;
        vertexHelper.AddVert(new Vector3(posMin.x, posMin.y, 0f), color, new Vector2(uvMin.x, uvMin.y));
        vertexHelper.AddVert(new Vector3(posMin.x, posMax.y, 0f), color, new Vector2(uvMin.x, uvMax.y));
        vertexHelper.AddVert(new Vector3(posMax.x, posMax.y, 0f), color, new Vector2(uvMax.x, uvMax.y));
        vertexHelper.AddVert(new Vector3(posMax.x, posMin.y, 0f), color, new Vector2(uvMax.x, uvMin.y));
        vertexHelper.AddTriangle(currentVertCount, currentVertCount + 1, currentVertCount + 2);
        vertexHelper.AddTriangle(currentVertCount + 2, currentVertCount + 3, currentVertCount);
    }
    
    /// <summary>
    /// Single-quad path: positions come from GetDrawingDimensions and UVs from the sprite's outer
    /// UV; with no sprite all UVs are zero.
    /// </summary>
    private void GenerateSimpleSprite(VertexHelper vh, bool lPreserveAspect)
    {
        Vector4 drawingDimensions = GetDrawingDimensions(lPreserveAspect);
        Vector4 outerUV;
        if (overrideSprite != null)
        {
            outerUV = DataUtility.GetOuterUV(overrideSprite);
        }
        else
        {
            outerUV = Vector4.zero;
        }

        Color color = this.color;
        vh.Clear();
        vh.AddVert(new Vector3(drawingDimensions.x, drawingDimensions.y), color, new Vector2(outerUV.x, outerUV.y));
        vh.AddVert(new Vector3(drawingDimensions.x, drawingDimensions.w), color, new Vector2(outerUV.x, outerUV.w));
        vh.AddVert(new Vector3(drawingDimensions.z, drawingDimensions.w), color, new Vector2(outerUV.z, outerUV.w));
        vh.AddVert(new Vector3(drawingDimensions.z, drawingDimensions.y), color, new Vector2(outerUV.z, outerUV.y));
        vh.AddTriangle(0, 1, 2);
        vh.AddTriangle(2, 3, 0);
    }
    
    private Vector4 GetDrawingDimensions(bool shouldPreserveAspect)
    {
        // Padding and size are in sprite pixels; both are zero without a sprite.
        Vector4 padding = (overrideSprite == null) ? Vector4.zero : DataUtility.GetPadding(overrideSprite);
        Vector2 spriteSize = (overrideSprite == null) ? Vector2.zero : new Vector2(overrideSprite.rect.width, overrideSprite.rect.height);
        Rect pixelAdjustedRect = GetPixelAdjustedRect();
        int spriteWidth = Mathf.RoundToInt(spriteSize.x);
        int spriteHeight = Mathf.RoundToInt(spriteSize.y);
        // Fractions of the rect kept after trimming padding: a 100 px wide sprite with 10 px left
        // and 20 px right padding gives x 0.1 and z 0.8.
        Vector4 dimensions = new Vector4(padding.x / spriteWidth, padding.y / spriteHeight, (spriteWidth - padding.z) / spriteWidth, (spriteHeight - padding.w) / spriteHeight);
        // Shrinks the rect to the sprite's aspect, shifting it along the pivot. A 200x100 sprite
        // in a 100x100 rect gives height 50 and, with pivot y 0.5, y raised by 25.
        if (shouldPreserveAspect && spriteSize.sqrMagnitude > 0f)
        {
            float spriteAspect = spriteSize.x / spriteSize.y;
            float rectAspect = pixelAdjustedRect.width / pixelAdjustedRect.height;
            if (spriteAspect > rectAspect)
            {
                float height = pixelAdjustedRect.height;
                pixelAdjustedRect.height = pixelAdjustedRect.width * (1f / spriteAspect);
                pixelAdjustedRect.y += (height - pixelAdjustedRect.height) * rectTransform.pivot.y;
            }
            else
            {
                float width = pixelAdjustedRect.width;
                pixelAdjustedRect.width = pixelAdjustedRect.height * spriteAspect;
                pixelAdjustedRect.x += (width - pixelAdjustedRect.width) * rectTransform.pivot.x;
            }
        }

        // Converts the fractions to rect coordinates, e.g. left = rect.x + rect.width * 0.1.
        dimensions = new Vector4(pixelAdjustedRect.x + pixelAdjustedRect.width * dimensions.x, pixelAdjustedRect.y + pixelAdjustedRect.height * dimensions.y, pixelAdjustedRect.x + pixelAdjustedRect.width * dimensions.z, pixelAdjustedRect.y + pixelAdjustedRect.height * dimensions.w);
        return dimensions;
    }
    
    /// <summary>
    /// Axis 0 is x and axis 1 is y. When the two borders on an axis exceed the rect size, both
    /// shrink by the same ratio: width 50 with borders 40 and 20 gives ratio 50/60, so 33.3 and
    /// 16.7. A zero sum is left alone, which avoids dividing by zero.
    /// </summary>
    private Vector4 GetAdjustedBorders(Vector4 border, Rect rect)
    {
        for (int i = 0; i <= 1; i++)
        {
            float borderSum = border[i] + border[i + 2];
            if (rect.size[i] < borderSum && borderSum != 0f)
            {
                float scale = rect.size[i] / borderSum;
                border[i] *= scale;
                border[i + 2] *= scale;
            }
        }

        return border;
    }
    
    private void GenerateSliceFillImage(VertexHelper toFill, bool preserveAspect)
    {
        toFill.Clear();
        // A near-zero fill leaves the mesh empty.
        if (fillAmount < 0.001f)
        {
            return;
        }
        
        if (!hasBorder)
        {
            // Without borders the fill amount is not applied, and aspect is not preserved.
            GenerateSimpleSprite(toFill, false);
            return;
        }
        
        Vector4 outer;
        Vector4 inner;
        Vector4 padding;
        Vector4 adjustedBorders;
        if (overrideSprite != null)
        {
            outer = UnityEngine.Sprites.DataUtility.GetOuterUV(overrideSprite);
            inner = UnityEngine.Sprites.DataUtility.GetInnerUV(overrideSprite);
            padding = UnityEngine.Sprites.DataUtility.GetPadding(overrideSprite);
            adjustedBorders = overrideSprite.border;
        }
        else
        {
            outer = Vector4.zero;
            inner = Vector4.zero;
            padding = Vector4.zero;
            adjustedBorders = Vector4.zero;
        }

        Rect rect = GetPixelAdjustedRect();
        // Sprite borders are in pixels; dividing by pixelsPerUnit puts them in rect units before
        // they are fitted to the rect.
        adjustedBorders = GetAdjustedBorders(adjustedBorders / pixelsPerUnit, rect);
        padding /= pixelsPerUnit;
        // Outer cuts sit inside the padding; inner cuts sit at the borders, measured from the
        // rect's own origin.
        s_VertScratch[0] = new Vector2(padding.x, padding.y);
        s_VertScratch[3] = new Vector2(rect.width - padding.z, rect.height - padding.w);
        s_VertScratch[1].x = adjustedBorders.x;
        s_VertScratch[1].y = adjustedBorders.y;
        s_VertScratch[2].x = rect.width - adjustedBorders.z;
        s_VertScratch[2].y = rect.height - adjustedBorders.w;
        // Shifts the cuts from rect-local offsets by the rect's position, which depends on the
        // pivot.
        for (int index = 0; index < 4; index++)
        {
            s_VertScratch[index].x += rect.x;
            s_VertScratch[index].y += rect.y;
        }

        s_UVScratch[0] = new Vector2(outer.x, outer.y);
        s_UVScratch[1] = new Vector2(inner.x, inner.y);
        s_UVScratch[2] = new Vector2(inner.z, inner.w);
        s_UVScratch[3] = new Vector2(outer.z, outer.w);

        // Fill is measured against the full rect size, while xMin to yMax are the padded edges,
        // read before the loop clamps any cut.
        float width = rect.width;
        float height = rect.height;
        float xMin = s_VertScratch[0].x;
        float xMax = s_VertScratch[3].x;
        float yMin = s_VertScratch[0].y;
        float yMax = s_VertScratch[3].y;
        // i walks columns and j walks rows; cell (i, j) spans cuts i to i+1 and j to j+1, and (1,
        // 1) is the centre.
        for (int i = 0; i < 3; i++)
        {
            int i2 = i + 1;
            for (int j = 0; j < 3; j++)
            {
                if (!fillCenter && i == 1 && j == 1)
                {
                    continue;
                }

                int j2 = j + 1;
                // Fill fractions are measured against the full rect width from the padded left
                // edge. With width 100 and fill 0.5, columns starting past xMin + 50 are skipped, and
                // right edges beyond it are moved to xMin + 50.
                if (this.fillOrigin == 0 && this.fillMethod == FillMethod.Horizontal)
                {
                    if (((s_VertScratch[i].x - xMin) / width) > this.fillAmount)
                    {
                        continue;
                    }

                    if (((s_VertScratch[i2].x - xMin) / width) > this.fillAmount)
                    {
                        // The clamped cut stays in the scratch array, so later cells in the loop
                        // use the same edge.
                        s_VertScratch[i2].x = (this.fillAmount) * width + xMin;
                    }
                }
                else if (this.fillMethod == FillMethod.Horizontal)
                {
                    if (((xMax - s_VertScratch[i2].x) / width) > this.fillAmount)
                    {
                        continue;
                    }

                    if (((xMax - s_VertScratch[i].x) / width) > this.fillAmount)
                    {
                        s_VertScratch[i].x = xMax - (this.fillAmount) * width;
                    }
                }
                else if (this.fillOrigin == 0 && this.fillMethod == FillMethod.Vertical)
                {
                    if (((s_VertScratch[j].y - yMin) / height) > this.fillAmount)
                    {
                        continue;
                    }

                    if (((s_VertScratch[j2].y - yMin) / height) > this.fillAmount)
                    {
                        s_VertScratch[j2].y = (this.fillAmount) * height + yMin;
                    }
                }
                else if (this.fillMethod == FillMethod.Vertical)
                {
                    if (((yMax - s_VertScratch[j2].y) / height) > this.fillAmount)
                    {
                        continue;
                    }

                    if (((yMax - s_VertScratch[j].y) / height) > this.fillAmount)
                    {
                        s_VertScratch[j].y = yMax - (this.fillAmount) * height;
                    }
                }

                // UVs come from the unclamped UV cuts, so a shortened cell still maps its full
                // slice of the texture.
                AddQuad(toFill, new Vector2(s_VertScratch[i].x, s_VertScratch[j].y), new Vector2(s_VertScratch[i2].x, s_VertScratch[j2].y), color, new Vector2(s_UVScratch[i].x, s_UVScratch[j].y), new Vector2(s_UVScratch[i2].x, s_UVScratch[j2].y));
            }
        }
    }
}
