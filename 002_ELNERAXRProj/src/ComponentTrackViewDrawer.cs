using System;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// A track row whose target (a scene component) is shown and chosen in a component input.
    /// </summary>
    public abstract class ComponentTrackViewDrawer : TrackViewDrawer
    {
        public ComponentInput Input;

        protected override void Awake()
        {
            base.Awake();
            Input.OnChangeValue += SetTarget;
        }

        public override void OnInit(TimelineNode comp)
        {
            base.OnInit(comp);
            Input.Init(GetTargetType());
            Input.Value = GetTarget();
        }

        /// <summary>
        /// Keeps the input on the target when the target is changed elsewhere (an undo, an inspector).
        /// </summary>
        protected virtual void Update()
        {
            if (Target != null && Input.Value != GetTarget())
            {
                Input.Value = GetTarget();
            }
        }

        protected abstract Type GetTargetType();

        protected abstract Component GetTarget();

        protected abstract void SetTarget(Component target);
    }
}
