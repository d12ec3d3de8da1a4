using UnityEngine;

#nullable enable

namespace ELNERA.XRPlatform
{
    public static class IARManagerExtensions
    {
        /// <summary>
        /// Returns the first tracker from this manager that matches the provided type.
        /// </summary>
        /// <typeparam name="TTracker">The type of tracker to search for.</typeparam>
        /// <param name="manager">The manager whose trackers will be searched.</param>
        /// <returns>A tracker from the manager with the provided type, or null.</returns>
        public static TTracker? FindTracker<TTracker>(this IARManager manager)
            where TTracker : class, IARTracker
        {
            // Returns the first match in the dictionary's enumeration order, so when several
            // trackers share a type the result is unspecified.
            foreach (var tracker in manager.Trackers.Values)
            {
                if (tracker is TTracker ret)
                {
                    return ret;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a manager's current tracker restricted to the specified type if it matches it.
        /// </summary>
        /// <typeparam name="TTracker">The <see cref="IARTracker"/> restriction type.</typeparam>
        /// <param name="manager">The source <see cref="IARManager"/>.</param>
        /// <returns>A restricted <see cref="Tracker"/> if the manager's current tracker matches the restriction, null otherwise.</returns>
        public static TTracker GetCurrentTracker<TTracker>(this IARManager manager)
            where TTracker : IARTracker
        {
            // For value-type trackers the mismatch result is the default struct rather than null,
            // despite the null-forgiving operator.
            return manager.Tracker is TTracker tracker ? tracker : default!;
        }
    }
}
