/*
 * Frames objects with the navigation camera of the current viewport's input, which the cast
 * requires to be a NavigationCameraInput.
 */
using ELNERA.Utilities;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class EditorFrameCamera : NavigationCameraFrame
    {
        protected override NavigationCamera Camera => ((NavigationCameraInput)CameraViewport.Current.CameraInput).Navigation;
    }
}
