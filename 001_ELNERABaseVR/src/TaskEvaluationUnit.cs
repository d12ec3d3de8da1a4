/*
 * Detects one kind of mistake during a task and reports an error when all its error conditions
 * hold. In TaskUpdate mode it checks every frame and reports once the conditions have held for the
 * configured time; in OnEventRaised mode it checks when the bound event fires. The owning
 * evaluation also calls it directly for OnCompleteTask units. Starting and stopping rewind and
 * toggle any listener conditions and bind or unbind the event. A report logs the description and
 * sets a flag that stays set until the next start.
 */
using ELNERA.BD.VR;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class TaskEvaluationUnit : MonoBehaviour
    {
        [SerializeField] private ConditionChecker[] _errorConditions;
        [SerializeField] private TaskEvaluationMode _mode;
        [SerializeField] private UnityEventReference _event;
        
        /// <summary>
        /// How many milliseconds the conditions must keep holding before a report; 0 reports on the
        /// first frame they hold.
        /// </summary>
        [SerializeField] private int _errorTimeMs = 0;
        [SerializeField] private string _errorDescription;
        [SerializeField] private float _points = 1f;
        
        
        private bool _isEvaluating = false;
        private bool _hasErrors;
        /// <summary>
        /// Time.time when the current unbroken run of true results began.
        /// </summary>
        private float _startErrorTime;
        private bool _errorReported;
        
        public TaskEvaluationMode Mode => _mode;
        public float Points => _points;
        public string ErrorDescription
        {
            get => _errorDescription;
            set => _errorDescription = value;
        }
        public bool ErrorReported => _errorReported;

        public UnityEventReference Event => _event;

        void Update()
        {
            // Polling stops after a report, so each StartEvaluation yields at most one report from
            // Update.
            if (!_isEvaluating || _errorReported)
                return;
            
            var result = Evaluate();
            // A change from false to true restarts the timer. With 500 ms and conditions true from
            // time 2.0, the report comes on the first frame at or after 2.5; a single false frame
            // in between restarts the wait.
            if (result && !_hasErrors)
            {
                _startErrorTime = Time.time;
            }

            if (result && (Time.time - _startErrorTime) >= (_errorTimeMs * 0.001f))
            {
                ReportError();
            }

            _hasErrors = result;
        }

        /// <summary>
        /// Reports with no hold time, and logs again even if an error was already reported.
        /// </summary>
        public void EvaluateAndReportError()
        {
            if(Evaluate())
                ReportError();
        }
        
        public void StartEvaluation()
        {
            _errorReported = false;
            _hasErrors = false;

            // Listener conditions are rewound and started so their sequences count from the start
            // of this task.
            foreach (var condition in _errorConditions)
            {
                if(condition is IEventListener listener)
                {
                    listener.ResetEvent();
                    listener.IsListening = true;
                }
            }
            
            // OnCompleteTask mode does neither; only the owning TaskEvaluation evaluates it.
            if (_mode == TaskEvaluationMode.TaskUpdate)
            {
                _isEvaluating = true;
            }
            else if (_mode == TaskEvaluationMode.OnEventRaised)
            {
                BindEvent();
            }
        }

        public void StopEvaluation()
        {
            // Listeners stop here but keep their progress until the next start rewinds them.
            foreach (var condition in _errorConditions)
            {
                if (condition is IEventListener listener)
                {
                    listener.IsListening = false;
                }
            }
            
            if (_mode == TaskEvaluationMode.TaskUpdate)
            {
                _isEvaluating = false;
            }
            else if (_mode == TaskEvaluationMode.OnEventRaised)
            {
                UnbindEvent();
            }
        }

        private void BindEvent()
        {
            _event.Bind(EvaluateAndReportError);
        }

        private void UnbindEvent()
        {
            _event.Unbind();
        }
        
        private bool Evaluate()
        {
            // An empty condition array counts as holding, so such a unit reports whenever it is
            // evaluated.
            return _errorConditions.All();
        }

        private void ReportError()
        {
            Debug.LogError(_errorDescription);
            _errorReported = true;
        }
        
        private bool UseEvent()
        {
            return _mode == TaskEvaluationMode.OnEventRaised;
        }
        
        private bool UseTaskUpdate()
        {
            return _mode == TaskEvaluationMode.TaskUpdate;
        }
    }
}
