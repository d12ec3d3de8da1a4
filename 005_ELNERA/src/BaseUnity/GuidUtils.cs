using System;

namespace ELNERA.BaseUnity
{
    public static class GuidUtils
    {
        /// <summary>
        /// A fresh id in the 36-character form, such as "3f2504e0-4f89-11d3-9a0c-0305e82c3301".
        /// </summary>
        public static string NewGuid() => Guid.NewGuid().ToString();
    }
}
