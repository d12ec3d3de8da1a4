using System;
using UnityEngine;

namespace ELNERA.BaseVR
{
	/// <summary>
	/// Represents a sequence of button presses registered to VRController through <see cref="VRController.RegisterSequence"/>.
	/// </summary>
	public class ControllerInputSequence
	{
		/// <summary>
		/// The buttons that have to be pressed in order.
		/// </summary>
		public ButtonId[] Sequence;

		/// <summary>
		/// Triggers after a correct sequence is achieved.
		/// </summary>
		public Action Callback;

		public float LastClickTime { get; private set; }
		public int CurrentIndex { get; private set; }

		/// <inheritdoc cref="ControllerInputSequence"/>
		/// <param name="sequence">Sequence of ButtonIds</param>
		/// <param name="callback">Delegate to be called after correct sequence is achieved</param>
		public ControllerInputSequence(ButtonId[] sequence, Action callback)
		{
			Sequence = sequence;
			Callback = callback;
			// The clock starts at creation, and Update resets the sequence only when CurrentIndex
			// is above 0.
			LastClickTime = Time.time;
			CurrentIndex = 0;
		}

		/// <summary>
		/// Resets the sequence back to 0
		/// </summary>
		internal void Reset()
		{
			CurrentIndex = 0;
			// -1 marks that there was no click; Update never checks it while CurrentIndex is 0.
			LastClickTime = -1;
		}

		/// <summary>
		/// Performs an action on click. Is called in Update of <see cref="VRController"/>
		/// </summary>
		internal void Clicked()
		{
			LastClickTime = Time.time;
			CurrentIndex++;

			// Finishing the sequence sets the index back to 0 before the callback runs, so the
			// callback may register more sequences or trigger again right away.
			if (CurrentIndex >= Sequence.Length) {
				CurrentIndex = 0;
				Callback?.Invoke();
			}
		}

		internal ButtonId CurrentButton {
			// Throws if the array is empty, since index 0 is then out of range.
			get { return Sequence[CurrentIndex]; }
		}
	}
}
