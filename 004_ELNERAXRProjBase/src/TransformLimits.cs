/*
 * Base for per-frame limiters that read their ConstrainData from a sibling TransformConstrains,
 * chosen by LimitType. LateUpdate does nothing until SetDefaultTransformation has been called
 * once. After that, it runs Apply and then AfterApply only on frames where HasChanges reports a
 * difference.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [ExecuteInEditMode]
    public abstract class TransformLimits : MonoBehaviour
    {
        private bool _setup;
        protected abstract ConstrainType LimitType { get; }

        public ConstrainData Constrains => TransformConstrains.GetConstrain(LimitType);

        protected AxisTransform Transform { get; private set; }
        protected TransformConstrains TransformConstrains { get; private set; }

        protected virtual void Awake()
        {
            Transform = GetComponent<AxisTransform>();
            TransformConstrains = GetComponent<TransformConstrains>();
        }

        private void LateUpdate()
        {
            if (!_setup)
                return;

            if (HasChanges())
            {
                Apply();
                AfterApply();
            }
        }

        public abstract bool HasChanges();
        public abstract void AfterApply();
        public abstract void Apply();

        /// <summary>
        /// Overrides must call the base method so that _setup is set and LateUpdate starts working.
        /// </summary>
        public virtual void SetDefaultTransformation()
        {
            _setup = true;
        }
    }
}
