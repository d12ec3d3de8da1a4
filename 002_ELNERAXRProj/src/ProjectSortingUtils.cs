/*
 * Maps a project sort mode to a comparison delegate for sorting projects; any mode other than Name
 * or DateModified throws ArgumentOutOfRangeException.
 */
using System;


namespace ELNERA.XRProj {

    public static class ProjectSortingUtils {
        private static int SortByName(
            [JetBrains.Annotations.NotNull] XRProjBase.IXRProject p1,
            [JetBrains.Annotations.NotNull] XRProjBase.IXRProject p2) {
            // Ordinal comparison is case-sensitive by character code, so "Zeta" sorts before
            // "alpha" because 'Z' is 90 and 'a' is 97.
            return string.Compare(p1.Name, p2.Name, StringComparison.Ordinal);
        }

        private static int SortByDate(
            [JetBrains.Annotations.NotNull] XRProjBase.IXRProject p1,
            [JetBrains.Annotations.NotNull] XRProjBase.IXRProject p2) {
            // Sorts ascending by modification time, so the oldest project comes first.
            return p1.DateModified.CompareTo(p2.DateModified);
        }

        public static Comparison<XRProjBase.IXRProject> GetSortFunction(ProjectSortMode mode) {
            switch (mode) {
                case ProjectSortMode.Name:
                    return SortByName;
                case ProjectSortMode.DateModified:
                    return SortByDate;
                default:
                    throw new ArgumentOutOfRangeException("mode",
                        string.Format("Sorting method \"{0}\" not configured", mode));
            }
        }
    }
}
