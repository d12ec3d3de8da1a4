/*
 * Wraps a GameObject as a prefab asset. The constructor attaches a SerializationPrefab and
 * deactivates the source so it acts as an inert template. CreateInstance clones it through that
 * component and copies the template's name onto the clone.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRSerializer
{
    public class XRPrefabAsset : IXRAsset
    {
        private readonly GameObject _gameObject;
        private readonly SerializationPrefab _prefab;

        private string _name;
        public string AssetId { get; set; }

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public GameObject GameObject => _gameObject;

        public bool IsPersistent { get; set; } = true;

        public XRPrefabAsset(GameObject gameObject)
        {
            _gameObject = gameObject;
            // Only the three-argument constructor sets AssetId. Otherwise it stays null until
            // assigned, and XRAssetContainer.Add needs it as a key.
            _prefab = gameObject.AddComponent<SerializationPrefab>();
            _prefab.Init(this);
            _gameObject.SetActive(false);
        }

        public XRPrefabAsset(Component comp) : this(comp.gameObject)
        {
        }

        public XRPrefabAsset(Component comp, string name, string assetId) : this(comp.gameObject)
        {
            AssetId = assetId;
            Name = name;
        }

        public GameObject CreateInstance()
        {
            var go = _prefab.CreateInstance();
            go.name = _gameObject.name;
            return go;
        }

        public T CreateInstance<T>() where T : class
        {
            return CreateInstance().GetComponent<T>();
        }

        public T GetPrefab<T>() where T : class
        {
            return GameObject.GetComponent<T>();
        }

        public virtual void Dispose()
        {
            // Destroys the template only when IsSceneObject reports true, and otherwise Dispose
            // leaves it alone.
            if (_gameObject != null && _gameObject.IsSceneObject())
            {
                Object.DestroyImmediate(_gameObject);
            }
        }
    }
}
