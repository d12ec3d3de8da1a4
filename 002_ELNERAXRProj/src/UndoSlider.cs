/*
 * Undo-aware slider over UISlider that records one undo command per drag. The value at drag start
 * becomes the baseline, and the command is saved when the drag ends. Value changes during the drag
 * are only raised again, not recorded.
 */
using ELNERA.BaseUnity;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    public class UndoSlider : UndoInput<Single, UISlider>
    {
        public UnityEngine.UI.Slider.SliderEvent onBeginEdit = new UnityEngine.UI.Slider.SliderEvent();
        public UnityEngine.UI.Slider.SliderEvent onValueChanged = new UnityEngine.UI.Slider.SliderEvent();
        public UnityEngine.UI.Slider.SliderEvent onEndEdit = new UnityEngine.UI.Slider.SliderEvent();

        /// <summary>
        /// Passes through to the slider's range.
        /// </summary>
        public Single minValue
        {
            get => Input.minValue;
            set => Input.minValue = value;
        }

        public Single maxValue
        {
            get => Input.maxValue;
            set => Input.maxValue = value;
        }

        protected override void Awake()
        {
            base.Awake();

            Input.onBeginEdit.AddListener(OnBeginEdit);
            Input.onValueChanged.AddListener(OnValueChanged);
            Input.onEndEdit.AddListener(OnEndEdit);
        }

        protected override Single GetValue()
        {
            return Input.value;
        }

        protected override void Internal_SetValueWithoutNotify(Single value)
        {
            Input.SetValueWithoutNotify(value);
        }

        private void OnBeginEdit(Single value)
        {
            onBeginEdit?.Invoke(value);
            // Baseline taken at drag start, so the command spans the whole drag, not just the last
            // step.
            StoreCurrentValue();
        }

        private void OnValueChanged(Single value)
        {
            onValueChanged?.Invoke(value);
        }

        private void OnEndEdit(Single value)
        {
            onEndEdit?.Invoke(value);

            // One command per drag, from the baseline to the release value.
            Internal_SaveUndo();
        }

        protected override void ForceInput(Single value)
        {
            // Replay fires both events so listeners treat undo and redo as a finished edit; no
            // command is recorded.
            base.ForceInput(value);
            onValueChanged?.Invoke(value);
            onEndEdit?.Invoke(value);
        }
    }
}
