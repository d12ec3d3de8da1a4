/*
 * Serializable project that refers to its XRScene directly instead of to a file or bundle. The
 * preview image is read from that scene. A newly constructed project gets DateTime.MinValue as its
 * modified date.
 */
using System;
using XRProj.Project;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [Serializable]
    public class UnityXRProject : IXRProject, IXRProjectMeta
    {
        [SerializeField] private string _id;
        [SerializeField] private string _name;
        [SerializeField] private XRScene _scene;
        [SerializeField] private DateTime _dateModified;
        
        public string          Id             => _id;
        public string          Name           => _name;
        public DateTime        DateModified   => _dateModified;
        public Texture2D       PreviewImage   => _scene.PreviewImage;
        public SopTemplateFile CustomSopTemplate { get; }
        public string Extension { get; } = ".unity";

        public XRScene Scene => _scene;

        public UnityXRProject(string id, string name)
        {
            _id   = id;
            _name = name;
            _dateModified = DateTime.MinValue;
        }
    }
}
