using Cysharp.Threading.Tasks;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// An asynchronous process that turns its input into an output.
    /// </summary>
    public interface IProcess<TInput, TOutput>
    {
        TInput Input { get; }
        UniTask<TOutput> Execute();
    }
}
