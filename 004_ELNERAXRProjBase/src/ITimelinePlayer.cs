using UnityEngine.Events;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A player that opens one timeline (TClip) at a time.
    /// </summary>
    public interface ITimelinePlayer<TClip>
    {
        TClip Clip { get; }
        UnityEvent<TClip> OnOpen { get; }
        UnityEvent OnClose { get; }

        void Open(TClip clip);
        void Close();
    }
}
