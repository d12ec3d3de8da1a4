/*
 * Defines points at which loading can be triggered, and identifiers for presentation tasks.
 */
namespace ELNERA.XRPlatform
{
	enum LoadEvent
	{
		Awake,
		Start,
		OnEnable,
		Manual,
	}

	public enum PresentationTaskId
	{
		Connection,
		JoinRoom,
		LoadScene,
		LoadAssemblies,
		Undo,
	}
}
