/*
 * Zenject installer that binds the document service as an eagerly created singleton built from the
 * serialized template asset's bytes. It also binds the hints service as a singleton component
 * taken from a new instance of the serialized prefab.
 */
using UnityEngine;
using Zenject;

namespace ELNERA.XRProjBase
{
    public class ProcedureExtrasInstaller : MonoInstaller
    {
        [SerializeField]
        private TextAsset _procedureTemplate;
        [SerializeField]
        private ProcedureHintsService _hintsPrefab;
        public override void InstallBindings()
        {
            Container.Bind<IProcedureDocumentService>().To<ProcedureDocumentService>().AsSingle().WithArguments(_procedureTemplate.bytes).NonLazy();
            Container.Bind<IProcedureHintsService>().To<ProcedureHintsService>().FromComponentInNewPrefab(_hintsPrefab).AsSingle().NonLazy();
        }
    }
}
