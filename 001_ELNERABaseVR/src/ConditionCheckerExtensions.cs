/*
 * Folds a list of checkers into one boolean; All and Any stop at the first deciding result, so
 * later checkers may never have Check called.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;

namespace ELNERA.BaseVR
{
    public static class ConditionCheckerExtensions
    {
        /// <summary>
        /// An empty list yields true.
        /// </summary>
        public static bool All(this IReadOnlyList<ConditionChecker> conditions)
        {
            foreach (var condition in conditions)
            {
                if (!condition.Check())
                    return false;
            }

            return true;
        }

        /// <summary>
        /// An empty list yields false, so None on an empty list yields true.
        /// </summary>
        public static bool Any(this IReadOnlyList<ConditionChecker> conditions)
        {
            foreach (var condition in conditions)
            {
                if (condition.Check())
                    return true;
            }

            return false;
        }

        public static bool None(this IReadOnlyList<ConditionChecker> conditions)
        {
            return !conditions.Any();
        }
    }
}
