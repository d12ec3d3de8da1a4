/*
 * Unity component that positions an attached object between two locator transforms according to
 * how open a grip is. GetNormalizedOpening maps a raw opening value onto the inspector-set min/max
 * range. GetAttachTransformation then uses that factor to blend the two locators' poses.
 */
using UnityEngine;

namespace ELNERA.BaseVR {
    public class HandGripState : MonoBehaviour {
        [SerializeField] private int _animationState;

        [SerializeField] private float _minOpening;
        [SerializeField] private float _maxOpening;

        [SerializeField] private Transform _minOpeningLocator;
        [SerializeField] private Transform _maxOpeningLocator;

        public int AnimationState {
            get { return this._animationState; }
        }

        public float MinOpening {
            get { return this._minOpening; }
        }

        public float MaxOpening {
            get { return this._maxOpening; }
        }

        public Transform MinOpeningLocator {
            get { return this._minOpeningLocator; }
        }

        public Transform MaxOpeningLocator {
            get { return this._maxOpeningLocator; }
        }

        public void GetAttachTransformation(float gripOpening, out Vector3 position, out Quaternion rotation) {
            // InverseLerp clamps to 0..1, so openings outside the range snap to the nearer
            // locator. For example, min 0, max 2 and opening 0.5 give 0.25.
            float factor = this.GetNormalizedOpening(gripOpening);

            position = Vector3.Lerp(this._minOpeningLocator.position, this._maxOpeningLocator.position, factor);
            rotation = Quaternion.Lerp(this._minOpeningLocator.rotation, this._maxOpeningLocator.rotation, factor);
        }

        public float GetNormalizedOpening(float gripOpening) {
            return Mathf.InverseLerp(this._minOpening, this._maxOpening, gripOpening);
        }
    }
}
