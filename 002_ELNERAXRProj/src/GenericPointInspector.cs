/*
 * Lets a user edit a component's list of local-space control points directly in the scene view.
 * Subclasses own the point storage through the abstract accessors, while this class draws a quad
 * per point and lines between neighbours every frame during editing, handles click selection,
 * insertion on a line and deletion, and drives a shared pivot transform that the transform gizmo
 * moves, rotates or scales. A gizmo drag snapshots points and selection on begin, rewrites the
 * selected points on each drag step, and records one undo command on end. Init must run before
 * StartEdit, because it creates the pivot and caches the renderer that edit mode uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Battlehub.RTCommon;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using Sirenix.Utilities;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace ELNERA.XRProj
{
    /// <summary>
    /// This is the base inspector to be able to draw control points on the scene base, and add/modify/remove them via drag'n drop.
    /// Right now all functionality is not customizable, however that could be improved in the future.
    /// </summary>
    [InspectorFor(typeof(PolygonModel))]
    [DefaultExecutionOrder(-100)]
    public abstract class GenericPointInspector<T> : AutoInspector<T> where T : XRComponent
    {
        // those colors could almost be set in the editor. there is no runtime editor color conversion yet though
        private static readonly Color LineDefaultColor = Color.red;
        private static readonly Color LineHoverColor = new Color(1f, 0.5f, 0.0f);

        private static readonly Color ControlPointDefaultColor = Color.red;
        /// <summary>
        /// Points reuse the line hover color, so a hovered point and a hovered edge look the same.
        /// </summary>
        private static readonly Color ControlPointHoverColor = LineHoverColor;
        private static readonly Color ControlPointSelectedColor = Color.yellow;

        // the gizmo used to transform the selection
        // will be initialized when the tool is enabled
        private static Transform _pivot;

        /// <summary>
        /// Injected by Zenject; editing needs both the gizmo and the undo manager to be bound.
        /// </summary>
        [Inject] private TransformGizmoHandler _gizmo;
        [Inject] protected IUndoManager _undo;

        // if true the drawing and selection functionality is active
        private bool _isEditing;

        // renderer is used to render outlines
        private Renderer _renderer;

        // storage for points and selection. used to create undo functionality on mouse drop
        private IReadOnlyList<Vector3> _pointsBeforeModification;
        /// <summary>
        /// Filled by BeginManipulate or StorePoints/StoreSelection; DragPoints reads these by
        /// index, so rotation and scale are always applied to the positions from drag start instead
        /// of accumulating.
        /// </summary>
        private IReadOnlyList<int> _selectionBeforeModification;

        // used to show/hide the gizmo
        private bool _hasSelection;

        /// <summary>
        /// SetSelection and the undo lambdas replace this set rather than mutate it, so a reference
        /// taken through SelectedPoints can go stale after undo or redo.
        /// </summary>
        private HashSet<int> _selectedPoints = new HashSet<int>();
        protected HashSet<int> SelectedPoints => _selectedPoints;

        // used to check if the object still active to inactivated in UI
        private float _lastSelectionTime = -1f;

        /// <summary>
        /// Indices run from 0 to GetPointCount() - 1 and points are in FirstTarget's local space;
        /// drawing and dragging convert them with its transform.
        /// </summary>
        protected abstract int GetPointCount();
        protected abstract Vector3 GetPoint(int index);
        protected abstract void SetPoint(int index, Vector3 point);
        protected abstract void InsertPoint(int index, Vector3 point);
        protected abstract void RemovePoint(int index);

        protected abstract IReadOnlyList<Vector3> GetPoints();
        protected abstract void SetPoints(IEnumerable<Vector3> points);

        protected abstract int MinPointCount { get; }
        protected abstract void Refresh();

        /// <summary>
        /// The two buttons are mutually exclusive through _isEditing, and both are hidden when
        /// several targets are inspected or the object is inactive in the hierarchy.
        /// </summary>
        protected override void Internal_Build()
        {
            AddProperty(new ButtonProperty("Edit", StartEdit), InstanceIsActiveAndNotEditing);
            AddProperty(new ButtonProperty("StopEdit", StopEdit), InstanceIsActiveAndNotMultiselect);

            bool InstanceIsActiveAndNotEditing(object instance) =>
                !HasMultipleTargets && InstanceIsActive(instance) && !_isEditing;

            bool InstanceIsActiveAndNotMultiselect(object instance) =>
                !HasMultipleTargets && InstanceIsActive(instance) && _isEditing;
        }

        private bool InstanceIsActive(object instance) => Cast(instance).gameObject.activeInHierarchy;

        /// <summary>
        /// _renderer stays null if the target has no Renderer; the pivot is created only when none
        /// exists yet and is shared by every inspector of the same type T.
        /// </summary>
        public override void Init(object component)
        {
            base.Init(component);
            _renderer = FirstTarget.GetComponent<Renderer>();
            if (_pivot == null)
            {
                _pivot = new GameObject("PolygonPivot").transform;
            }
        }

        /// <summary>
        /// Leaves edit mode without re-adding the renderer to the outline pass, unlike StopEdit.
        /// </summary>
        public override void Dispose()
        {
            _selectedPoints.Clear();

            Internal_StopEdit();
        }

        /// <summary>
        /// Does nothing outside edit mode; otherwise it decides each frame whether this inspector
        /// owns the cursor and then draws and processes input.
        /// </summary>
        protected virtual void Update()
        {
            if (!_isEditing)
                return;

            bool isCurrentInspector = PointerManager.IsUsingCursor(this);

            bool doMultiSelect = Input.GetKey(KeyCode.LeftAlt);

            bool isGizmoHovered = _gizmo.IsMouseOver();
            // camera input is possible when not using multiselect and the gizmo is either not hovered
            // or the last selection happened no more than 0.2 seconds ago
            // this is to stop hover/input collisions when clicking at the border of a point and the gizmo
            bool canCameraInput = CameraViewport.Current.IsMouseOver && !doMultiSelect &&
                                  (!isGizmoHovered || !(Time.time > _lastSelectionTime + 0.2f));

            if (canCameraInput && !isCurrentInspector)
            {
                PointerManager.UseCursor(this);
            }

            if (!canCameraInput && isCurrentInspector)
            {
                PointerManager.ReleaseCursor(this);
            }

            // Drawing still happens for this frame after StopEdit, since the method does not
            // return here.
            if (!InstanceIsActive(FirstTarget))
            {
                StopEdit();
            }

            DrawAndManipulate(canCameraInput);
        }

        #region Manipulate

        /// <summary>
        /// The gizmo pivot is updated first, and points are drawn before lines so a hovered point
        /// can switch off line hover and take priority.
        /// </summary>
        private void DrawAndManipulate(bool canInteract)
        {
            UpdateGizmo();

            // draw points
            int hoveredControlPointIndex;
            DrawControlPoints(canInteract, out hoveredControlPointIndex);
            bool hoveredControlPoint = hoveredControlPointIndex >= 0;

            // draw lines
            int hoveredLineIndex = -1;
            Vector3 lineHitPoint = Vector3.zero;

            if (ShouldDrawLines())
            {
                DrawLines(canInteract && !hoveredControlPoint, out hoveredLineIndex, out lineHitPoint);
            }

            if (!canInteract)
                return;

            // The line index is the edge's start index plus one, so inserting there places the new
            // point between the endpoints; for a closed shape of four points, hovering the edge
            // 3→0 gives 4 and appends at the end.
            bool hoveredLine = hoveredLineIndex >= 0;

            // points can be created by left-clicking while hovering on a line
            // points can be deleted via delete while one or more are selected
            if (Input.GetMouseButtonDown(0))
            {
                if (hoveredControlPoint)
                {
                    // selec clicked point
                    HandleSelection(hoveredControlPointIndex);
                }
                else if (hoveredLine)
                {
                    // create point on the line at the point of the hit pos
                    AddControlPoint(hoveredLineIndex, FirstTarget.transform.InverseTransformPoint(lineHitPoint));
                }

                // Stamps the time used by the 0.2 second gizmo hover window in Update.
                RegisterInteraction();
            }
            else if (Input.GetMouseButtonUp(0) && !hoveredControlPoint && !hoveredLine)
            {
                // left click outside point -> untarget points
                _selectedPoints.Clear();
                RegisterInteraction();
            }
            else if (Input.GetKeyDown(KeyCode.Delete))
            {
                DeleteSelection();
            }
        }

        private void RegisterInteraction() => _lastSelectionTime = Time.time;

        #endregion

        #region Select

        /// <summary>
        /// LeftControl is checked first, so holding Control and Shift removes the point; without a
        /// modifier the selection is replaced.
        /// </summary>
        private void HandleSelection(int index)
        {
            if (Input.GetKey(KeyCode.LeftControl))
            {
                _selectedPoints.Remove(index);
            }
            else if (Input.GetKey(KeyCode.LeftShift))
            {
                _selectedPoints.Add(index);
            }
            else
            {
                SingleSelect(index);
            }
        }

        private void SingleSelect(int index)
        {
            _selectedPoints.Clear();
            _selectedPoints.Add(index);
        }

        #region Undo

        /// <summary>
        /// Redo inserts and selects only the new point; undo removes it and shifts higher selected
        /// indices down by one, e.g. selection {2,5} with index 3 becomes {2,4}.
        /// </summary>
        protected void AddControlPoint(int index, Vector3 position)
        {
            _undo.AddCommand(
                () =>
                {
                    InsertPoint(index, position);
                    SingleSelect(index);
                },
                () =>
                {
                    RemovePoint(index);

                    // shift the selected indices behind the removed point
                    _selectedPoints = _selectedPoints.Where(i => i != index).Select(i => i > index ? i - 1 : i)
                        .ToHashSet();
                    _selectedPoints.Remove(index);
                }, true);
        }

        /// <summary>
        /// At least three points must remain: with 5 points and 3 selected, 5 - 3 = 2 fails the
        /// guard and nothing happens. The snapshot is taken before the filtered list is built, and
        /// the new selection is empty.
        /// </summary>
        protected virtual void DeleteSelection()
        {
            int deleted = _selectedPoints.Count;

            if (GetPointCount() - deleted < 3)
                return;

            BeginManipulate();

            ICollection<Vector3> newPoints =
                GetPoints().Where((point, index) => !_selectedPoints.Contains(index)).ToList();
            ICollection<int> newSelection = new List<int>();
            UndoableApplyPointsAndSelection(newPoints, newSelection);
        }

        /// <summary>
        /// The snapshots are copied into locals so later BeginManipulate calls, which replace the
        /// fields, do not change what this undo command restores.
        /// </summary>
        private void UndoableApplyPointsAndSelection(ICollection<Vector3> newPoints, ICollection<int> newSelection)
        {
            IEnumerable<int> beforeSelection = Clone(_selectionBeforeModification).ToList();
            IEnumerable<Vector3> beforePoints = Clone(_pointsBeforeModification).ToList();

            _undo.AddCommand(() => { ApplyPointsAndSelection(newPoints, newSelection); },
                () => { ApplyPointsAndSelection(beforePoints, beforeSelection); }, true);
        }

        /// <summary>
        /// Callers must call StoreSelection beforehand, since the undo state comes from
        /// _selectionBeforeModification.
        /// </summary>
        protected void UndoableApplySelection(ICollection<int> newSelection)
        {
            IEnumerable<int> beforeSelection = Clone(_selectionBeforeModification).ToList();
            _undo.AddCommand(() => { SetSelection(newSelection); },
                () => { SetSelection(beforeSelection); }, true);
        }

        /// <summary>
        /// Selection is set before the points.
        /// </summary>
        private void ApplyPointsAndSelection(IEnumerable<Vector3> points, IEnumerable<int> selection)
        {
            SetSelection(selection);
            SetPoints(points);
        }

        protected void SetSelection(IEnumerable<int> selection)
        {
            _selectedPoints = new HashSet<int>(selection);
        }

        #endregion

        #endregion

        #region Draw

        /// <summary>
        /// Shallow copy into a new list, detached from later changes to the source collection.
        /// </summary>
        private IReadOnlyList<T1> Clone<T1>(IEnumerable<T1> enumerable) => new List<T1>(enumerable);

        private void BeginManipulate()
        {
            StorePoints();
            StoreSelection();
        }

        /// <summary>
        /// Protected so subclasses can take a snapshot before their own undoable changes.
        /// </summary>
        protected void StorePoints() => _pointsBeforeModification = Clone(GetPoints());

        protected void StoreSelection() => _selectionBeforeModification = Clone(_selectedPoints);

        /// <summary>
        /// Draws edge i→i+1 for each point; the closing edge last→0 is only drawn with more than
        /// two points and IsClosed. Four closed points give edges 0-1, 1-2, 2-3, 3-0; open, the
        /// last is skipped. If several edges report a hit, the last one wins.
        /// </summary>
        private void DrawLines(bool canInteract, out int hoverIndex, out Vector3 hitPoint)
        {
            hitPoint = Vector3.zero;
            Transform polyTransform = FirstTarget.transform;
            // do not check points if none are given
            // shape always start at the beginning of the line

            // points may change spot in between frames
            // still its expected, that the lines still highlight when hovered
            // we need to check for hover before positions change
            hoverIndex = -1;
            int count = GetPointCount();
            for (int index = 0; index < count; index++)
            {
                int otherIndex = index + 1;
                if (otherIndex >= count)
                {
                    // limit is reached, exit when has no more points / only two which are aleady the connected when the do not make a line
                    if (count <= 2 || !IsClosed())
                        break;

                    // when there are more than 2 points do another point in a circle
                    otherIndex = 0;
                }

                Vector3 start = polyTransform.TransformPoint(GetPoint(index));
                Vector3 end = polyTransform.TransformPoint(GetPoint(otherIndex));

                if (DrawLine(start, end, canInteract, out Vector3 currentHitPoint))
                {
                    hoverIndex = index + 1;
                    hitPoint = currentHitPoint;
                }
            }
        }

        /// <summary>
        /// The last hovered point in index order wins, and a hovered point gets the hover color
        /// even when selected.
        /// </summary>
        private void DrawControlPoints(bool canInteract, out int hoverIndex)
        {
            Transform polyTransform = FirstTarget.transform;
            hoverIndex = -1;
            for (int i = 0; i < GetPointCount(); i++)
            {
                Vector3 position = polyTransform.TransformPoint(GetPoint(i));
                bool isSelected = _selectedPoints.Contains(i);
                if (DrawControlPoint(position, isSelected ? ControlPointSelectedColor : ControlPointDefaultColor,
                        canInteract))
                {
                    hoverIndex = i;
                }
            }
        }

        /// <summary>
        /// hitPoint is the viewport hit position when hovered and Vector3.zero otherwise.
        /// </summary>
        private static bool DrawLine(Vector3 from, Vector3 to, bool canUseHover, out Vector3 hitPoint)
        {
            IXRGizmo gizmo = XRGizmos.DrawLine(from, to, LineDefaultColor);
            if (canUseHover && CheckGizmoHit(gizmo, out hitPoint))
            {
                gizmo.Color = LineHoverColor;
                return true;
            }

            hitPoint = Vector3.zero;
            return false;
        }

        private static bool DrawControlPoint(Vector3 point, Color color, bool canInteract)
        {
            IXRGizmo gizmo = XRGizmos.DrawQuad(point, color);
            if (canInteract && CheckGizmoHit(gizmo, out _))
            {
                gizmo.Color = ControlPointHoverColor;
                return true;
            }

            return false;
        }

        private static bool CheckGizmoHit(IXRGizmo gizmo, out Vector3 hitPoint) =>
            CameraViewport.Current.CheckGizmoHit(gizmo, out hitPoint);

        #endregion

        #region Gizmo

        /// <summary>
        /// The pivot's active state follows the selection every frame, but the gizmo tool is only
        /// switched when selection presence changes. The pivot snaps to the selection average only
        /// while the gizmo is not moving, so it does not fight an ongoing drag.
        /// </summary>
        private void UpdateGizmo()
        {
            bool hasSelection = _selectedPoints.Count > 0;
            _pivot.gameObject.SetActive(hasSelection);

            if (_hasSelection != hasSelection)
            {
                UpdateGizmoTool();

                // update last active at last so it only triggers once
                _hasSelection = hasSelection;
            }


            if (!_gizmo.IsMoving())
            {
                _pivot.position = hasSelection ? GetAveragePoint() : FirstTarget.transform.position;
            }
        }

        private void UpdateGizmoTool()
        {
            bool hasSelection = _selectedPoints.Count > 0;
            _gizmo.SetTool(hasSelection ? RuntimeTool.Move : RuntimeTool.None);
        }

        /// <summary>
        /// The sum is averaged in local space and only then converted to world space; local points
        /// (0,0,0) and (2,0,0) give local (1,0,0). Callers must ensure the selection is non-empty.
        /// </summary>
        private Vector3 GetAveragePoint()
        {
            Vector3 value = Vector3.zero;
            foreach (int index in _selectedPoints)
            {
                value += GetPoint(index);
            }

            Vector3 worldSpacePos = value / _selectedPoints.Count;
            return FirstTarget.transform.TransformPoint(worldSpacePos);
        }

        /// <summary>
        /// Paired with RemoveGizmoEvents in Internal_StopEdit so listeners are not added twice
        /// across edit sessions.
        /// </summary>
        private void AddGizmoEvents()
        {
            _gizmo.OnBeginDrag.AddListener(BeginDragGizmo);
            _gizmo.OnDrag.AddListener(DragGizmo);
            _gizmo.OnEndDrag.AddListener(EndDragGizmo);
        }

        private void RemoveGizmoEvents()
        {
            _gizmo.OnBeginDrag.RemoveListener(BeginDragGizmo);
            _gizmo.OnDrag.RemoveListener(DragGizmo);
            _gizmo.OnEndDrag.RemoveListener(EndDragGizmo);
        }

        /// <summary>
        /// Snapshots points and selection so the drag can be undone and rotate/scale can start from
        /// the original positions.
        /// </summary>
        private void BeginDragGizmo(Transform target) => BeginManipulate();

        /// <summary>
        /// Refresh runs after every drag step so the subclass can update whatever depends on the
        /// points.
        /// </summary>
        private void DragGizmo(Transform target)
        {
            switch (_gizmo.CurrentTool)
            {
                case RuntimeTool.Move:
                    DragMove(target);
                    break;
                case RuntimeTool.Scale:
                    DragScale();
                    break;
                case RuntimeTool.Rotate:
                    DragRotate();
                    break;
            }

            Refresh();
        }

        /// <summary>
        /// Works incrementally: the world offset from the selection average to the gizmo target is
        /// turned into a local vector and added to each selected point, so the average follows the
        /// gizmo on each call.
        /// </summary>
        private void DragMove(Transform target)
        {
            Vector3 average = GetAveragePoint();

            Vector3 position = target.position;
            Vector3 translation =
                FirstTarget.transform.InverseTransformVector(position - average);
            // we need to offset the average point to the selection
            foreach (int index in _selectedPoints)
            {
                Vector3 point = GetPoint(index);
                point += translation;
                SetPoint(index, point);
            }
        }

        /// <summary>
        /// Uses the pivot's total rotation since drag start, applied to the snapshot, so repeated
        /// calls do not compound.
        /// </summary>
        private void DragRotate() =>
            DragPoints(Matrix4x4.Rotate(_pivot.rotation));

        /// <summary>
        /// Negative scale components are clamped to 0 and written back to the pivot, e.g. (2,-1,1)
        /// becomes (2,0,1), collapsing the points onto the pivot along that axis.
        /// </summary>
        private void DragScale()
        {
            Vector3 targetScale = _pivot.localScale;
            // handle exception 
            for (int i = 0; i < 3; i++)
            {
                if (targetScale[i] < 0f) targetScale[i] = 0f;
            }

            _pivot.localScale = targetScale;
            DragPoints(Matrix4x4.Scale(targetScale));
        }

        /// <summary>
        /// Each snapshot point is moved to world space, shifted so the pivot is the origin,
        /// transformed, shifted back and returned to local space. Example: identity object, pivot
        /// at (1,0,0), point (2,0,0), scale 2: relative (1,0,0) becomes (2,0,0), ending at world
        /// (3,0,0).
        /// </summary>
        private void DragPoints(Matrix4x4 transformationMatrix)
        {
            Matrix4x4 objectMatrix = FirstTarget.transform.localToWorldMatrix;
            Matrix4x4 pointMatrix = Matrix4x4.Translate(_pivot.position);

            foreach (int index in _selectedPoints)
            {
                Vector3 point = _pointsBeforeModification[index];
                point = objectMatrix.MultiplyPoint(point); // global object space
                point = pointMatrix.inverse.MultiplyPoint(point); // global trans space
                point = transformationMatrix.MultiplyPoint(point); // global tran space with rotation 
                point = pointMatrix.MultiplyPoint(point); //  global obj space with rotation
                point = objectMatrix.inverse.MultiplyPoint(point); // back to local space
                SetPoint(index, point);
            }
        }

        /// <summary>
        /// Applies a last drag step, then appends an undo command from the drag-start snapshot to
        /// the final points. Pivot scale and rotation are reset so the next drag starts from
        /// identity; its position is reset by UpdateGizmo.
        /// </summary>
        private void EndDragGizmo(Transform target)
        {
            DragGizmo(target);
            IReadOnlyList<Vector3> points = Clone(GetPoints()).ToList();
            IReadOnlyList<Vector3> before = Clone(_pointsBeforeModification).ToList();

            _undo.AppendCommand(() => SetPoints(points), () => SetPoints(before), false);

            _pivot.localScale = Vector3.one;
            _pivot.localRotation = Quaternion.identity;
        }

        #endregion

        /// <summary>
        /// The pivot becomes the gizmo's temporary target, and the renderer is taken out of the
        /// outline pass while editing.
        /// </summary>
        protected virtual void StartEdit()
        {
            _isEditing = true;

            AddGizmoEvents();

            _gizmo.SetTempTarget(_pivot);
            UpdateGizmoTool();

            OutlineRenderFeature.RemoveRenderer(_renderer);
        }

        protected virtual void StopEdit()
        {
            Internal_StopEdit();
            OutlineRenderFeature.AddRenderer(_renderer);
        }

        /// <summary>
        /// The temporary target is only removed if the gizmo still points at the pivot, and the
        /// cursor is only released if this inspector holds it.
        /// </summary>
        private void Internal_StopEdit()
        {
            _isEditing = false;

            RemoveGizmoEvents();

            if (_gizmo.Target == _pivot)
            {
                _gizmo.RemoveTempTarget();
            }

            if (PointerManager.IsUsingCursor(this))
            {
                PointerManager.ReleaseCursor(this);
            }

            _pivot.gameObject.SetActive(false);
        }

        /// <summary>
        /// Overrides let open shapes skip the closing edge, or point-only shapes skip lines and
        /// insertion on lines entirely.
        /// </summary>
        protected virtual bool IsClosed() => true;
        protected virtual bool ShouldDrawLines() => true;
    }
}
