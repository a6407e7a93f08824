/*
 * Renders UI Text like the base class but can cut the mesh off after a number of characters.
 * SetMaxCharacters stores the limit and marks the vertices dirty, and OnPopulateMesh then copies
 * only that many quads from the text generator; a null limit shows everything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class AnimatedText : Text
{
    private int? m_MaxCharacters = null;
    private UIVertex[] m_TempVerts = new UIVertex[4];

    public void SetMaxCharacters(int? characters)
    {
        // Only a changed value triggers a rebuild, so calling this every frame with the same count
        // is cheap.
        if( characters != m_MaxCharacters )
        {
            m_MaxCharacters = characters;
            SetVerticesDirty();
        }
    }
    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        if (font == null)
            return;

        // Text ignores font texture rebuild notifications while this is set, so a rebuild caused
        // by Populate does not start another mesh rebuild.
        m_DisableFontTextureRebuiltCallback = true;

        Vector2 extents = rectTransform.rect.size;

        var settings = GetGenerationSettings(extents);
        cachedTextGenerator.Populate(text, settings);

        Rect inputRect = rectTransform.rect;
        Vector2 anchorPivot = GetTextAnchorPivot(alignment);
       
        Vector2 refPoint = Vector2.zero;
        // Right alignment pins to the right edge and bottom alignment to the bottom; centred text
        // uses the left or top edge.
        refPoint.x = (anchorPivot.x == 1 ? inputRect.xMax : inputRect.xMin);
        refPoint.y = (anchorPivot.y == 0 ? inputRect.yMin : inputRect.yMax);

        // PixelAdjustPoint snaps the corner to the pixel grid, and the difference shifts every
        // vertex so glyphs land on whole pixels.
        Vector2 roundingOffset = PixelAdjustPoint(refPoint) - refPoint;

        IList<UIVertex> verts = cachedTextGenerator.verts;
        // Generator positions are in pixels; multiplying by this converts them back to canvas
        // units.
        float unitsPerPixel = 1 / pixelsPerUnit;
        int vertCount = verts.Count - 4;

        if( m_MaxCharacters != null )
        {
            if( m_MaxCharacters < text.Length )
            {
                // Each character is one quad of four vertices, so 3 characters give 12 vertices;
                // never more than were generated, as markup or truncation emit no quads.
                vertCount = Mathf.Min(vertCount, (int)m_MaxCharacters*4);
            }
        }

        toFill.Clear();
        if (roundingOffset != Vector2.zero)
        {
            for (int i = 0; i < vertCount; ++i)
            {
                // i & 3 is the vertex's slot in its quad, and the quad is emitted when the fourth
                // slot fills.
                int tempVertsIndex = i & 3;
                m_TempVerts[tempVertsIndex] = verts[i];
                m_TempVerts[tempVertsIndex].position *= unitsPerPixel;
                m_TempVerts[tempVertsIndex].position.x += roundingOffset.x;
                m_TempVerts[tempVertsIndex].position.y += roundingOffset.y;
                if (tempVertsIndex == 3)
                    toFill.AddUIVertexQuad(m_TempVerts);
            }
        }
        else
        {
            for (int i = 0; i < vertCount; ++i)
            {
                int tempVertsIndex = i & 3;
                m_TempVerts[tempVertsIndex] = verts[i];
                m_TempVerts[tempVertsIndex].position *= unitsPerPixel;
                if (tempVertsIndex == 3)
                    toFill.AddUIVertexQuad(m_TempVerts);
            }
        } 

        m_DisableFontTextureRebuiltCallback = false;
    }
}
