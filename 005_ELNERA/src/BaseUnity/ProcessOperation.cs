/*
 * Base for asynchronous operations whose input is fixed at construction; subclasses implement
 * Execute to produce the output.
 */
using Cysharp.Threading.Tasks;

namespace ELNERA.BaseUnity
{
    public abstract class ProcessOperation<TInput, TOutput>
        : IProcess<TInput, TOutput>
    {
        public TInput Input { get; }
    
        protected ProcessOperation(TInput input)
        {
            Input = input;
        }
        
        public abstract UniTask<TOutput> Execute();
    }
}
