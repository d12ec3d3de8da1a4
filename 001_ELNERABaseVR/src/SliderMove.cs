using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ELNERA.BaseVR
{
	public class SliderMove : CustomSelectableMove<Slider>
	{
		// Targets a Slider from UnityEngine, with an overridden check function to check direction.
		// Only works for horizontal or vertical.

		// Check which direction the slider goes, and return the one the player is trying to take.
		private bool CheckDirection(Slider.Direction direction, MoveDirection move) => 
			(Slider.Direction.TopToBottom == direction || Slider.Direction.BottomToTop == direction) == IsVertical(move);

		/// <summary>
		/// Up and Down count as vertical; every other move, including None, counts as horizontal.
		/// </summary>
		private bool IsVertical(MoveDirection move) => move == MoveDirection.Up || move == MoveDirection.Down;

		/// <summary>
		/// A move passes only when its axis matches the slider's axis, so moves across it are left
		/// to navigation.
		/// </summary>
		protected override bool Check(AxisEventData data) => CheckDirection(Target.direction, data.moveDir);
	}
}
