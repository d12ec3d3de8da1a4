namespace ELNERA.BaseVR
{
	/// <summary>
	/// Represents a flag to determine if the current state of an interactable will highlight. Used together with <see cref="IVRPointer"/> and <see cref="InteractableObject.OnHit"/>
	/// </summary>
	public enum TransparencyState
	{
		On,
		Off
	}
}
