using UnityEngine;

namespace ELNERA.BaseVR
{
    /// <summary>Plays its clip (a shutter, a click) once on its AudioSource.</summary>
    [RequireComponent(typeof(AudioSource))]
    public class SoundBehaviour : MonoBehaviour
    {
        [SerializeField] private AudioClip _clip;

        public void Play()
        {
            var source = GetComponent<AudioSource>();
            if (_clip != null) source.clip = _clip;
            source.Play();
        }
    }
}
