using System;

namespace ELNERA.XRProj
{
    /// <summary>
    /// A named editor command bound to a key sequence. Context is the id of the view where the key
    /// works (empty: everywhere); with AllowMouseOver it also works while the pointer is over that
    /// view without it having focus.
    /// </summary>
    public class SystemCommand
    {
        public InputSequence Input { get; }
        public string Context { get; }
        public string Id { get; }
        public bool AllowMouseOver { get; }
        public Action Action { get; }
        public bool IsVisible { get; set; } = true;

        public SystemCommand(InputSequence input, string context, string id, bool allowMouseOver = false, Action action = null)
        {
            Input = input;
            Context = context ?? string.Empty;
            Id = id;
            AllowMouseOver = allowMouseOver;
            Action = action;
        }

        public void Invoke()
        {
            Action?.Invoke();
        }
    }
}
