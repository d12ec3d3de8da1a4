using System;

namespace ELNERA.BaseUnity
{
    public static class GuidUtils
    {
        /// <summary>
        /// A new random id as a string in the 8-4-4-4-12 digit form.
        /// </summary>
        public static string NewGuid()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
