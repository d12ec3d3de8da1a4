using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// The scene's sky, shared through every scene from the application object.
    /// </summary>
    public class SkyboxManager : MonoBehaviour
    {
    }
}
