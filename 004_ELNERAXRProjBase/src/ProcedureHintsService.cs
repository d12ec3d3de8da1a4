using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// The procedure hints view, made from its prefab by <see cref="ProcedureExtrasInstaller"/>.
    /// </summary>
    public class ProcedureHintsService : MonoBehaviour, IProcedureHintsService
    {
    }
}
