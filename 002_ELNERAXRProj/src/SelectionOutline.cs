/*
 * Outlines the current selection. On each TransformSelectionChanged event it unregisters the
 * previous renderers from OutlineRenderFeature and collects the renderers under the newly
 * selected, active transforms. It then writes the outline colour, width and corner settings into
 * each renderer's MaterialPropertyBlock and registers them. Disabling the component unregisters
 * the outlines but keeps the list.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRProj.Events;
using ELNERA.XRPlatform;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    /// <summary>
    /// The negative order runs this Awake before scripts at the default order, so the selection
    /// listener is registered early.
    /// </summary>
    [DefaultExecutionOrder(-500)]
    public class SelectionOutline : MonoBehaviour
    {
        [SerializeField] private Color       _outlineColor = Color.red;
        [SerializeField, Range(.001f, .03f)] private float _outlineWidth = .007f;
        [SerializeField, Range(0f, 2f)]      private float _cornerAdjust = 1f;

        private static readonly int WidthProperty   = Shader.PropertyToID("_OutlineWidth");
        private static readonly int ColorProperty   = Shader.PropertyToID("_OutlineColor");
        private static readonly int CornerAdjustProperty   = Shader.PropertyToID("_CornerAdjust");

        /// <summary>
        /// Must already be injected when Awake runs, because Awake subscribes through it.
        /// </summary>
        [Inject] private IEventSystem _events;

        private readonly List<Renderer> _selectedRenderers = new List<Renderer>();
    
        private void Awake()
        {
            _events.AddListener<TransformSelectionChanged>(SelectionChanged);
        }

        private void OnDisable()
        {
            ClearOutlines();
        }

        private void SelectionChanged(TransformSelectionChanged args)
        {
            // Outlines are removed before the list is replaced; otherwise the old renderers would
            // stay registered with the feature.
            ClearOutlines();
            _selectedRenderers.Clear();

            // Inactive selected objects are skipped; Distinct drops duplicates when a selected
            // transform is also a child of another selected one.
            var renderers = args.Items
                                .Where(t => t.gameObject.activeInHierarchy)
                                .SelectMany(t => t.GetComponentsInChildren<Renderer>())
                                .Distinct();
            _selectedRenderers.AddRange(renderers);
            DrawOutlines();
        }

        private void DrawOutlines()
        {
            foreach (var render in _selectedRenderers)
            {
                AddRenderer(render);
            }
        }

        private void ClearOutlines()
        {
            if (_selectedRenderers == null)
            {
                return;
            }

            foreach (var render in _selectedRenderers)
            {
                RemoveRenderer(render);
            }
        }

        private void AddRenderer(Renderer render)
        {
            SetupPropertyBlock(render);
            OutlineRenderFeature.AddRenderer(render);
        }

        private void RemoveRenderer(Renderer render)
        {
            OutlineRenderFeature.RemoveRenderer(render);
        }

        private void SetupPropertyBlock(Renderer render)
        {
            var block = new MaterialPropertyBlock();

            // Reading the existing block first keeps the other properties set on the renderer;
            // only the three outline values are overwritten.
            render.GetPropertyBlock(block);
            block.SetColor(ColorProperty, _outlineColor);
            block.SetFloat(WidthProperty, _outlineWidth);
            block.SetFloat(CornerAdjustProperty, _cornerAdjust);
            render.SetPropertyBlock(block);
        }

    }
}
