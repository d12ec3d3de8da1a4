using UnityEngine;
using UnityEngine.Events;

namespace ELNERA.BaseVR
{
	/// <summary>
	/// Hold the state of a hand animation. Broadcasts changes when they occur so the animation knows when to update.
	/// </summary>
	public class VRHandClipSource
	{
		public UnityEvent OnChangeState = new UnityEvent();
		
		/// <summary>
		/// State being forwarded to the hand animation <seealso cref="HandStateUtils"/>
		/// </summary>
		public int State
		{
			get { return _state; }
			set
			{
				// Every assignment raises OnChangeState, even when the value has not changed.
				_state = value;
				OnChangeState?.Invoke();
			}
		}
		
		public HandState StateEnum
		{
			// Values outside HandState come back as Custom, while the raw int is kept.
			get => HandStateUtils.GetStateFromInt(State);
			set => State = (int)value;
		}
		
		private int _state;

		public void ClearListeners()
		{
			OnChangeState.RemoveAllListeners();
		}
	}
}
