/*
 * Builds the file-loading errors, each using one of the two constant codes as its message instead
 * of the file path.
 */
using System.IO;

namespace ELNERA.BaseUnity
{
    public static class FileOperationUtils
    {
        public const string FILE_DOES_NOT_EXIST = "FileDoesNotExist";
        public const string CORRUPTED_FILE = "CorruptedFile";
        
        public static System.Exception FileLoadException()
        {
            return new FileLoadException(CORRUPTED_FILE);
        }
        
        public static void CheckExists(string file)
        {
            // Throws before any read is attempted when the path is absent.
            if (!File.Exists(file))
            {
                throw new FileNotFoundException(FILE_DOES_NOT_EXIST);
            }
        }
    }
}
