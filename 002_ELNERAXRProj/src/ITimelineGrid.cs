/*
 * Declares a time axis laid over a RectTransform, with a visible time window and offset and
 * conversions between times, screen points and x positions in the rect, plus framing of a time
 * span.
 */
using System;


using UnityEngine;

namespace ELNERA.XRProj
{
    public interface ITimelineGrid
    {
        float MinTimeWindow { get; }
        float ScreenTimeWindow { get; set; }
        float TimeOffset { get; set; }
        float RectWidth { get; }
        float EndTime { get; }
        float TimeGap { get; }
        RectTransform Transform { get; }
        /// <summary>
        /// Raised with no arguments, so listeners must read the grid's properties again.
        /// </summary>
        event Action OnUpdateGrid;

        float GetXPositionAtTime(float time);
        float GetTimeInScreenPosition(Vector2 screenPos, bool clamp);
        Vector2 ScreenToRect(Vector2 screenPosition);
        void Frame(float start, float end, float marginPercentage = .1f);
        float GetTimeLength(float width);
        bool IsInRange(float startingTime, float endingTime);
        bool IsInsideGrid(float time);
    }
}
