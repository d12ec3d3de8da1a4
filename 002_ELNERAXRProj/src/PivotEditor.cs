/*
 * Lets a camera-mounted component pick mesh vertices, edges or triangles with the mouse, and
 * places a helper pivot transform at their average position, turned toward their average normal.
 * Enable parents the pivot under a target and hands it to the injected transform gizmo. Disable
 * detaches it and empties all three selection sets. Each frame, while the component is enabled and
 * not in MANUAL mode, Update runs mouse selection over the viewport, which also recomputes the
 * pivot, and then draws the selected elements. Only the set that matches the current Mode is
 * edited, read or drawn.
 */
using System.Collections.Generic;
using Battlehub.RTCommon;
using ELNERA.BaseUnity;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    public class PivotEditor : MonoBehaviour
    {
        public float EdgeThickness = 0.01f;
        public float VertexSize = 0.002f;
        /// <summary>
        /// Fraction of the camera frustum height at the hit depth, used as the picking distance for
        /// vertices and edges.
        /// </summary>
        public float SelectionRadius = 0.3f;

        /// <summary>
        /// Each set keeps its contents across mode switches until Disable, because Clear only
        /// empties the set for the current Mode.
        /// </summary>
        private readonly HashSet<Edge> _edges = new HashSet<Edge>();
        private readonly HashSet<Triangle> _tris = new HashSet<Triangle>();
        private readonly HashSet<Vertex> _verts = new HashSet<Vertex>();

        public Color VertexColor = Color.yellow;
        public Color EdgeColor = new Color(1, 0.5f, 0);
        public Color FaceColor = Color.red;
        
        private Camera _camera;
        [SerializeField] private PivotMode _mode;

        private const int MOUSE_BUTTON = 0;
        
        /// <summary>
        /// Created in Start, so Enable and any Mode or Use* change must come after Start has run.
        /// </summary>
        private Transform _pivot;
        private LockAxes _lock;
        [Inject] private TransformGizmoHandler _gizmo;

        public PivotMode Mode
        {
            get => _mode;
            // The setter re-applies the locks, the pivot pose and the tool through UpdateMode,
            // which does nothing while the component is disabled.
            set
            {
                _mode = value;
                UpdateMode();
            }
        }

        public bool IsEnabled { get; private set; }
        private bool _usePosition = true;
        public bool UsePosition
        {
            get => _usePosition;
            set
            {
                _usePosition = value;
                UpdatePivot();
            }
        }
        
        private bool _useRotation = true;
        public bool UseRotation
        {
            get => _useRotation;
            set
            {
                _useRotation = value;
                UpdatePivot();
            }
        }
        
        private void Start()
        {
            _pivot = new GameObject("Pivot").transform;
            _lock = _pivot.gameObject.AddComponent<LockAxes>();
            _camera = GetComponent<Camera>();
        }

        private void Update()
        {
            // In MANUAL mode there is no selection or drawing, so the pivot is left to the gizmo.
            if (!IsEnabled || Mode == PivotMode.MANUAL)
            {
                return;
            }

            // Holding LeftAlt skips selection, and with it the pivot recompute, but the current
            // selection is still drawn.
            if (!Input.GetKey(KeyCode.LeftAlt) && CameraViewport.Current.IsMouseOver)
            {
                ComponentSelection();
            }

            DrawGizmos();
        }

        private void DrawGizmos()
        {
            if (Mode == PivotMode.EDGE)
            {
                DrawEdges();
            }
            else if (Mode == PivotMode.TRIANGLE)
            {
                DrawTriangles();
            }
            else if (Mode == PivotMode.VERTEX)
            {
                DrawVerts();
            }
        }

        private void UpdateMode()
        {
            if (!IsEnabled)
            {
                return;
            }
            
            // The gizmo is detached while the locks and the pivot pose change, and is re-attached
            // afterwards.
            _gizmo.Target = null;
            SetLocked(Mode != PivotMode.MANUAL);
            UpdatePivot();
            _gizmo.Target = _pivot;

            if (Mode != PivotMode.MANUAL)
            {
                _gizmo.SetTool(RuntimeTool.Move);
            }
        }

        /// <summary>
        /// Sets all eight LockAxes flags together: true in the element modes, where the selection
        /// decides the pivot pose, and false in MANUAL.
        /// </summary>
        private void SetLocked(bool doLock)
        {
            _lock.PositionX = _lock.PositionY = _lock.PositionZ = 
                _lock.RotationX = _lock.RotationY = _lock.RotationZ = _lock.RotationFree = _lock.RotationScreen = doLock;
        }

        public Vector3 GetPosition()
        {
            return _pivot.position;
        }

        public Quaternion GetRotation()
        {
            return _pivot.rotation;
        }
        
        private Transform _target;
        
        public void Enable(Transform target)
        {
            _target = target;
            // The target must be non-null, because UpdatePivot reads its position and rotation
            // once elements are selected.
            _pivot.transform.parent = target;
            IsEnabled = true;
            _pivot.Zero();
            UpdateMode();
            _gizmo.Target = _pivot;
        }

        public void Disable()
        {
            _target = null;
            // Unity's overloaded null check also covers a pivot object that has already been
            // destroyed.
            if (_pivot != null)
            {
                _pivot.parent = null;
            }
            IsEnabled = false;
            _verts.Clear();
            _edges.Clear();
            _tris.Clear();
        }

        /// <summary>
        /// Averages the element positions and normals for the current Mode. For example, vertices
        /// at (0,0,0) and (2,0,0) with normals (0,1,0) and (1,0,0) give the position (1,0,0) and
        /// the direction (0.5,0.5,0).
        /// </summary>
        private void UpdatePivot()
        {
            var pos = Vector3.zero;
            var normal = Vector3.zero;
            var count = 0;

            if (Mode == PivotMode.VERTEX)
            {
                count = _verts.Count;
                foreach (var vert in _verts)
                {
                    pos += vert.Pos;
                    normal += vert.Normal;
                }
            }
            else if (Mode == PivotMode.EDGE)
            {
                count = _edges.Count;
                foreach (var edge in _edges)
                {
                    pos += edge.Center;
                    normal += edge.Normal;
                }
            }
            else if (Mode == PivotMode.TRIANGLE)
            {
                count = _tris.Count;
                foreach (var tri in _tris)
                {
                    pos += tri.Center;
                    normal += tri.Normal;
                }
            }

            // With nothing selected, and always in MANUAL where count stays 0, the pivot is reset
            // instead of dividing by zero.
            if (count > 0)
            {
                var targetPos = _target.position;
                var targetRot = _target.rotation;
                _pivot.position = UsePosition ? pos / count : targetPos;
                // The pivot's forward axis is turned onto the mean normal.
                _pivot.rotation = UseRotation ? Quaternion.FromToRotation(Vector3.forward, normal / count) : targetRot ;
            }
            else
            {
                _pivot.Zero();
            }
        }

        private void ComponentSelection()
        {
            bool shift = Input.GetKey(KeyCode.LeftShift),
                ctrl = Input.GetKey(KeyCode.LeftControl);

            // multi means the button is held with Shift or Ctrl; once means the button was pressed
            // this frame.
            bool multi = (shift || ctrl) && Input.GetMouseButton(MOUSE_BUTTON);
            bool once = Input.GetMouseButtonDown(MOUSE_BUTTON);

            // True on the press frame, and on later frames only while Shift or Ctrl is held, so a
            // modifier-drag keeps adding or removing elements under the cursor.
            bool hold = Input.GetMouseButton(MOUSE_BUTTON) && (multi || once);
            
            var ray = CameraViewport.Current.GetWorldRay(Input.mousePosition);

            // A plain click first clears the current set, so clicking empty space deselects
            // everything.
            if (!multi && once)
            {
                Clear();
            }

            if (hold && Physics.Raycast(ray, out var hit))
            {
                // Picking distance grows with depth, so the cursor covers roughly the same screen
                // area near and far.
                var radius = GetRadius(hit.point);
                
                if (Mode == PivotMode.VERTEX && hit.GetVertex(radius, out var vert))
                {
                    // Ctrl removes even when Shift is also held.
                    if (ctrl)
                    {
                        RemoveVertex(vert);
                    }
                    else
                    {
                        AddVertex(vert);
                    }
                }
                else if (Mode == PivotMode.EDGE && hit.GetEdge(radius, out var edge))
                {
                    if (ctrl)
                    {
                        RemoveEdge(edge);
                    }
                    else
                    {
                        AddEdge(edge);
                    }
                }
                else if (Mode == PivotMode.TRIANGLE && hit.GetTriangle(out var tri))
                {
                    if (ctrl)
                    {
                        RemoveTriangle(tri);
                    }
                    else
                    {
                        AddTriangle(tri);
                    }
                }
            }

            // Runs on every frame that selection runs, even without a click.
            UpdatePivot();
        }
        
        private float GetRadius(Vector3 hitPoint)
        {
            // The z value of the hit point in camera-local space is its depth along the view
            // direction. For example, a frustum height of 2 at that depth with SelectionRadius 0.3
            // gives a radius of 0.6.
            var dist = transform.InverseTransformPoint(hitPoint).z;
            return _camera.GetFrustromHeight(dist) * SelectionRadius;
        }

        private void AddEdge(Edge edge)
        {
            // HashSet.Add alone would also skip a duplicate. Equality comes from Edge's own Equals
            // and GetHashCode.
            if (!_edges.Contains(edge))
            {
                _edges.Add(edge);
            }
        }

        private void RemoveEdge(Edge edge)
        {
            _edges.Remove(edge);
        }
        
        private void AddVertex(Vertex vertex)
        {
            if (!_verts.Contains(vertex))
            {
                _verts.Add(vertex);
            }
        }

        private void RemoveVertex(Vertex vertex)
        {
            _verts.Remove(vertex);
        }

        private void AddTriangle(Triangle tri)
        {
            if (!_tris.Contains(tri))
            {
                _tris.Add(tri);
            }
        }
        
        private void RemoveTriangle(Triangle tri)
        {
            _tris.Remove(tri);
        }
        
        private void Clear()
        {
            // The else branch covers both VERTEX and MANUAL.
            if (Mode == PivotMode.EDGE)
            {
                _edges.Clear();
            }
            else if (Mode == PivotMode.TRIANGLE)
            {
                _tris.Clear();
            }
            else
            {
                _verts.Clear();
            }
        }

        private void DrawVerts()
        {
            foreach (var v in _verts)
            {
                XRGizmos.DrawQuad(v.Pos, VertexColor);
            }
        }

        private void DrawTriangles()
        {
            foreach (var tri in _tris)
            {
                XRGizmos.DrawTriangle(tri.V1, tri.V2, tri.V3, FaceColor);
            }
        }

        private void DrawEdges()
        {
            foreach (var edge in _edges)
            {
                DrawEdge(edge);
            }
        }

        private void DrawEdge(Edge edge)
        {
            XRGizmos.DrawLine(edge.Start, edge.End, EdgeColor);
        }
    }
}
