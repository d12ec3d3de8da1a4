/*
 * Identified, undoable async step with a flag requesting a retry after errors.
 */
using Cysharp.Threading.Tasks;

namespace ELNERA.XRPlatform {
    public interface IPresentationTask {
        PresentationTaskId Id { get; }

        bool RetryOnError { get; }
        
        UniTask Execute();
        UniTask Undo();
    }
}
