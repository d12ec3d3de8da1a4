/*
 * Fills three loop-mode dropdowns, for position, rotation and scale, with localized names of every
 * LoopMode value. On init it stores the track and hooks each dropdown's change event to its own
 * handler.
 */
using ELNERA.Localization;
using ELNERA.XRProj;
using ELNERA.XRProjBase;
using System.Collections.Generic;
using TMPro;
using UnityEngine.Events;

namespace ELNERA.XRProj {
    [InspectorFor(typeof(TransformTrack))]
    public class TransformTrackInspector : ComponentDrawer<TransformTrack> {

        private TransformTrack _track;

        public UndoDropDown PositionDropdown;
        public UndoDropDown RotationDropdown;
        public UndoDropDown ScaleDropdown;

        protected override void Awake() {
            base.Awake();

            List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
            foreach (LoopMode l in System.Enum.GetValues(typeof(LoopMode))) {
                // Each name becomes a key such as {Text.Loop.<name>} that GetLocalizedText
                // resolves.
                options.Add(new TMP_Dropdown.OptionData(("{Text.Loop." + l.ToString() + "}").GetLocalizedText()));
            }

            // One list object is assigned to all three dropdowns in the order Enum.GetValues
            // returns, so option index n is the n-th LoopMode value.
            PositionDropdown.Input.options = options;
            RotationDropdown.Input.options = options;
            ScaleDropdown.Input.options = options;
        }

        private void SetPositionBehaviour(int option) {
        }

        private void SetRotationBehaviour(int option) {
        }

        private void SetScaleBehaviour(int option) {
        }

        public override void OnInit(TransformTrack comp) {
            _track = comp;

            PositionDropdown.onValueChanged.AddListener(SetPositionBehaviour);
            RotationDropdown.onValueChanged.AddListener(SetRotationBehaviour);
            ScaleDropdown.onValueChanged.AddListener(SetScaleBehaviour);
        }
    }
}
