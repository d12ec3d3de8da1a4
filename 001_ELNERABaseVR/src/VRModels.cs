using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.XR;
using UnityEngine.XR.Management;

namespace ELNERA.BaseVR
{
	// The AsyncTask delegates are declared once, in AsyncEvent.cs.
	
	#region Inputs
	
	/// <summary>
	/// Names the edge that a fill starts from.
	/// </summary>
	public enum FillOrigin
	{
		BOTTOM,
		RIGHT,
		TOP,
		LEFT,
	}
	
	/// <summary>
	/// Mode used to check should the group check all conditions(AND) or should one passed condition is enough(OR)
	/// </summary>
	public enum GroupCheckMode
	{
		All,
		Any,
	}
	
	/// <summary>
	/// States of the LefHand
	/// </summary>
	public enum LeftHandMode
	{
		Copy,
		Flip,
		Custom
	}
	
	/// <summary>
	/// Types of limb
	/// </summary>
	public enum LimbType
	{
		LeftHand,
		RightHand,
		Head
	}
	
	/// <summary>
	/// Props type
	/// </summary>
	public enum PropType
	{
		Material,
		Accessory
	}
	
	#endregion

	public interface IAxisState<T>
	{
		/// <summary>
		/// Raw axis state value
		/// </summary>
		T Value { get; set; }
		
		/// <summary>
		/// Movement from last frame
		/// </summary>
		T Delta { get; set; }
	}
	
	public enum ChangeTaskReason
	{
		None = 0,
		Complete = 1,
		Forward = 2,
		Back = 3
	}
}
