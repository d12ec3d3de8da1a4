using ELNERA.XRSerializer;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A scene object drawn as one of the engine's primitive shapes. The shape is a child object,
    /// made again whenever the type changes.
    /// </summary>
    public class PrimitiveShape : XRComponent, IPropertiesSerializationCallbacks
    {
        private const string ShapeObjectName = "Shape";

        [SerializeField]
        private PrimitiveType _shape = PrimitiveType.Cube;

        private GameObject _shapeObject;

        public Renderer Renderer { get; private set; }

        public PrimitiveType Shape
        {
            get => _shape;
            set
            {
                _shape = value;
                BuildShape();
            }
        }

        private void Awake()
        {
            // A copy of a shape already holds its child.
            var existing = transform.Find(ShapeObjectName);
            if (existing != null)
            {
                _shapeObject = existing.gameObject;
                Renderer = _shapeObject.GetComponent<Renderer>();
                return;
            }

            BuildShape();
        }

        private void BuildShape()
        {
            if (_shapeObject != null)
            {
                // Renamed so that a Find before the end of the frame does not return it.
                _shapeObject.name = ShapeObjectName + " (old)";
                Destroy(_shapeObject);
            }

            _shapeObject = GameObject.CreatePrimitive(_shape);
            _shapeObject.name = ShapeObjectName;
            _shapeObject.transform.SetParent(transform, false);
            Renderer = _shapeObject.GetComponent<Renderer>();
        }

        public void BeforeSerialize()
        {
        }

        public void AfterDeserialize()
        {
            BuildShape();
        }
    }
}
