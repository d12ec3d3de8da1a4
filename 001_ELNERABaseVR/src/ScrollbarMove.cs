using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ELNERA.BaseVR
{
	public class ScrollbarMove : CustomSelectableMove<Scrollbar>
	{
		// Targets a Scrollbar from UnityEngine, with an overridden check function to check direction.
		// Only works for horizontal or vertical.

		// Check which direction the scrollbar goes, and return the one the player is trying to take.
		private bool CheckDirection(Scrollbar.Direction direction, MoveDirection move) =>
			(Scrollbar.Direction.TopToBottom == direction || Scrollbar.Direction.BottomToTop == direction) == IsVertical(move);

		/// <summary>
		/// Up and Down count as vertical; Left, Right and None count as horizontal.
		/// </summary>
		private bool IsVertical(MoveDirection move) => move == MoveDirection.Up || move == MoveDirection.Down;

		/// <summary>
		/// A move passes only when its axis matches the scrollbar's axis, so a vertical scrollbar
		/// lets Left and Right through to navigation.
		/// </summary>
		protected override bool Check(AxisEventData data) => CheckDirection(Target.direction, data.moveDir);
	}
}
