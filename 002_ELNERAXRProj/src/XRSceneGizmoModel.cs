/*
 * Builds and drives a scene orientation gizmo: a center part plus six axis parts, with the
 * negative axes tinted _backColor. UpdateRotation counter-rotates it against the camera and
 * refreshes each part's fade. Raycast picks the nearest visible part and highlights it, and Draw
 * renders every part to a given camera.
 */
using UnityEngine;
using System.Collections.Generic;
namespace ELNERA.XRProj
{
    [RequireComponent(typeof(Camera))]
    public class XRSceneGizmoModel : MonoBehaviour
    {
        [SerializeField]
        private Color _backColor = Color.grey;
        [SerializeField]
        private XRSceneGizmoPart _centerPart;
        [SerializeField]
        private XRSceneGizmoPart _axisPrefab;
        private readonly List<XRSceneGizmoPart> _parts = new List<XRSceneGizmoPart>();
        private Transform _transform;
        private void Awake()
        {
            _transform = GetComponent<Transform>();
           
            _parts.Add(_centerPart);
            _parts.Add(CreateAxis(Vector3.forward, Color.blue));
            _parts.Add(CreateAxis(Vector3.back, _backColor));
            _parts.Add(CreateAxis(Vector3.right, Color.red));
            _parts.Add(CreateAxis(Vector3.left, _backColor));
            _parts.Add(CreateAxis(Vector3.up, Color.green));
            _parts.Add(CreateAxis(Vector3.down, _backColor));
        }
        private XRSceneGizmoPart CreateAxis(Vector3 direction, Color color)
        {
            var axis = Instantiate(_axisPrefab, transform);
            axis.SetupAxis(direction, color);
            return axis;
        }
        public void UpdateRotation(Quaternion cameraRotation)
        {
            // The inverse rotation keeps the gizmo showing world axes as seen from the camera;
            // fades are refreshed afterwards because they depend on the new orientation.
            _transform.rotation = Quaternion.Inverse(cameraRotation);
            foreach (var part in _parts)
                part.UpdateFade();
        }
        public bool Raycast(Ray ray, out XRSceneGizmoPart selected)
        {
            selected = null;

            // minDistance only matters once a part is selected; with hits at 2.0 and 1.5 the part
            // at 1.5 wins in either list order.
            float minDistance = 0;
            foreach (var part in _parts)
            {
                if (!part.Raycast(ray, out var hit)) 
                    continue;
                float distance = hit.distance;
                if (selected != null && distance >= minDistance)
                    continue;
                selected = part;
                minDistance = distance;
            }

            // Every part's highlight is set, so a previously selected part is cleared even when
            // nothing is hit.
            foreach (var part in _parts)
            {
                part.SetSelected(selected == part);
            }
            return selected != null;
        }
        public void Draw(Camera cam)
        {
            foreach (var part in _parts)
                part.Draw(cam);
        }
    }
}
