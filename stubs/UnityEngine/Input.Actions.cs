// Stand-in for the state of XR controllers bound to Input System actions: with no device attached,
// an action reads the value that the host or a test gives it here ("Map/Action"), else its default.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class StandInInput
    {
        private static readonly Dictionary<string, object> ActionValues = new Dictionary<string, object>();

        /// <summary>Sets what the action (for example "Right/GripAxis") reads from the next read on.</summary>
        public static void SetAction(string mapAndAction, object value) { ActionValues[mapAndAction] = value; }

        internal static TValue ReadAction<TValue>(string mapAndAction) where TValue : struct =>
            ActionValues.TryGetValue(mapAndAction, out var value) && value is TValue typed ? typed : default;
    }
}
