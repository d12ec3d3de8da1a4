/*
 * Accepts items dropped onto a UI image. A single dropped procedure is loaded into the procedures
 * view. A set of dropped animations becomes one new task with one step per animation, and that
 * task is appended to the current procedure, which is created first if none exists. CanDrop and
 * OnDrop are the IDropItemHandler entry points, and the hover callbacks do nothing.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    [RequireComponent(typeof(Image))]
    public class ProcedureDropHandler : MonoBehaviour, IDropItemHandler
    {
        private ProceduresView _proceduresView;
        private ProceduresUIManager _proceduresUIManager;

        public bool HideDraggedItemOnHover { get; }
        
        [Inject]
        public void Constructor(
            ITimelineDrawer drawer,
            ProceduresUIManager uiManager,
            ProceduresView proceduresView)
        {
            _proceduresUIManager = uiManager;
            _proceduresView = proceduresView;
        }
        
        private void Awake()
        {
            // As the first sibling, this image is drawn behind its sibling UI elements.
            transform.SetAsFirstSibling();   
        }

        public bool CanDrop(IReadOnlyList<Transform> draggableObjects)
        {
            // An empty drag is always refused.
            if (draggableObjects.Count == 0) return false;
            // Accepts as soon as the first item carries an XRProcedure; otherwise every item must
            // carry an XRAnimation.
            if (draggableObjects[0].TryGetComponent<XRProcedure>(out _)) return true;
            return draggableObjects.All(draggable => draggable.TryGetComponent<XRAnimation>(out _));
        }

        public void OnDrop(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects)
        {
            // A procedure is loaded directly only when it is the sole dropped item; any other drop
            // takes the animation path below.
            if (draggableObjects.Count == 1 && draggableObjects[0].TryGetComponent<XRProcedure>(out var procedure))
            {
                _proceduresView.Load(procedure);
                return;
            }

            // Each XRAnimation becomes a TaskStep targeting it, and the resulting steps are handed
            // to ProcedureUtil.Create<ProcedureTask> to build a single task.
            ProcedureTask task = draggableObjects
               .FilterSelect(t => t.GetComponent<XRAnimation>())
               .Select(anim => ProcedureUtil.Create<TaskStep>().SetTarget(anim))
               .Transform(ProcedureUtil.Create<ProcedureTask>);

            // If no procedure is loaded, one is created so the new task has a procedure to join.
            if (_proceduresUIManager.Procedure == null)
            {
                _proceduresUIManager.CreateProcedure();
            }
            
            _proceduresUIManager.AddTask(task);
        }

        void IDropItemHandler.OnBeginHover(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects)
        {
        }

        void IDropItemHandler.OnHover(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects)
        {
        }

        void IDropItemHandler.OnEndHover(IReadOnlyList<Transform> draggableObjects)
        {
        }
    }
}
