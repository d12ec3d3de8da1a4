/*
 * Maps a time window onto a RectTransform's width and keeps the two in step. Setting TimeOffset or
 * ScreenTimeWindow, or a change in width, calls UpdateGrid. UpdateGrid recomputes the
 * pixels-per-time factor, lays out the grid lines and labels from the pooled managers, and raises
 * OnUpdateGrid. The conversion methods read that factor, or the current window, to move between
 * screen positions, x offsets and times. Frame fits a time span, with a margin, into view.
 */
using System;
using UnityEngine;

namespace ELNERA.XRProj
{
	public class TimelineGrid : MonoBehaviour, ITimelineGrid
	{
		public event Action OnUpdateGrid;

		public GridLineManager LineManager;

		public GridTextManager TextManager;
		
		[SerializeField] 
		private float _screenTimeWindow = 10f;

		public float ScreenTimeWindow
		{
			set => Internal_SetScreenTimeWindow(value);
			get => _screenTimeWindow;
		}

		[SerializeField] 
		private float _timeOffset;

		public float TimeOffset
		{
			set => Internal_SetTimeOffset(value);
			get => _timeOffset;
		}

		/// <summary>
		/// Falls back to 1 so that the divisions by width elsewhere never divide by zero before
		/// layout.
		/// </summary>
		public float RectWidth => Transform.rect.width > 0 ? Transform.rect.width : 1;

		public float MinCellWidth = 100f;

		public float EndTime => TimeOffset + ScreenTimeWindow;
		public float TimeGap => _currentGap;

		/// <summary>
		/// Given a constant max width and constant minCellWidth, this is the minimum allowed ScreenTimeWindow
		/// </summary>
		public float MinTimeWindow => 2 * RectWidth / MinCellWidth / 8;

		private const float FLOATING_POINT_ERROR = 0.001f;

		public float MaxTimeWindow = 600f;

		private Camera _eventCamera;

		private float _lastWidth, _currentGap, _screenFactor, _playHeadTime;

		/// <summary>
		/// Candidate line spacings in time units, in ascending order, which CalculateGaps depends
		/// on.
		/// </summary>
		private readonly float[] _gaps = { .25f, .5f, 1, 5, 10, 30, 60, 120, 240, 300, 600, 900 };

		public RectTransform Transform { get; private set; }

		private void Awake()
		{
			Transform = GetComponent<RectTransform>();
			_eventCamera = GetComponentInParent<Canvas>().worldCamera;
		}

		private void Start()
		{
			_lastWidth = RectWidth;
			UpdateGrid();
		}

		private void Update()
		{
			// Line spacing is measured in pixels, so a width change beyond the tolerance needs a
			// fresh layout.
			if (Math.Abs(_lastWidth - RectWidth) > FLOATING_POINT_ERROR)
			{
				UpdateGrid();
				_lastWidth = RectWidth;
			}
		}

		public float GetTimeInScreenPosition(Vector2 screenPosition, bool clamp)
		{
			var localPosition = ScreenToRect(screenPosition);
			// LerpUnclamped lets positions outside the rect map to times outside the window unless
			// clamp is set.
			var normalized = localPosition.x / RectWidth;
			var time = Mathf.LerpUnclamped(TimeOffset, TimeOffset + ScreenTimeWindow, normalized);
			if (clamp)
				time = Mathf.Clamp(time, TimeOffset, TimeOffset + ScreenTimeWindow);
			return time;
		}

		public float GetXPositionAtTime(float time)
		{
			// Uses _screenFactor from the last UpdateGrid, so the result is stale until the grid
			// has been updated.
			return (time - TimeOffset) * _screenFactor;
		}

		public virtual Vector2 ScreenToRect(Vector2 screenPosition)
		{
			//in UIGridTimeline we will not be using any parent elements that are not direct parents.
			//If possible to disallow directly changing the x position of this object, this function can be changed
			//to account for X positions.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(Transform, screenPosition, _eventCamera,
				out var pos);
			return pos;
		}

		public void Frame(float start, float end, float marginPercentage = .1f)
		{
			// Example: start 10, end 20 gives margin 1 and offset 9. Since 9 > 1 the margin
			// doubles, so the window is 12 and 9..21 is visible. For start 0 the offset clamps to
			// 0 and the window is 11. TimeOffset is set first so the check reads the clamped
			// value, and each setter may redraw.
			var totalLength = end - start;
			var predMargin = totalLength * marginPercentage;
			TimeOffset = start - predMargin;
			if (TimeOffset > predMargin)
				predMargin *= 2;
			ScreenTimeWindow = totalLength + predMargin;
		}

		/// <summary>
		/// Given a width, what is the corresponding time length this would represent
		/// </summary>
		/// <param name="width"></param>
		/// <returns></returns>
		public float GetTimeLength(float width)
		{
			return width / RectWidth * ScreenTimeWindow;
		}

		public bool IsInRange(float startingTime, float endingTime)
		{
			// True if either end is visible, or if the span covers the whole window.
			return IsInsideGrid(startingTime)
			       || IsInsideGrid(endingTime)
			       || startingTime < _timeOffset && endingTime >= EndTime;
		}

		public bool IsInsideGrid(float time)
		{
			return time >= _timeOffset && time <= EndTime;
		}

		private void UpdateGrid()
		{
			// Pixels per time unit: a window of 10 on a 1000-wide rect gives 100.
			_screenFactor = 1f / (EndTime - TimeOffset) * RectWidth;
			DrawLines();

			OnUpdateGrid?.Invoke();
		}

		private void DrawLines()
		{
			// Example: width 1000, MinCellWidth 100 and window 10 give minGap 1, highGap 1, lowGap
			// 0.5 and step 2. That means 12 labels, 24 lines, 50 px between lines, and a minor
			// alpha of 0, which rises as minGap shrinks.
			var maxLines = RectWidth / MinCellWidth;
			var minGap = ScreenTimeWindow / maxLines;
			CalculateGaps(minGap, out var highGap, out var lowGap);
			var lowBasedGap = lowGap;
			_currentGap = lowBasedGap;
			var step = (int) (highGap / lowBasedGap);
			var factor = ScreenTimeWindow / highGap;
			var currentBaseGap = factor * step;
			var totalLines = (int) (factor + 2);
			var totalElements = totalLines * step;
			var lines = LineManager.GetItems(totalElements);
			var texts = TextManager.GetItems(totalLines);
			var lineGap = RectWidth / currentBaseGap;
			var firstTime = FindFirstVisibleTime(lowBasedGap, out var diffTimeShift);
			var shiftFromTimeOffset = lineGap * diffTimeShift / lowBasedGap;
			var lowToHighAlpha = (1 - minGap / highGap) * 0.75f;

			var preSteps = (int) (firstTime % highGap / lowBasedGap);
			var preStepTotals = (step - preSteps) % step;
			for (var i = 0; i < lines.Count; i++)
			{
				var line = lines[i];
				var timeValue = firstTime + i * lowBasedGap;
				var isHigh = (i - preStepTotals) % step == 0;
				var position = shiftFromTimeOffset * Vector3.right + i * Vector3.right * lineGap;
				line.Setup(position, timeValue);
				line.SetAlpha(isHigh ? 1 : lowToHighAlpha);
				if (isHigh)
				{
					var text = texts[(i - preStepTotals) / step];
					text.Setup(position, timeValue);
				}
			}
		}

		private float FindFirstVisibleTime(float gap, out float timeShift)
		{
			// C# % keeps the sign of the dividend, so for offset 2.3 and gap 0.5 the shift is
			// -0.3. This gives first mark 2.0, just left of the view's start.
			timeShift = -_timeOffset % gap;
			var firstTime = _timeOffset + timeShift;
			return firstTime;
		}

		private void CalculateGaps(float minGap, out float highGap, out float lowGap)
		{
			// If minGap exceeds every entry, index stays 0 and both gaps become 0.25. Whenever
			// index is 0, step is 1, so every line is major.
			var index = 0;
			for (var i = 0; i < _gaps.Length; i++)
			{
				if (_gaps[i] >= minGap)
				{
					index = i;
					break;
				}
			}

			highGap = _gaps[index];
			lowGap = index > 0 ? _gaps[index - 1] : highGap;
		}

		private void Internal_SetTimeOffset(float value)
		{
			// Offsets are kept at or above 0. Changes within 0.001 are ignored and do not redraw.
			value = Mathf.Max(0f, value);
			if (Math.Abs(value - _timeOffset) > FLOATING_POINT_ERROR)
			{
				_timeOffset = value;
				UpdateGrid();
			}
		}

		private void Internal_SetScreenTimeWindow(float value)
		{
			// The window is held between MinTimeWindow and MaxTimeWindow before comparing.
			value = Mathf.Clamp(value, MinTimeWindow, MaxTimeWindow);
			if (Math.Abs(value - _screenTimeWindow) > FLOATING_POINT_ERROR)
			{
				_screenTimeWindow = value;
				UpdateGrid();
			}
		}

	}
}
