/*
 * Application scenes, plus storage access levels whose integer values rise from None (0) to Full
 * (2).
 */
namespace ELNERA.XRPlatform
{
public enum XRAppScene
{
	License,
	Lobby,
	Presentation
}

public enum StorageAccessLevel
{
    None,
    ReadOnly,
    Full
}
}
