/*
 * Lets the spawner pass untyped data: the generic subclass unboxes it to TData and forwards it to
 * Internal_Resolve.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
  public abstract class XRPlayerResolver : MonoBehaviour, IXRPlayerResolver
  {
    public abstract void Resolve(object playerData, out GameObject playerPrefab, out GameObject[] extraPrefabs);
  }
  
  public abstract class XRPlayerResolver<TData> : XRPlayerResolver where TData : struct
  {
    protected abstract void Internal_Resolve(TData playerData, out GameObject playerPrefab, out GameObject[] extraPrefabs);

    public override void Resolve(object playerData, out GameObject playerPrefab, out GameObject[] extraPrefabs)
    {
      // Throws InvalidCastException for data of another type and NullReferenceException for null.
      Internal_Resolve((TData)playerData, out playerPrefab, out extraPrefabs);
    }
  }
}
