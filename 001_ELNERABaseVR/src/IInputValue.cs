namespace ELNERA.BaseVR
{
	/// <summary>
	/// Represent by some reason periodically changing value.
	/// <br/>Main usage of this type to work with GameModelBinding via reference in the sripatable object
	/// </summary>
	public interface IInputValue<T>
		where T : struct
	{
		/// <summary>
		/// Actual value of the current frame on Update.
		/// <br/>Will not change, do not use for reading the value
		/// </summary>
		T LastValue { get; }

		/// <summary>
		/// Value to read on the current frame.
		/// <br/>Active value, stable during frame.
		/// </summary>
		T Value { get; }

		/// <summary>
		/// Update actual and non-actual values
		/// </summary>
		/// <param name="newValue">New value to store</param>
		void Update(T newValue);
	}
}
