using Cysharp.Threading.Tasks;

namespace ELNERA.BaseVR
{
	/// <summary>
	/// Code block reduces code duplication between and withing different classes 
	/// and allows you to execute primary logic without caring
	/// about state management code(callbacks or something different)
	/// </summary>
	public interface ICodeBlock
	{
		/// <summary>
		/// The async form of Run, for callers that wait for the block to finish.
		/// </summary>
		UniTask ExecuteAsync();

		void Run();
	}
}
