using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// The scene's sky, shared through every scene from the application object.
    /// </summary>
    public class SkyboxManager : MonoBehaviour
    {
        [SerializeField] private Material _skybox;

        /// <summary>
        /// Makes the scene's sky the one drawn: its image in Image mode when it has one, else its
        /// colour.
        /// </summary>
        public void ApplySky(SkyboxData sky)
        {
            if (_skybox == null)
                _skybox = new Material(Shader.Find("Skybox/Panoramic"));

            var image = sky.Mode == SkyboxMode.Image && sky.Image != null ? sky.Image.Media : null;
            _skybox.mainTexture = image;
            _skybox.color = image != null ? Color.white : sky.Color;
            RenderSettings.skybox = _skybox;
        }

        /// <summary>
        /// Back to the sky of a new scene (its default colour), once no project is open.
        /// </summary>
        public void ResetSky() => ApplySky(new SkyboxData());
    }
}
