/*
 * Adds a scene's extra CSV terms to the named languages while the component lives, and removes
 * them by key when it is destroyed.
 */
using System;
using UnityEngine;

namespace ELNERA.Localization
{
    /// <summary>
    /// The very early execution order makes this Awake run ahead of scripts with default order, so
    /// the scene's terms are in place before those scripts look them up.
    /// </summary>
    [DefaultExecutionOrder(-10000)]
    public class SceneLocalizationData : MonoBehaviour
    {
        [SerializeField]
        private SceneLocalization[] _data;

        private void Awake()
        {
            foreach (var localization in _data)
            {
                LocalizationSource.Instance.AddSceneTerms(localization.LanguageId, localization.Data);   
            }
        }

        private void OnDestroy()
        {
            foreach (var localization in _data)
            {
                // Removal is by key, so a scene key that matches a global key deletes the global
                // term as well.
                LocalizationSource.Instance.RemoveSceneTerms(localization.LanguageId, localization.Data);   
            }
        }
    }

    [Serializable]
    public struct SceneLocalization
    {
        public string      LanguageId;
        public TextAsset Data;
    }
}
