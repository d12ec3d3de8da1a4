// Stand-in for Battlehub RTHandles' position, rotation and scale handles (see BaseHandle.cs).
using Battlehub.RTCommon;
using UnityEngine;

namespace Battlehub.RTHandles
{
    /// <summary>Moves the targets along the axis by as much as the mouse ray slides along it.</summary>
    public class PositionHandle : BaseHandle
    {
        protected override void Drag(RuntimeHandleAxis axis, Vector3 mouse)
        {
            var direction = AxisDirection(axis);
            var offset = direction * (AxisParameter(direction, mouse) - AxisParameter(direction, StartMouse));
            for (var i = 0; i < Targets.Length; i++)
            {
                var locks = Targets[i].GetComponent<LockAxes>();
                if (locks != null && new[] { locks.PositionX, locks.PositionY, locks.PositionZ }[Index(axis)]) continue;
                Targets[i].position = StartPositions[i] + offset;
            }
        }
    }

    /// <summary>Turns the targets about the axis through the pivot by the angle the mouse sweeps around the pivot on screen.</summary>
    public class RotationHandle : BaseHandle
    {
        protected override void Drag(RuntimeHandleAxis axis, Vector3 mouse)
        {
            var direction = AxisDirection(axis);
            Vector2 center = Cam.WorldToScreenPoint(Pivot);
            Vector2 from = (Vector2)StartMouse - center, to = (Vector2)mouse - center;
            var angle = Mathf.Atan2(from.x * to.y - from.y * to.x, Vector2.Dot(from, to)) * Mathf.Rad2Deg;
            // An axis pointing at the camera turns counter-clockwise on screen for a positive angle.
            if (Vector3.Dot(direction, Cam.transform.forward) > 0) angle = -angle;
            var turn = Quaternion.AngleAxis(-angle, direction);
            for (var i = 0; i < Targets.Length; i++)
            {
                var locks = Targets[i].GetComponent<LockAxes>();
                if (locks != null && new[] { locks.RotationX, locks.RotationY, locks.RotationZ }[Index(axis)]) continue;
                Targets[i].rotation = turn * StartRotations[i];
                if (Tools.PivotMode == RuntimePivotMode.Center)
                    Targets[i].position = Pivot + turn * (StartPositions[i] - Pivot);
            }
        }
    }

    /// <summary>Scales the targets along the axis: dragging one handle length away doubles them.</summary>
    public class ScaleHandle : BaseHandle
    {
        protected override void Drag(RuntimeHandleAxis axis, Vector3 mouse)
        {
            var direction = AxisDirection(axis);
            var factor = 1 + (AxisParameter(direction, mouse) - AxisParameter(direction, StartMouse)) / WorldSize(Pivot);
            for (var i = 0; i < Targets.Length; i++)
            {
                var locks = Targets[i].GetComponent<LockAxes>();
                if (locks != null && new[] { locks.ScaleX, locks.ScaleY, locks.ScaleZ }[Index(axis)]) continue;
                var scale = StartScales[i];
                scale[Index(axis)] *= factor;
                Targets[i].localScale = scale;
            }
        }
    }
}
