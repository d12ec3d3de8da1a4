/*
 * Tags a GameObject as an instance of a SerializationPrefab and exposes that prefab and its asset
 * id.
 */
using UnityEngine;

namespace ELNERA.XRSerializer
{
    public class SerializationPrefabInstance : MonoBehaviour
    {
        [SerializeField] private SerializationPrefab _prefab;

        public SerializationPrefab Prefab => _prefab;
        public string AssetId => _prefab.AssetId;

        public void Init(SerializationPrefab prefab)
        {
            _prefab = prefab;
        }
    }
}
