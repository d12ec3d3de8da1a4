/*
 * Selects scene objects in the viewport by click or rectangle drag. A click casts one ray and
 * takes the closer of a physics hit and a CustomSelection hit. A rectangle first keeps colliders
 * whose bounds centre falls inside it, then computes each mesh's bounds in a job from its vertices
 * and the camera matrices. An object is chosen only when its projected box lies fully inside the
 * rectangle. CustomSelection objects use their own view bounds. Shift adds, Control removes and no
 * modifier replaces. All changes run inside the selection manager's Modify, and each target is
 * resolved to its XRNode.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;
using Component = UnityEngine.Component;

namespace ELNERA.XRProj
{
    /// <summary>
    /// This class takes care about handling the selection of objects inside the main viewport camera.
    /// </summary>
    public class ViewportSelection : MonoBehaviour, IPointerClickHandler
    {
        public ViewportCameraInput CameraInput => _cameraViewport.CameraInput;

        private CameraViewport _cameraViewport;
        private MouseRect _rect;
        
        [Inject] private PivotEditor _pivot;
        [Inject] private ISelectionManager _selectionManager;
        [Inject] private EditorSceneManager _sceneManager;

        /// <summary>
        /// Reusable buffer for the eight box corners that TrySelect fills, so no array is allocated
        /// per object.
        /// </summary>
        private readonly Vector3[] _conersArray = new Vector3[8];
        
        private void Awake()
        {
            _cameraViewport = GetComponent<CameraViewport>();
            _rect = GetComponent<MouseRect>();

            _rect.OnBeginDraw += args =>
            {
                // Rectangle drawing is cancelled when another owner holds the cursor or the pivot
                // editor is on. Otherwise the cursor is claimed here and released in
                // RectSelection.
                args.Cancel = !PointerManager.CanUseCursor(this) || _pivot.IsEnabled;

                if (!args.Cancel)
                    PointerManager.UseCursor(this);
            };
            _rect.OnEndDraw += RectSelection;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Ignored when selection is disabled, Left Alt is held, the pointer was dragged, the
            // button isn't left or the cursor belongs to another owner.
            if (!CameraInput.AllowSelection || Input.GetKey(KeyCode.LeftAlt) || eventData.dragging || eventData.button != PointerEventData.InputButton.Left || !PointerManager.CanUseCursor(this))
                return;
            
            bool shift = Input.GetButton("Shift");
            bool control = Input.GetButton("Control");
            Ray ray = _cameraViewport.GetWorldRay(Input.mousePosition);

            _selectionManager.Modify(() =>
            {
                if (CheckMouseHit(ray, out Transform target))
                {
                    if (shift)
                    {
                        _selectionManager.Add(target);
                    }
                    else if (control)
                    {
                        _selectionManager.Remove(target);
                    }
                    else
                    {
                        _selectionManager.Clear();
                        _selectionManager.Add(target);
                    }
                }
                else
                {
                    // A click on empty space clears the selection only when no modifier is held,
                    // so Shift or Control clicks that miss keep it.
                    if (!shift && !control)
                        _selectionManager.Clear();
                }
            });
        }
        
        private bool CheckMouseHit(Ray ray, out Transform target)
        {
            bool customHit = CheckCustomHit(ray, out target, out Vector3 hitPoint);
            
            bool worldHit = Physics.Raycast(ray, out RaycastHit hitInfo) && CanSelect(hitInfo.collider);
            Vector3 startPosition = _cameraViewport.Camera.transform.position;
            
            if (worldHit)
            {
                // The physics hit replaces the custom hit only when there is no custom hit or it
                // is strictly nearer the camera. Custom at 5 m and physics at 3 m gives the
                // physics target, and equal distances keep the custom one.
                if (!customHit || Vector3.Distance(startPosition, hitInfo.point) < Vector3.Distance(startPosition, hitPoint))
                    target = GetTransform(hitInfo.transform);
            }
            
            return target != null;
        }

        private bool CheckCustomHit(Ray ray, out Transform target, out Vector3 hitPoint)
        {
            hitPoint = Vector3.zero;
            target = null;
            
            // Unity's object-to-bool check: with no active scene there can be no custom hit.
            if (!_sceneManager.ActiveScene)
                return false;
            
            // The first CustomSelection in hierarchy order whose ray test succeeds wins, not the
            // nearest one.
            foreach (CustomSelection customSelection in _sceneManager.ActiveScene.GetComponentsInChildren<CustomSelection>().Where(c => CanSelect(c.transform)).ToArray())
            {
                if (customSelection.RayCast(ray, out hitPoint))
                {
                    target = customSelection.transform;
                    return true;
                }
            }

            return false;
        }
        
        private void RectSelection(Rect selectionRect)
        {
            selectionRect = RectTransformExtensions.FixNegativeSize(selectionRect);
            // The cursor is released before the scene check, so it is freed even when there is
            // nothing to select.
            PointerManager.ReleaseCursor(this);
            
            if (_sceneManager.ActiveScene == null)
                return;

            // Only enabled colliders on active objects under the active scene are candidates.
            Collider[] all = _sceneManager.ActiveScene.GetComponentsInChildren<Collider>(false).Where(CanSelect).ToArray();
            
            bool shift = Input.GetButton("Shift");
            bool control = Input.GetButton("Control");

            _selectionManager.Modify(() =>
            {
                if (!shift && !control) 
                    _selectionManager.Clear();
        
                Camera cam = _cameraViewport.Camera;

                // Coarse pre-filter: the collider's bounds centre, in viewport coordinates, must
                // lie inside the rectangle. Only colliders with a MeshFilter on the same object go
                // on to the exact test.
                MeshFilter[] meshFilters = all.Where(c => selectionRect.Contains(cam.WorldToViewportPoint(c.bounds.center))).Select(c => c.GetComponent<MeshFilter>()).Where(m => m != null).ToArray();
                List<Vector3> vertices = new List<Vector3>();

                NativeArray<int> vertexIndices = new NativeArray<int>(meshFilters.Length, Allocator.TempJob);
                NativeArray<int> vertexLengths = new NativeArray<int>(meshFilters.Length, Allocator.TempJob);

                NativeArray<Matrix4x4> modelMatricesArray =
                    new NativeArray<Matrix4x4>(meshFilters.Length, Allocator.TempJob);
                
                // Flattens all meshes into one vertex list. Meshes of 24 and 8 vertices give
                // offsets 0 and 24, lengths 24 and 8, and 32 vertices in total.
                int vertexIndexOffset = 0;
                for (int i = 0; i < meshFilters.Length; i++)
                {
                    MeshFilter meshFilter = meshFilters[i];
                    Vector3[] meshVertices = meshFilter.sharedMesh.vertices;
                    
                    int meshVertexLength = meshVertices.Length;
                    for (int vid = 0; vid < meshVertexLength; vid++)
                    {
                        Vector3 vertex = meshVertices[vid];
                        vertices.Add(vertex);
                    }

                    modelMatricesArray[i] = meshFilter.transform.localToWorldMatrix;
                    vertexIndices[i] = vertexIndexOffset;
                    vertexLengths[i] = meshVertexLength;
                    vertexIndexOffset += meshVertexLength;
                }

                NativeArray<Vector3> verticesArray = new NativeArray<Vector3>(vertices.ToArray(), Allocator.TempJob);
                NativeArray<Bounds> boundsArray = new NativeArray<Bounds>(meshFilters.Length, Allocator.TempJob);

                GetBoundsJob job = new GetBoundsJob
                {
                    VerticesArray = verticesArray,
                    VertexIndices = vertexIndices,
                    VertexLengths = vertexLengths,
                    ModelMatricesArray = modelMatricesArray,
                    BoundsArray = boundsArray,
                    View = cam.worldToCameraMatrix,
                    Projection = cam.projectionMatrix,
                };
                // One mesh per batch. Complete blocks until every bounds is written, which must
                // happen before BoundsArray is read or the arrays are disposed.
                JobHandle jobHandle = job.Schedule(meshFilters.Length, 1);
                jobHandle.Complete();
                
                for (int i = 0; i < meshFilters.Length; i++)
                {
                    MeshFilter meshFilter = meshFilters[i];
                    Bounds bounds = job.BoundsArray[i];
                    TrySelect(bounds, selectionRect, control, meshFilter);
                }

                // TempJob allocations must be disposed by hand, and only after the results have
                // been read.
                vertexIndices.Dispose();
                vertexLengths.Dispose();
                verticesArray.Dispose();
                boundsArray.Dispose();
                modelMatricesArray.Dispose();

                // Custom selectables skip the collider pre-filter and the CanSelect check, and are
                // tested only by their own view bounds.
                foreach (CustomSelection customSelection in _sceneManager.ActiveScene.GetComponentsInChildren<CustomSelection>().ToArray())
                {
                    Bounds bounds = customSelection.GetViewBounds(cam);
                    TrySelect(bounds, selectionRect, control, customSelection);
                }
            });
        }

        /// <summary>
        /// Builds a 2D rectangle from the eight box corners. The target is selected, or removed
        /// with Control, only when that rectangle fits fully inside the selection.
        /// </summary>
        private void TrySelect(Bounds bounds, Rect selectionRect, bool control, Component target)
        {
            GetBoundsCorners(bounds, _conersArray);
            Rect viewRect = GetViewRect(_conersArray);

            if (ContainsAllPoints(selectionRect, viewRect))
            {
                Transform transform = GetTransform(target);

                if (control)
                {
                    _selectionManager.Remove(transform);
                }
                else
                {
                    _selectionManager.Add(transform);
                }
            }
        }

        private bool ContainsAllPoints(Rect selectionRect, Rect colliderRect)
        {
            // Both rectangles are axis-aligned, so having both min and max inside means the whole
            // rectangle is inside.
            return selectionRect.Contains(colliderRect.min) && selectionRect.Contains(colliderRect.max);
        }
        
        private bool CanSelect(Collider t)
        {
            return t.enabled && CanSelect(t.transform);
        }

        private bool CanSelect(Transform t)
        {
            // Reads the active scene's transform, so it expects a scene to be active.
            return t.transform.IsChildOf(_sceneManager.ActiveScene.transform);
        }

        private Transform GetTransform(Component target)
        {
            // Selection always works on the nearest XRNode at or above the hit component.
            return target.GetComponentInParent<XRNode>().transform;
        }

        private void GetBoundsCorners(Bounds bounds, Vector3[] corners)
        {
            Vector3 min = bounds.min;
            Vector3 max = bounds.max;
            
            corners[0] = new Vector3(min.x, min.y, min.z);
            corners[1] = new Vector3(min.x, min.y, max.z);
            corners[2] = new Vector3(min.x, max.y, min.z);
            corners[3] = new Vector3(min.x, max.y, max.z);
            corners[4] = new Vector3(max.x, max.y, max.z);
            corners[5] = new Vector3(max.x, max.y, min.z);
            corners[6] = new Vector3(max.x, min.y, max.z);
            corners[7] = new Vector3(max.x, min.y, min.z);
        }
        
        private Rect GetViewRect(Vector3[] worldCorners)
        {
            Vector2 min, max;
            // Uses only x and y of each corner. Corners spanning x 0.2–0.6 and y 0.1–0.3 give
            // Rect(0.2, 0.1, 0.4, 0.2).
            min = max = (Vector2)worldCorners[0];
            
            for (int i = 1; i < worldCorners.Length; i++)
            {
                Vector3 vertex = worldCorners[i];

                for (int j = 0; j < 2; j++)
                {
                    if (vertex[j] < min[j])
                        min[j] = vertex[j];
                    
                    if (vertex[j] > max[j])
                        max[j] = vertex[j];
                }
            }
            
            return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        }
    }
}
