/*
 * Provides read-only timeline clips for procedure data. The base class gets its start and length
 * from two template methods that subclasses implement. Its setters throw and CanScale is false, so
 * a clip cannot be moved or resized from the timeline. Init must run after DataItem has been
 * assigned, because it casts that node to the subclass's data type. The procedure's own clip
 * always starts at 0 and lasts as long as the whole procedure.
 */
using System;
using UnityEngine;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public abstract class BaseProcedureClipDrawable<TItem> : IClipDrawable, IProcedureDrawable where TItem : ProcedureData
    {
        public abstract Color BaseColor { get; }

        public TimelineNode DataItem { get; set; }
        
        protected TItem GenericData { get; private set; }
        public XRProcedure Procedure { get; set; }

        public ITrackDrawable Track { get; set; }

        public float Start
        {
            get => Internal_GetStart();
            set => throw new NotSupportedException();
        }
        
        public float Duration
        {
            get => Internal_GetDuration();
            set => throw new NotSupportedException();
        }
        
        private bool _canScale;
        public bool CanScale => false;
        
        /// <summary>
        /// Caches DataItem as TItem for the template methods; a node of another type makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public void Init()
        {
            GenericData = (TItem) DataItem;
        }

        #region Template

        protected abstract float Internal_GetStart();

        protected abstract float Internal_GetDuration();

        #endregion
    }
    
    public class ProcedureClipDrawable : BaseProcedureClipDrawable<XRProcedure>
    {
        public override Color BaseColor => new(0.1176f, 0.2671f, 0.4745f);
        
        protected override float Internal_GetStart()
        {
            return 0;
        }

        /// <summary>
        /// Reads Procedure rather than GenericData, so Procedure must be assigned before Duration
        /// is queried.
        /// </summary>
        protected override float Internal_GetDuration()
        {
            return EditorProcedureUtils.CalcDuration(Procedure);
        }
    }
}
