using UnityEngine;

namespace ELNERA.BaseVR
{
  /// <summary>
  /// Resolver that provides the base VR player according to the value of XR usage
  /// </summary>
  public class BasePlayerResolver : XRPlayerResolver<bool>
  {
    [SerializeField]
    private GameObject _monitorPlayerPrefab;

    [SerializeField]
    private GameObject _xrPlayerPrefab;

    [SerializeField]
    private GameObject[] _monitorExtraPrefabs;

    [SerializeField]
    private GameObject[] _xrExtraPrefabs;

    protected override void Internal_Resolve(bool isXR, out GameObject playerPrefab, out GameObject[] extraPrefabs)
    {
      if (isXR)
      {
        playerPrefab = _xrPlayerPrefab;
        extraPrefabs = _xrExtraPrefabs;
        return;
      }

      playerPrefab = _monitorPlayerPrefab;
      extraPrefabs = _monitorExtraPrefabs;
    }
  }
}
