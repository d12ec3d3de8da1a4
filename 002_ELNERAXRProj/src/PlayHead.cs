/*
 * Places a playhead marker on the timeline grid. Setting Time clamps it to zero or more and moves
 * both this object and BodyTransform to the grid's x for that time. The grid's update event
 * repeats that placement. Pointer input maps a screen position to a time, adjusts it through the
 * time manager, and raises OnManualTimeChange.
 */
using System;
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace ELNERA.XRProj
{
    public class PlayHead : MonoBehaviour
    {
        public RectTransform BodyTransform;
        [Inject] private ITimelineGrid _grid;
        [Inject] private IGridTimeManager _timeManager;

        public event Action<float> OnManualTimeChange;
        
        private float _time;

        public float Time
        {
            get => _time;
            set
            {
                // Negative times become zero, so -1.5 is stored as 0.
                _time = Mathf.Max(value, 0);

                UpdatePosition();
            }
        }

        private void Awake()
        {
            _grid.OnUpdateGrid += UpdatePosition;
        }

        public void UpdateTime(PointerEventData eventData)
        {
            float targetTime = _grid.GetTimeInScreenPosition(eventData.position, true);
            
            targetTime = _timeManager.AdjustTime(targetTime, false, false);
            
            Time = targetTime;
            
            OnManualTimeChange?.Invoke(Time);
        }

        public void Move(float time)
        {
            Time = time;
            UpdatePosition();
            
            OnManualTimeChange?.Invoke(Time);
        }
        
        private void UpdatePosition()
        {
            SetLocalPos(_grid.GetXPositionAtTime(Time));
        }

        public void SetLocalPos(float x)
        {
            // Making it the last sibling draws the marker above the other children of its parent.
            transform.SetAsLastSibling();
            transform.localPosition = transform.localPosition.SetX(x);
            
            BodyTransform.SetAsLastSibling();
            BodyTransform.localPosition = BodyTransform.localPosition.SetX(x);
        }
    }
}
