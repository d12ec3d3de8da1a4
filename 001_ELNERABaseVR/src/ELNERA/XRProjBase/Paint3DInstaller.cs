/*
 * Binds the serialized stroke pool, paint canvas and ruler pool instances into the Zenject
 * container, so classes in this context can have them injected.
 */
using ELNERA.BaseVR;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProjBase
{
    public class Paint3DInstaller : MonoInstaller
    {
        [SerializeField] private StrokePoolService _strokePool;
        [SerializeField] private PaintCanvas3D _canvas;
        [SerializeField] private Ruler3DPool _rulerPool;

        public override void InstallBindings()
        {
            Container.BindInstances(_strokePool, _canvas, _rulerPool);
        }
    }
}
