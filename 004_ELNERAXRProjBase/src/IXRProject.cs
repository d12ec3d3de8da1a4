using System;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A XR project that a <see cref="IXRProjectLoader"/> turns into a scene.
    /// </summary>
    public interface IXRProject
    {
        string Id { get; }
        string Name { get; }
        DateTime DateModified { get; }
        string Extension { get; }
        Texture2D PreviewImage { get; }
        SopTemplateFile CustomSopTemplate { get; }
    }
}
