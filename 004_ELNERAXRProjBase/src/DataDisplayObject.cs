/*
 * Polls an abstract data source on a repeating timer and shows the results in a panel of text
 * fields with a colored status image. Each enable starts an async loop that waits the configured
 * number of seconds between rounds. In each round the loop either fetches, or turns the status red
 * when the subclass reports it cannot fetch. A fetch writes the object's name, the optional
 * minimum, average and maximum, the update time and the latest value, then turns the status green.
 * Subclasses decide when fetching is possible, retrieve the data, and read numbers and timestamps
 * out of the returned JSON token.
 */
using System;
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProjBase
{
    public abstract class DataDisplayObject : LibraryObject
    {
        [SerializeField]
        float _updateFrequencyInSeconds = 1f;
        
        [SerializeField, IgnoreField]
        TextMeshProUGUI _currentValueText = null;
        [SerializeField, IgnoreField]
        TextMeshProUGUI _descriptionText = null;
        [SerializeField, IgnoreField]
        TextMeshProUGUI _fetchDateText = null;
        
        [SerializeField, IgnoreField]
        GameObject _minElement = null;
        [SerializeField, IgnoreField]
        TextMeshProUGUI _minText = null;
        [SerializeField, IgnoreField]
        GameObject _maxElement = null;
        [SerializeField, IgnoreField]
        TextMeshProUGUI _maxText = null;
        [SerializeField, IgnoreField]
        GameObject _avgElement = null;
        [SerializeField, IgnoreField]
        TextMeshProUGUI _avgText = null;
        
        [SerializeField, IgnoreField]
        Image _statusImage = null;
        
        [SerializeField]
        bool _showMin = false;
        [SerializeField]
        bool _showMax = false;
        [SerializeField]
        bool _showAverage = false;
        
        /// <summary>
        /// Cleared on disable, but the loop only checks it at the top of each round, after the
        /// previous wait has finished.
        /// </summary>
        bool _update = true;
        /// <summary>
        /// Raised on each enable so an older loop sees a mismatch and exits. For example, after a
        /// disable and re-enable within one wait, the first loop wakes holding 1 while the field is
        /// 2.
        /// </summary>
        int _loopVersion;
        protected abstract bool CanFetch { get; }
        protected abstract UniTask<JToken> GetData();
        protected abstract string GetNumberData(JToken data, NumberDataMode mode);
        protected abstract DateTime GetUpdateDateTime(JToken data);

        public float UpdateFrequencyInSeconds
        {
            get => _updateFrequencyInSeconds;
            set => _updateFrequencyInSeconds = value;
        }

        public bool ShowMin
        {
            get => _showMin;
            set => _showMin = value;
        }

        public bool ShowMax
        {
            get => _showMax;
            set => _showMax = value;
        }

        public bool ShowAverage
        {
            get => _showAverage;
            set => _showAverage = value;
        }

        protected virtual void OnEnable()
        {
            // Each enable starts a loop and retires the one before. Disabling clears the flag, and
            // the loop stops at its next check.
            _update = true;
            _loopVersion++;
            StartUpdateTask().Forget();
        }

        protected virtual void OnDisable()
        {
            _update = false;
        }

        async UniTaskVoid StartUpdateTask()
        {
            // Captured once, so this loop ends as soon as a later enable raises the field.
            int version = _loopVersion;
            while (_update && version == _loopVersion)
            {
                if (CanFetch)
                    await FetchData();
                else
                    SetStatus(false);

                // The interval is read anew each round, so a changed UpdateFrequencyInSeconds
                // takes effect on the next wait.
                await UniTask.Delay(TimeSpan.FromSeconds(_updateFrequencyInSeconds));
            }
        }

        /// <summary>
        /// Nothing here checks the enabled state after awaiting GetData, so a fetch running when
        /// the object is disabled still finishes and writes the UI.
        /// </summary>
        async UniTask FetchData()
        {
            try
            {
                _descriptionText.text = name;
                var data = await GetData();
                
                UpdateElement(_minElement, _minText, _showMin, data, NumberDataMode.Minimum);
                UpdateElement(_avgElement, _avgText, _showAverage, data, NumberDataMode.Average);
                UpdateElement(_maxElement, _maxText, _showMax, data, NumberDataMode.Maximum);
                // hh with tt formats the time on a 12-hour clock with an AM/PM designator.
                _fetchDateText.text = GetUpdateDateTime(data).ToString("yyyy/MM/dd - hh:mm:ss tt");
                
                _currentValueText.text = GetNumberData(data, NumberDataMode.Last);
                SetStatus(true);
            }
            catch (Exception e)
            {
                // A throw from GetData or from the subclass parsers is logged and shown as red.
                // Fields written before the throw keep their new text.
                Debug.LogException(e);
                SetStatus(false);
            }
        }

        void UpdateElement(GameObject element, TextMeshProUGUI text, bool display, JToken data, NumberDataMode mode)
        {
            // A hidden element is deactivated and its text is left as it was, so GetNumberData is
            // only called for the modes that are shown.
            element.SetActive(display);
            if (display)
                text.text = GetNumberData(data, mode);
        }
        
        void SetStatus(bool status)
        {
            _statusImage.color = status ? Color.green : Color.red;
        }
    }
}
