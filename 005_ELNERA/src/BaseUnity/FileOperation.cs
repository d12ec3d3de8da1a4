/*
 * Adapts the generic process base to file input: Execute just awaits the subclass's Internal_Load,
 * and FileName comes from the reader passed in.
 */
using Cysharp.Threading.Tasks;

namespace ELNERA.BaseUnity
{
    public abstract class FileOperation<TOutput>
        : ProcessOperation<IFileReader, TOutput>
    {
        public string FileName => Input.FileName;
        
        protected FileOperation(IFileReader input) : base(input)
        {
        }
        
        public override async UniTask<TOutput> Execute()
        {
            return await Internal_Load();
        }
#region Internal
        protected abstract UniTask<TOutput> Internal_Load();
        
        /// <summary>
        /// Lets subclasses raise the same corrupted-file exception.
        /// </summary>
        protected static System.Exception FileLoadException()
        {
            return FileOperationUtils.FileLoadException();
        }
        #endregion
    }
}
