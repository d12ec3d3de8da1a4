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

        public Animator Animator => _animator != null ? _animator : _animator = GetComponent<Animator>();

        public int GetInt(int id) => Animator.GetInteger(id);

        public void SetInt(int id, int value) => Animator.SetInteger(id, value);

        public float GetFloat(int id) => Animator.GetFloat(id);

        public void SetFloat(int id, float value) => Animator.SetFloat(id, value);
    }
}
