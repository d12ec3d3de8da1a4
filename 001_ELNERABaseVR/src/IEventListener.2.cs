/*
 * Contract for a listener that can be switched on or off and reset.
 */
namespace ELNERA.BaseVR
{
	public interface IEventListener
	{
		public bool IsListening { get; set; }
		
		public void ResetEvent();
	}
}
