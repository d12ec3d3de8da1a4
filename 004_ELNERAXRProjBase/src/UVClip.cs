using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Represents a timeline clip item that moves the texture offset of an <see cref="XRRenderer"/>
    /// from (StartU, StartV) to (EndU, EndV).
    /// </summary>
    public class UVClip : LoopableClip
    {
        [SerializeField]
        private float _startU;

        [SerializeField]
        private float _endU = 1f;

        [SerializeField]
        private float _startV;

        [SerializeField]
        private float _endV;

        public float StartU
        {
            get => _startU;
            set => _startU = value;
        }

        public float EndU
        {
            get => _endU;
            set => _endU = value;
        }

        public float StartV
        {
            get => _startV;
            set => _startV = value;
        }

        public float EndV
        {
            get => _endV;
            set => _endV = value;
        }
    }
}
