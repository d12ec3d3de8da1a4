/*
 * Slides a RectTransform along one axis by its own width or height using DOTween. Awake picks the
 * axis and the signed distance, moves the pivot to the matching edge, snaps to the start state
 * with a zero-length tween and puts the panel last among its siblings. Show and Hide tween the
 * chosen axis to the distance or to 0. Each new tween kills the one before it, OnMove fires on
 * every tween update, and OnShow or OnHide fires when the tween completes.
 */
using System;
using DG.Tweening;

using UnityEngine;

using Debug = UnityEngine.Debug;

namespace ELNERA.XRProjBase
{
	public class ExpandablePanel : MonoBehaviour
	{
		public enum ExpandPosition
		{
			LEFT, RIGHT, TOP, BOTTOM
		}

		public ExpandPosition Position = ExpandPosition.RIGHT;
		public float ExpandTime = 0.75f;

		Vector2 Size => _transform.rect.size;

		public event Action<Vector2> OnMove;

		public Vector2 AnchorPos
		{
			get => _transform.anchoredPosition;
			set => _transform.anchoredPosition = value;
		}

		public bool IsOpen { get; private set; }

		public event TweenCallback OnShow;
		public event TweenCallback OnHide;
		
		RectTransform _transform;
		Tweener _tweener;
		
		bool _visible;
		int _expandAxis;
		float _expandAmmount;

		public bool StartOpen;

		void Awake()
		{
			_transform = GetComponent<RectTransform>();

			_expandAxis = Position is ExpandPosition.TOP or ExpandPosition.BOTTOM ? 1 : 0;
			// Size is read once here, so later resizes do not change the distance. For a RIGHT
			// panel 300 wide the value becomes -300 and the pivot x becomes 0. For LEFT it is +300
			// and the pivot x is 1.
			_expandAmmount = Size[_expandAxis];
			if (Position is ExpandPosition.RIGHT or ExpandPosition.TOP)
			{
				_expandAmmount *= -1;
			}

			Vector2 pivot = _transform.pivot;
			pivot[_expandAxis] = _expandAmmount > 0 ? 1 : 0;
			_transform.pivot = pivot;

			if (StartOpen)
			{
				// The private overloads leave IsOpen untouched, so it stays false here even when
				// StartOpen is set.
				Show(0);
			}
			else
			{
				Hide(0);
			}

			_transform.SetAsLastSibling();
		}

		public void Show()
		{
			IsOpen = true;
			Show(ExpandTime);
		}

		void Show(float time)
		{
			_visible = true;
			TweenPosition(1f, time, OnShow);
		}

		public void Hide()
		{
			IsOpen = false;
			Hide(ExpandTime);
		}

		void Hide(float time)
		{
			_visible = false;
			TweenPosition(0f, time, OnHide);
		}

		public void Toggle()
		{
			// Branches on _visible, which the private overloads also set, rather than on IsOpen.
			if (_visible)
			{
				Hide();
				return;
			}

			Show();
		}

		void TweenPosition(float target, float time, TweenCallback onComplete)
		{
			Vector2 anchorPos = _transform.anchoredPosition;
			Vector2 startPosition = anchorPos;
			// Closed means 0 on the axis and open means the signed distance, while the other axis
			// keeps its current value. For example, Show on a RIGHT panel 300 wide tweens x to
			// -300.
			startPosition[_expandAxis] = 0;
			Vector2 endPosition = anchorPos;
			endPosition[_expandAxis] = _expandAmmount;

			Vector2 targetPosition = Vector2.Lerp(startPosition, endPosition, target);

			_tweener?.Kill();
			_tweener = DOTween.To(() => AnchorPos, pos => AnchorPos = pos, targetPosition, time)
				.OnUpdate(() => OnMove?.Invoke(AnchorPos))
				.OnComplete(onComplete);
		}
	}
}
