/*
 * Two enumerations: a choice between collider and renderer bounds, and eighteen tip positions,
 * which are four corners and four edge midpoints, each also in a Mouse variant, plus Canvas
 * variants of the top and bottom middle.
 */
using UnityEngine;

namespace ModelShark
{
    public enum PositionBounds
    {
        Collider,
        Renderer
    }

    public enum TipPosition
    {
        TopRightCorner,
        BottomRightCorner,
        TopLeftCorner,
        BottomLeftCorner,
        MouseTopRightCorner,
        MouseBottomRightCorner,
        MouseTopLeftCorner,
        MouseBottomLeftCorner,
        TopMiddle,
        BottomMiddle,
        RightMiddle,
        LeftMiddle,
        MouseTopMiddle,
        MouseBottomMiddle,
        MouseRightMiddle,
        MouseLeftMiddle,
        CanvasTopMiddle,
        CanvasBottomMiddle
    }
}
