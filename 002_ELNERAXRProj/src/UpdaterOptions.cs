/*
 * Settings for an update run: project id, scene name, and a function that gives a project's save
 * path.
 */
using System;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public struct UpdaterOptions
    {
        public string ProjectId;
        public string SceneName;
        public Func<PhysicalXRFileProject, string> GetSavePath;
    }
}
