/*
 * Produces the presentation tasks for a project under the given join options.
 */
using System.Collections.Generic;
using ELNERA.XRProjBase;

namespace ELNERA.XRPlatform {
    public interface IPresentationTasksService {
        IEnumerable<IPresentationTask> GetTasks(IXRProject project, JoinPresentationOptions options);
    }
}
