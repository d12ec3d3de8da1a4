/*
 * Every frame, this component draws a wire box in its own local space through XRGizmos, quad
 * handles at the centre of each of its six faces, and a green line. It then hit-tests each handle
 * and the line against the mouse position seen from the main camera, and logs any hit.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.XRProj
{
  public class XRGizmosTest : MonoBehaviour
  {
    [SerializeField] private int _lineCount = 100;
    [SerializeField] private float _range = 3.0f;
    [SerializeField] private Color _lineColor = Color.red;
    [SerializeField] private Color _handleColor = Color.yellow;
    [SerializeField] private Vector3 _center = Vector3.zero;
    [SerializeField] private Vector3 _size = Vector3.one;

    private Transform _transform;
    private List<IXRGizmo> _handles = new List<IXRGizmo>();

    private void Awake()
    {
      _transform = transform;
    }

    private float GetRandomFloat()
    {
      return Random.Range(-_range, _range);
    }

    private Vector3 GetRandomVector()
    {
      return new Vector3(GetRandomFloat(), GetRandomFloat(), GetRandomFloat());
    }

    private Color GetRandomColor()
    {
      return new Color(Random.value, Random.value, Random.value);
    }

    private void Update()
    {
      DrawBox();
    }

    public void DrawBox()
    {
      // Half of _size gives the box extents. For example, a size of (2,4,6) puts the handles 1, 2
      // and 3 units from _center along x, y and z.
      Vector3 extends = _size * 0.5f;
      // The box is given the transform with local values, while each handle below is first
      // converted to a world point.
      XRGizmos.DrawWireBox(transform, _center, _size * 0.5f, _lineColor);
      
      DrawHandle(TransformPoint(_center + Vector3.right * extends.x), _handleColor);
      DrawHandle(TransformPoint(_center + Vector3.left * extends.x), _handleColor);
      DrawHandle(TransformPoint(_center + Vector3.up * extends.y), _handleColor);
      DrawHandle(TransformPoint(_center + Vector3.down * extends.y), _handleColor);
      DrawHandle(TransformPoint(_center + Vector3.forward * extends.z), _handleColor);
      DrawHandle(TransformPoint(_center + Vector3.back * extends.z), _handleColor);
      // Unlike the handles, these endpoints are not passed through TransformPoint.
      DrawLine(Vector3.zero, Vector3.up, Color.green);
    }

    Vector3 TransformPoint(Vector3 point)
    {
      return _transform.TransformPoint(point);
    }

    void DrawHandle(Vector3 pos, Color color)
    {
      // The returned gizmo is hit-tested in the same frame it is drawn, and the hit point is not
      // used.
      IXRGizmo handle = XRGizmos.DrawQuad(pos, color, 7);
      Camera cam = Camera.main;
      if (handle.HitTest(Input.mousePosition, cam, out Vector3 hitPoint))
      {
        Debug.Log("Hit Handle " + pos);
      }
    }
    

    private static void DrawLine(Vector3 from, Vector3 to, Color color)
    {
      IXRGizmo line = XRGizmos.DrawLine(from, to, color);
      Camera cam = Camera.main;
      if (line.HitTest(Input.mousePosition, cam, out Vector3 hitPoint))
      {
        Debug.Log($"Hit Line {from},{to}");
      }
    }
  }
}
