/*
 * Wraps the native CadConverter library's Convert entry point, passing a tessellation settings
 * struct laid out for interop and three callbacks. Caller-supplied Action<ConversionStatus>
 * callbacks are wrapped in a private delegate type, and each wrapper is cached against its action
 * in a ConditionalWeakTable. The string overload adds a terminating NUL and forwards to the
 * char-array overload, which hands everything to the native call.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ELNERA.DataExchange
{
    [Serializable]
    public struct TesselationSettings
    {
        /// <summary>
        /// U1 marshals the bool as a single byte rather than the default four-byte BOOL.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)] public bool Relative;

        public float LinearDeflection;

        public float AngularDeflection;

        [MarshalAs(UnmanagedType.U1)] public bool AdaptiveMin;

        public float MinSize;

        /// <summary>
        /// Across Low, Med and High, LinearDeflection falls 60, 15, 2 and MinSize falls 50, 10,
        /// 0.25; only High turns AdaptiveMin off.
        /// </summary>
        public static readonly TesselationSettings Low = new TesselationSettings()
        {
            AdaptiveMin = true, Relative = false, LinearDeflection = 60, AngularDeflection = 4.712f, MinSize = 50
        };

        public static readonly TesselationSettings Med = new TesselationSettings()
        {
            AdaptiveMin = true, Relative = false, LinearDeflection = 15, AngularDeflection = 1.745f, MinSize = 10
        };

        public static readonly TesselationSettings High = new TesselationSettings()
        {
            AdaptiveMin = false, Relative = false, LinearDeflection = 2, AngularDeflection = 1f, MinSize = 0.25f
        };
    }

    public enum ConversionStatus
    {
        READING_FILE,
        INTERPRETING_FILE,
        TESSELATING,
        SAVING
    }

    public class CadConverterUtils
    {
        private delegate void ConversionStatusCallback(ConversionStatus status);

        /// <summary>
        /// The table holds each wrapper only as long as its action is reachable, so a caller
        /// keeping the action also keeps the wrapper passed to native code.
        /// </summary>
        private static readonly ConditionalWeakTable<Action<ConversionStatus>, ConversionStatusCallback> StatusCallbacks =
            new ConditionalWeakTable<Action<ConversionStatus>, ConversionStatusCallback>();

        [DllImport("CadConverter", EntryPoint = "Convert", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern void ConvertNative(string path, char[] savePath, TesselationSettings settings,
            [MarshalAs(UnmanagedType.FunctionPtr)] Action onComplete,
            [MarshalAs(UnmanagedType.FunctionPtr)] ConversionStatusCallback onProgress,
            [MarshalAs(UnmanagedType.FunctionPtr)] ConversionStatusCallback onError);

        /// <summary>
        /// A null action becomes a null function pointer; otherwise GetValue returns the cached
        /// wrapper or creates one, so the same action always maps to one wrapper.
        /// </summary>
        private static ConversionStatusCallback ToStatusCallback(Action<ConversionStatus> action) =>
            action == null ? null : StatusCallbacks.GetValue(action, a => new ConversionStatusCallback(a));

        public static void Convert(string path, char[] savePath, TesselationSettings settings,
            Action onComplete,
            Action<ConversionStatus> onProgress,
            Action<ConversionStatus> onError) =>
            ConvertNative(path, savePath, settings, onComplete, ToStatusCallback(onProgress), ToStatusCallback(onError));

        /// <summary>
        /// The path is turned into a NUL-terminated buffer; for example "a.obj" becomes six chars
        /// ending in '\0'.
        /// </summary>
        public static void Convert(string path, string savePath, TesselationSettings settings,
            Action onComplete,
            Action<ConversionStatus> onProgress,
            Action<ConversionStatus> onError) =>
            Convert(path, savePath.ToCharArray().Concat(new char[] { '\0' }).ToArray(), settings, onComplete, onProgress, onError);
    }
}
