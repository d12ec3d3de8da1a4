/*
 * Converts .stp and .step files by calling CadConverterUtils on the thread pool, which writes the
 * result to the given output path. Its status callbacks are relayed as progress on the main
 * thread. A failure reported through the failure callback is stored and rethrown only after
 * control returns to the main thread.
 */
using System;
using Cysharp.Threading.Tasks;
using ELNERA.DataExchange;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    [ConvertFormats(new string[]
    {
        ".stp",
        ".step",
    })]
    public class CadConverter : ModelConverter
    {
        public new static readonly string[] Extensions = new string[]
        {
            ".stp",
            ".step",
        };
        // Number of ConversionStatus values, used as the denominator when turning a status into
        // progress.
        private readonly int _statusCount;

        public CadConverter()
        {
            _statusCount = Enum.GetValues(typeof(ConversionStatus)).Length;
        }

        public override float GetScaleUnits()
        {
            return 0.001f;
        }

        public override bool PBR()
        {
            return false;
        }

        public override UnityEngine.Quaternion GetDefaultRotation()
        {
            return UnityEngine.Quaternion.Euler(-90, 0, 0);
        }

        public override async UniTask Convert(string input, string output, Action<float> onProgress, object extraData = null)
        {
            var helper = ThreadHelper.Instance;
            ModelConvertException exception = null;
            await UniTask.SwitchToThreadPool();

            CadConverterUtils.Convert(
                input, //inputFile
                output, //outputFile
                (TesselationSettings)extraData, //settings
                () => { }, //onFinish
                status => //onProgress
                {
                    // A status's integer value divided by the count: with 5 enum values, a status
                    // whose integer value is 2 reports 0.4.
                    var progress = (int)status / (float)_statusCount;
                    helper.ExecuteInMainThread(() => onProgress(progress));
                },
                status => //onFailure
                {
                    exception = new ModelConvertException(status.ToString());
                });

            await UniTask.SwitchToMainThread();

            // The exception is thrown here rather than inside the callback, so the caller's catch
            // (ConversionManager's, for example) runs on the main thread.
            if (exception != null)
            {
                throw exception;
            }
        }
    }
}
