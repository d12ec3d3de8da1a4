namespace ELNERA.BaseVR
{
	/// <summary>
	/// Common condition checker
	/// </summary>
	public interface IConditionChecker
	{
		/// <summary>
		/// Returns whether the condition holds at the time of the call.
		/// </summary>
		bool Check();
	}
}
