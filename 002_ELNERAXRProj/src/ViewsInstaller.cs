/*
 * Binds each EditorView under the canvas, inactive ones included, both as EditorView and as its
 * concrete type, so either can be injected.
 */
using Sirenix.Utilities;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    public class ViewsInstaller : MonoInstaller
    {
        [SerializeField]
        private Canvas _canvas;
        public override void InstallBindings()
        {
            _canvas.GetComponentsInChildren<EditorView>(true).ForEach(view =>
            {
                Container.Bind(typeof(EditorView), view.GetType())
                .FromInstance(view);
            });
        }
    }
}
