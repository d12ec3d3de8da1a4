/*
 * Plays back a recorded session with six players: the base, head and both hands' transforms, plus
 * both controllers' inputs. Clips are loaded from Resources, and all six players are stepped
 * together from this object's Update while playing. Play loads clips only when the folder changes,
 * then starts every player, and Pause and Resume switch all six together. The object is moved far
 * away at start and again when the base clip completes.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class PlayerActionsPlayer : MonoBehaviour
    {
        private bool _isPlaying;
        public TransformPlayer Base;
        public string BaseRecordingFolder = "RecorderClips";
        public TransformPlayer HeadPlayer;

        public TransformPlayer LeftTransformPlayer;
        public RecordedControllerSource LeftControllerPlayer;

        public TransformPlayer RightTransformPlayer;
        public RecordedControllerSource RightControllerPlayer;
        public string RecordingFolder = "Test";

        public float HideTime = 1f;

        private PlayerController _player;
        private string _lastFolder;

        private void Awake() =>
            _player = GetComponent<PlayerController>();

        private void Start()
        {
            HidePlayer();
        }

        private void Update()
        {
            VRUpdate();
        }
        
        private void VRUpdate()
        {
            // All six players are stepped only while the flag is set, and the flag is logged every
            // frame.
            Debug.Log(_isPlaying);
            if (_isPlaying)
            {
                Base.UpdateFrame();
                HeadPlayer.UpdateFrame();
                LeftTransformPlayer.UpdateFrame();
                RightTransformPlayer.UpdateFrame();
                LeftControllerPlayer.UpdateFrame();
                RightControllerPlayer.UpdateFrame();
            }
        }
        
        public void Play(string clipsFolder)
        {
            RecordingFolder = clipsFolder;
            // Clips and the completion listener are set up once per new folder. Playing the same
            // folder again restarts the loaded clips without adding a second listener.
            if (clipsFolder != _lastFolder)
            {
                Base.SetClip(GetClip<TransformClip>("BaseTransform"));
                HeadPlayer.SetClip(GetClip<TransformClip>("HeadTransform"));
                
                RightTransformPlayer.SetClip(GetClip<TransformClip>("RightTransform"));
                LeftTransformPlayer.SetClip(GetClip<TransformClip>("LeftTransform"));
                
                RightControllerPlayer.SetClip(GetClip<ViveControllerClip>("RightController"));
                LeftControllerPlayer.SetClip(GetClip<ViveControllerClip>("LeftController"));

                // Only the base clip's completion ends playback: it pauses every player and hides
                // the object.
                Base.Clip.OnComplete.AddListener(() =>
                {
                    Pause();
                    HidePlayer();
                });

                _lastFolder = clipsFolder;
            }
            
            _isPlaying = true;
            
            if (_isPlaying)
            {
                Base.Play();
                HeadPlayer.Play();
                
                LeftTransformPlayer.Play();
                RightTransformPlayer.Play();
                
                LeftControllerPlayer.Play();
                RightControllerPlayer.Play();
            }
        }
        
        private void HidePlayer()
        {
            // Hiding moves the object to 5000 on each axis instead of disabling it, so its Update
            // keeps running.
            transform.position = new Vector3(5000, 5000, 5000);
        }

        public void Pause()
        {
            _isPlaying = false;
            
            Base.Pause();
            HeadPlayer.Pause();
            
            LeftTransformPlayer.Pause();
            RightTransformPlayer.Pause();
            
            LeftControllerPlayer.Pause();
            RightControllerPlayer.Pause();
        }

        public void Resume()
        {
            _isPlaying = true;
            
            Base.Resume();
            HeadPlayer.Resume();
            
            LeftTransformPlayer.Resume();
            RightTransformPlayer.Resume();
            
            LeftControllerPlayer.Resume();
            RightControllerPlayer.Resume();
        } 
        
        /// <summary>
        /// Both folder fields form the path, so with the defaults the base clip loads from
        /// RecorderClips/Test/BaseTransform.
        /// </summary>
        private T GetClip<T>(string clipName) where T : RecorderClip => Resources.Load<T>($"{BaseRecordingFolder}/{RecordingFolder}/{clipName}");
    }
}
