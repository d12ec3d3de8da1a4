using ExitGames.Client.Photon;
using UnityEngine;

namespace ELNERA.BaseNetworking
{
    /// <summary>
    /// Sets the parameters of the object's Animator; the owner's values are the ones replicated.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class NetworkedAnimator : NetworkedBehaviour
    {
        private Animator _animator;
        private readonly Hashtable _parameters = new Hashtable();

        public Animator Animator => _animator != null ? _animator : _animator = GetComponent<Animator>();

        /// <summary>The owner shares the parameters set through it; the others set them on their animator.</summary>
        protected override void Awake()
        {
            base.Awake();
            Sync(() => _parameters, parameters =>
            {
                foreach (var pair in parameters)
                {
                    if (pair.Value is int value) SetInt((int)pair.Key, value);
                    else SetFloat((int)pair.Key, (float)pair.Value);
                }
            });
        }

        public int GetInt(int id) => Animator.GetInteger(id);

        public void SetInt(int id, int value)
        {
            Animator.SetInteger(id, value);
            _parameters[id] = value;
        }

        public float GetFloat(int id) => Animator.GetFloat(id);

        public void SetFloat(int id, float value)
        {
            Animator.SetFloat(id, value);
            _parameters[id] = value;
        }
    }
}
