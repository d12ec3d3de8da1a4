/*
 * Contract for listeners whose listening can be toggled and progress reset.
 */
namespace ELNERA.BaseVR
{
    public interface IEventListener
    {
        public bool IsListening { get; set; }

        public void ResetEvent();
    }
}
