namespace ELNERA.BaseUnity
{
    /// <summary>How a camera pose (a teleport point, a hotspot) places the viewer.</summary>
    public enum CameraPoseMode
    {
        /// <summary>The viewer's eye goes to the pose as it is.</summary>
        Normal,
        /// <summary>The viewer looks at the pose from FocusDistance in front of it.</summary>
        Focus,
        /// <summary>The viewer stands on the floor below the pose.</summary>
        Floor,
        /// <summary>The viewer's eye is put at the pose's height above the floor.</summary>
        FloorLevel,
        /// <summary>A marker on the ground shows where the viewer will stand.</summary>
        Ground,
        /// <summary>The viewer's head takes the pose.</summary>
        Head,
        /// <summary>The camera sees through the pose's eyes.</summary>
        FirstPerson,
        /// <summary>The markers hide while the viewer's head is inside the point.</summary>
        Portal,
        /// <summary>Both position and rotation are taken from the pose.</summary>
        PositionRotation
    }
}
