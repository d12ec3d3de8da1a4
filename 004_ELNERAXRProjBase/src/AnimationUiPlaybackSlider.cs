/*
 * Seek slider for the injected animation player. The slider's range is set from the opened clip's
 * Duration, so its value is a playback time. The slider follows the player during evaluation, and
 * moving it seeks the player, pausing first when PauseOnSeek is set.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [RequireComponent(typeof(UISlider))]
    public class AnimationUiPlaybackSlider : AnimationUIControl
    {
        public bool ApplyWhenStop = true;
        public bool PauseOnSeek = true;
        
        UISlider _slider = null;
        public UISlider Slider
        {
            get
            {
                if (_slider == null)
                    _slider = GetComponent<UISlider>();
                return _slider;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            
            Slider.minValue = 0f;
            // Read once in Awake: with ApplyWhenStop true the seek happens only when editing ends,
            // otherwise on every value change. Changing the flag later has no effect.
            if (ApplyWhenStop)
                Slider.onEndEdit.AddListener(SliderChanged);
            else
                Slider.onValueChanged.AddListener(SliderChanged);
        }

        protected override void OnOpen(XRAnimation clip)
        {
            base.OnOpen(clip);
            
            Slider.SetValueWithoutNotify(0f);
            // A clip of Duration 12 gives a range of 0 to 12, in the same units as the time passed
            // to Seek.
            Slider.maxValue = clip.Duration;
        }

        protected override void OnStop()
        {
            OnEvaluate(0f, default);
            OnPause();
        }

        protected override void OnEvaluate(float value, PlayerState state)
        {
            // Skipped while the slider is selected, so playback does not pull the handle away from
            // the user.
            if (!Slider.IsSelected())
                Slider.SetValue(value, false);
        }
        void SliderChanged(float value)
        {
            if (PauseOnSeek)
                Player.Pause();
            
            Player.Seek(value);
        }
    }
}
