namespace ELNERA.BaseVR
{
	/// <summary>
	/// Defines how this group should be checked
	/// </summary>
	public enum TaskEvaluationMode
	{
		/// <summary>
		/// Check on task start
		/// </summary>
		OnStartTask,

		/// <summary>
		/// Check all events OnChanged
		/// </summary>
		TaskUpdate,

		/// <summary>
		/// Check on task complete
		/// </summary>
		OnCompleteTask,

		/// <summary>
		/// Event driven check 
		/// </summary>
		OnEventRaised
	}
}
