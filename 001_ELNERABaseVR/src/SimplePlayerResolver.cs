/*
 * Returns the same serialized player and extra prefabs whatever data is passed, so every spawn
 * gets one setup.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
  public class SimplePlayerResolver : MonoBehaviour, IXRPlayerResolver
  {
    [SerializeField]
    private GameObject _playerPrefab;

    [SerializeField]
    private GameObject[] _extraPrefabs;

    public void Resolve(object data, out GameObject playerPrefab, out GameObject[] extraPrefabs)
    {
      playerPrefab = _playerPrefab;
      extraPrefabs = _extraPrefabs;
    }
  }
}
