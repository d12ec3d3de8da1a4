using System;

namespace ELNERA.XRProj
{
    /// <summary>
    /// A model conversion failed; the message says at which step.
    /// </summary>
    public class ModelConvertException : Exception
    {
        public ModelConvertException(string message) : base(message)
        {
        }
    }
}
