/*
 * Value snapshot of a TransformData's three use flags and its position, rotation and scale
 * vectors. The constructor reads them and CopyTo writes them back.
 */
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    public struct TransformDataCopy
    {
        public bool UsePosition { get; set; }
        public Vector3 Position { get; set; }

        public bool UseRotation { get; set; }
        public Vector3 Rotation { get; set; } 
        
        public bool UseScale { get; set; }
        public Vector3 Scale { get; set; }

        public TransformDataCopy(TransformData data)
        {
            UsePosition = data.UsePosition;
            Position = data.Position;
            
            UseRotation = data.UseRotation;
            Rotation = data.Rotation;
            
            UseScale = data.UseScale;
            Scale = data.Scale;
        }

        public void CopyTo(TransformData data)
        {
            // All six fields are written, so the target ends up matching the snapshot whatever it
            // held. The struct holds its own Vector3 values, so later edits to the source don't
            // change it.
            data.UsePosition = UsePosition;
            data.UseRotation = UseRotation;
            data.Position = Position;
            data.Rotation = Rotation;
            data.UseScale = UseScale;
            data.Scale = Scale;
        }
    }
}
