/*
 * ScriptableObject holding a project's id, name, preview and modified date, with the date stored
 * as text. OnEnable gives the asset a new GUID whenever its id is empty.
 */
using System;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [UnityEngine.CreateAssetMenu(menuName = "XRProj/Project Meta", fileName = "Meta")]
    public class ProjectMetaAsset : ScriptableObject
    {
        [SerializeField] private string _id;
        [SerializeField] private string _name;
        [SerializeField, HideInInspector] private string _dateModifiedText;

        [SerializeField] private Texture2D _preview;

        public string    Id           => _id;
        public string    Name         => _name;
        public Texture2D Preview      => _preview;
        /// <summary>
        /// The text is parsed again on every read.
        /// </summary>
        public DateTime  DateModified => DateTime.Parse(_dateModifiedText);
        
        private void OnEnable()
        {
            if (string.IsNullOrEmpty(_id))
                _id = GuidUtils.NewGuid();
        }

        private void UpdateDate()
        {
            // The "O" round-trip format keeps the UTC kind, so the DateModified property can parse
            // the text back.
            _dateModifiedText = DateTime.UtcNow.TruncateMilliseconds().ToString("O");
        }
    }
}
