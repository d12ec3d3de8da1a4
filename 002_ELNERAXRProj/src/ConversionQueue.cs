/*
 * Queues model-file conversions and runs them one at a time from a coroutine that checks the queue
 * every fixed update. The public ConvertFile overloads reserve a unique .glb output path in the
 * temp directory and create it as an empty file. They then wrap the paths and tesselation settings
 * in a ConvertData, enqueue it and raise OnAddFile. When the running count is below the limit, the
 * coroutine dequeues one item and starts an async conversion, which fills PBR, rotation and scale
 * units from the converter picked for the input and reports progress. Each conversion ends in
 * ConversionComplete or OnError; both lower the counter, raise their own event and then
 * OnRemoveFile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ELNERA.BaseUnity;
using ELNERA.DataExchange;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.Events;

namespace ELNERA.XRProj
{
    public class ConversionManager : MonoBehaviour
    {
        /// <summary>
        /// Holds items that have not started yet; only the coroutine dequeues, so an item leaves
        /// this queue as soon as its conversion begins.
        /// </summary>
        private readonly Queue<ConvertData> _conversionQueue = new Queue<ConvertData>();
        public UnityEvent<ConvertData> OnAddFile = new GenericEvent<ConvertData>();
        public UnityEvent<ConvertData> OnRemoveFile = new GenericEvent<ConvertData>();
        public UnityEvent<ConvertData> OnConversionError = new GenericEvent<ConvertData>();
        public UnityEvent<ConvertData> OnConversionProgress = new GenericEvent<ConvertData>();
        public UnityEvent<ConvertData> OnConversionComplete = new GenericEvent<ConvertData>();
        /// <summary>
        /// Settings used by the single-argument ConvertFile; being serialized, the inspector can
        /// override them.
        /// </summary>
        [SerializeField] private TesselationSettings _defaultSettings = new TesselationSettings()
        {
            AdaptiveMin = false,
            AngularDeflection = 1,
            LinearDeflection = 2,
            MinSize = 0.25f,
            Relative = false
        };

        /// <summary>
        /// Awake replaces this with FileUtils.GetTempDirectory(), so at runtime output files go to
        /// that directory.
        /// </summary>
        [SerializeField] private string _conversionsDirectory = "Conversions";
        private Logger _logger;

        const int MAX_SIMULTANEOUS_CONVERSIONS = 1;
        /// <summary>
        /// Number of conversions in flight; with the limit of 1, the next item starts only after
        /// ConversionComplete or OnError lowers this back to 0.
        /// </summary>
        private int _conversions = 0;

        /// <summary>
        /// Counts only running conversions, not queued ones; EditorScene reads this to refuse
        /// project changes.
        /// </summary>
        public bool IsConverting => _conversions > 0;

        private void Awake()
        {
            _conversionsDirectory = FileUtils.GetTempDirectory();
            _logger = Logger.GetLogger(Path.Combine(Application.persistentDataPath, "ConversionLogs.txt"));
            StartCoroutine(StartConversionQueue());
        }

        public void ConvertFile(string inputPath)
        {
            ConvertFile(inputPath, _defaultSettings);
        }

        public void ConvertFile(string inputPath, TesselationSettings settings)
        {
            string outputPath = GetConversionPath(inputPath);
            // The empty file puts the output path on disk before conversion starts; OnError
            // deletes it if the conversion fails.
            File.WriteAllText(outputPath, string.Empty);

            var data = new ConvertData(inputPath, outputPath, settings);
            AddFile(data);
        }

        private IEnumerator StartConversionQueue()
        {
            while (true)
            {
                // At most one item is dequeued per pass, even if the limit were raised.
                if (_conversionQueue.Count > 0 && _conversions < MAX_SIMULTANEOUS_CONVERSIONS)
                {
                    var data = _conversionQueue.Dequeue();
                    ConvertFile(data);
                }

                // Pauses the loop until the next fixed update, so an empty queue is checked once
                // per physics step.
                yield return new WaitForFixedUpdate();
            }
        }

        /// <summary>
        /// The coroutine does not await this call; only the counter incremented here holds back the
        /// next queued item.
        /// </summary>
        private async void ConvertFile(ConvertData data)
        {
            _conversions++;
            data.Status = ConvertStatus.Converting;

            _logger.LogEmptyLine(); //Separador de linhas

            // A missing file or a format without a converter ends in OnError, which frees the slot.
            try
            {
                Log(data, "Converting, Size= " + FileSize(data.InputPath));

                var converter = ModelConverterUtils.GetConverterFor(data.InputPath);

                data.PBR = converter.PBR();
                data.Rotation = converter.GetDefaultRotation();
                // The converter's reported units pass through WorkingUnitsUtils.GuessWorkingUnits
                // before being stored.
                data.ScaleUnits = WorkingUnitsUtils.GuessWorkingUnits(converter.GetScaleUnits());

                // Each progress report stores the value in data, raises OnConversionProgress and
                // writes a log line.
                await converter.Convert(data.InputPath, data.OutputPath, (float progress) => OnProgressUpdate(data, progress), data.Settings);
                // Reached only if Convert finishes without throwing; an exception thrown here also
                // lands in the catch below.
                ConversionComplete(data);
            }
            catch (Exception e)
            {
                // Only the exception message is passed on, logged as "Error on step <message>".
                OnError(data, e.Message);
            }
        }

        private void ConversionComplete(ConvertData data)
        {
            // Progress is forced to 1 whatever the last reported value was.
            data.Progress = 1;
            data.Status = ConvertStatus.Complete;
            Log(data, "Status=Finished, Size= " + FileSize(data.OutputPath));
            OnComplete(data);
            // The counter drops after the events, so OnConversionComplete listeners still see
            // IsConverting as true.
            _conversions--;
        }

        private void OnProgressUpdate(ConvertData data, float progress)
        {
            data.Progress = progress;
            OnConversionProgress?.Invoke(data);
            Log(data, $"Status={progress}");
        }

        private void OnError(ConvertData data, string status)
        {
            // Lowered before the events, unlike the success path, so error listeners already see
            // the slot free. Status is not changed here and stays Converting.
            _conversions--;
            Log(data, "Error on step " + status);
            OnError(data);

            if (File.Exists(data.OutputPath))
            {
                File.Delete(data.OutputPath);
            }
        }

        private void AddFile(ConvertData data)
        {
            _conversionQueue.Enqueue(data);
            OnAddFile.Invoke(data);
        }

        /// <summary>
        /// The item was already dequeued, so this only notifies listeners.
        /// </summary>
        private void RemoveFile(ConvertData data)
        {
            OnRemoveFile.Invoke(data);
        }

        private void OnComplete(ConvertData data)
        {
            OnConversionComplete.Invoke(data);
            RemoveFile(data);
        }

        private void OnError(ConvertData data)
        {
            OnConversionError.Invoke(data);
            RemoveFile(data);
        }

        private string FileSize(string path)
        {
            var fileInfo = new FileInfo(path);
            // Integer division truncates: 1500 bytes gives "1KB", anything under 1024 bytes gives
            // "0KB".
            return (fileInfo.Length / 1024).ToString() + "KB";
        }

        private string GetConversionPath(string inputPath)
        {
            string fileName = Path.GetFileNameWithoutExtension(inputPath);
            // Only the input's bare name is kept, so "models/part.step" yields a .glb path based
            // on "part" in the conversions directory.
            return FileUtils.GetUniqueFilePath(_conversionsDirectory, fileName, "glb");
        }

        private void Log(ConvertData data, string text)
        {
            _logger.LogLine($"{data.Name} - {text}");
        }
    }

    // A classe que representa os dados de uma conversão até o momento de sua finalização
    public class ConvertData
    {
        public string Id { get; }
        public string Name => Path.GetFileNameWithoutExtension(InputPath);
        public string InputPath { get; }
        public TesselationSettings Settings { get; }
        public ConvertStatus Status { get; set; }
        public string OutputPath { get; }
        public WorkingUnits ScaleUnits { get; set; }
        public bool PBR { get; set; }
        public Quaternion Rotation { get; set; }
        public float Progress { get; set; }

        public ConvertData(string inputPath, string outputPath, TesselationSettings settings)
        {
            // A fresh id is generated for each instance at construction.
            Id = GuidUtils.NewGuid();
            InputPath = inputPath;
            OutputPath = outputPath;
            Settings = settings;
            // Status starts as Enqueued, becomes Converting when dequeued and Complete on success.
            Status = ConvertStatus.Enqueued;
        }
    }
}
