/*
 * Holds one AxisInfo per axis for a single kind of constraint. TransformConstrains keeps one
 * instance for position and one for rotation. Each axis can be reached by integer index or by
 * TransformAxis, and HasConstrain reports whether any axis is restricted.
 */
using System;

namespace ELNERA.XRProjBase
{
    [Serializable]
    public class ConstrainData
    {
        public AxisInfo XData;
        public AxisInfo YData;
        public AxisInfo ZData;

        /// <summary>
        /// Creating all three entries here means the indexer and GetData never return null for a
        /// newly constructed instance.
        /// </summary>
        public ConstrainData()
        {
            XData = new AxisInfo();
            YData = new AxisInfo();
            ZData = new AxisInfo();
        }

        /// <summary>
        /// Indices 0, 1 and 2 map to X, Y and Z, so the limiters can loop over axes alongside
        /// Vector3 indexing; any other index throws.
        /// </summary>
        public AxisInfo this[int i]
        {
            get
            {
                switch (i)
                {
                    case 0: return XData;
                    case 1: return YData;
                    case 2: return ZData;
                    default: throw new IndexOutOfRangeException("Index must be between 0 and 2!");
                }
            }
        }

        /// <summary>
        /// Any axis value other than X or Y falls through to ZData.
        /// </summary>
        public AxisInfo GetData(TransformAxis axis)
        {
            switch (axis)
            {
                case TransformAxis.X:
                    return XData;
                case TransformAxis.Y:
                    return YData;
                default:
                    return ZData;
            }
        }

        /// <summary>
        /// Returns true ONLY if this constrain affects a transform by limiting or locking it.
        /// </summary>
        public bool HasConstrain()
        {
            // Returns on the first axis whose mode is not Free; all three Free gives false.
            for (int i = 0; i < 3; i++)
            {
                var data = this[i];
                if (data.Mode != ConstrainMode.Free)
                    return true;
            }

            return false;
        }
    }
}
