/*
 * Keeps a procedure document UI, built by the XRDocumentBuilder on the same GameObject, in step
 * with the procedures player. Opening a procedure builds the document, and closing it builds with
 * null. Clicks on steps or tasks in the layout controller seek the player. Step changes reported
 * by the player highlight the matching step. When the animation player stops, the highlight is
 * cleared, and step changes are ignored until the next frame.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [RequireComponent(typeof(XRDocumentBuilder))]
    public class ProcedureDocumentControl : ProcedureUIControl
    {
        private XRDocumentBuilder _builder;
        private bool _ignoreEvents;
        
        
        /// <summary>
        /// Fetched on first access rather than in Awake, so it works whichever member reaches it
        /// first; RequireComponent guarantees the component is there to find.
        /// </summary>
        private XRDocumentBuilder Builder
        {
            get
            {
                if (_builder == null)
                {
                    _builder = GetComponent<XRDocumentBuilder>();
                }

                return _builder;
            }
        }

        private ProcedureLayoutController Controller => Builder.Controller;
        
        
        protected override void Awake()
        {
            base.Awake();

            Controller.OnClickStep += ClickStep;
            // A task click seeks to its first step; a task with no steps does nothing.
            Controller.OnClickTask += task =>
            {
                if (task.Steps.Any())
                {
                    ClickStep(task.Steps[0]);
                }
            };

            // Both listeners track the underlying animation player directly, not the procedure
            // player's step events.
            Player.AnimationPlayer.OnStop.AddListener(OnPlayerStop);
            Player.AnimationPlayer.OnPlay.AddListener(OnPlayerPlay);
        }

        /// <summary>
        /// The player's current step may be null, which clears the highlight.
        /// </summary>
        private void OnPlayerPlay()
        {
            Controller.SetCurrentStep(Player.CurrentStep);
        }

        /// <summary>
        /// The flag stays set for one frame, so step changes reported while the player resets after
        /// a stop do not immediately re-highlight a step that was just cleared.
        /// </summary>
        private async void OnPlayerStop()
        {
            _ignoreEvents = true;
            Controller.SetCurrentStep(null);
            Controller.SetCurrentTask(null);
            await UniTask.DelayFrame(1);
            _ignoreEvents = false;
        }

        private void ClickStep(TaskStep step)
        {
            Player.SeekTo(step);
        }
        
        protected override void OnOpen(XRProcedure clip)
        {
            base.OnOpen(clip);
            Builder.Build(clip);
        }

        protected override void OnClose()
        {
            base.OnClose();
            
            Builder.Build(null);
        }

        /// <summary>
        /// Left empty because the highlight follows steps only.
        /// </summary>
        protected override void OnChangeTask(ProcedureTask task)
        {

        }
        protected override void OnChangeStep(TaskStep step)
        {
            // Skipped during the frame after a stop.
            if (!_ignoreEvents)
            {
                Controller.SetCurrentStep(step);   
            }
        }
    }
}
