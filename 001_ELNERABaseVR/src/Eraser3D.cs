/*
 * Erases drawings from the shared canvas. While the tool is active on its owner, each frame tests
 * every canvas object against the eraser's collider, tints the eraser green when it hovers an
 * erasable object and red otherwise, and on the action button broadcasts a delete for each touched
 * object. Every client runs the delete through a coroutine that first waits for the id to appear
 * in the canvas. Activation over the network only toggles the renderer and collider and sets the
 * controller icon.
 */
using System.Collections;
using System.Collections.Generic;
using ELNERA.BaseUnity;
using Photon.Pun;
using UnityEngine;
using Zenject;

namespace ELNERA.BaseVR
{
    public class Eraser3D : PaintTool3D
    {
        [SerializeField] private Texture2D _controllerIcon;

        [SerializeField] private Collider _collider;
        [SerializeField] private Renderer _renderer;
        [SerializeField] private string _colorProperty="_TintColor";

        private Material _material;
        private readonly List<string> _toRemove = new List<string>();

        public override Paint3DToolId Id => Paint3DToolId.ERASER;

        public override HandState HandClip => HandState.ControllerGrip;

        private void Awake()
        {
            // Works on a private copy of the material so tinting this eraser does not recolor
            // other renderers that share the asset.
            _material = Instantiate(_renderer.sharedMaterial);
            _renderer.sharedMaterial = _material;

            SetVisible(false);
        }

        protected override void ToolUpdate()
        {
            var canvas = SingletonBehaviour<PaintCanvas3D>.Instance;
            var drawings = canvas.Objects;
            bool actionButton = ActionController.GetButton(ButtonId.Action);

            bool hit = false;

            foreach (var pair in drawings)
            {
                var drawing = pair.Value;
                // Objects still marked InUse, such as a stroke being drawn or a ruler being
                // placed, are never erased.
                if (drawing.Hit(_collider) && !drawing.InUse)
                {
                    if (actionButton)
                        _toRemove.Add(pair.Key);
                    else
                    {
                        hit = true;
                    }
                }
            }

            // Ids are gathered first and sent after the scan, and the list is reused and cleared
            // each frame so no new list is allocated.
            foreach (string id in _toRemove)
            {
                RPC(nameof(RPC_DeleteStoke), RpcTarget.All, id);
            }

            bool deleted = _toRemove.Count > 0;

            _material.SetColor(_colorProperty, hit ? Color.green : Color.red);

            if (deleted)
                ActionController.TriggerHaptics(HapticsProfile.Strong);

            _toRemove.Clear();
        }

        [PunRPC]
        private void RPC_DeleteStoke(string id)
        {
            StartCoroutine(DeleteStrokeRoutine(id));
        }

        private IEnumerator DeleteStrokeRoutine(string id)
        {
            var canvas = SingletonBehaviour<PaintCanvas3D>.Instance;

            var objects = canvas.Objects;

            // On a remote client the stroke may not be registered yet, because pens create remote
            // strokes after a delay, and DeleteObject(string) indexes the dictionary directly.
            while (!objects.ContainsKey(id))
            {
                yield return null;
            }

            SingletonBehaviour<PaintCanvas3D>.Instance.DeleteObject(id);
        }

        [PunRPC]
        protected override void RPC_SetActive(bool active)
        {
            SetVisible(active);

            if (active)
                ActionController.HandModel.SetControllerIcon(_controllerIcon);
        }

        private void SetVisible(bool visible)
        {
            _renderer.enabled = _collider.enabled = visible;
        }
    }
}
