/*
 * Laser targets are notified when a hit starts and when it ends.
 */
namespace ELNERA.BaseVR
{
	public interface ILaserObject
	{
		void OnBeginHit();
		void OnEndHit();
	}
}
