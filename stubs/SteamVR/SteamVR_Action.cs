// Stand-in for the SteamVR plugin's input actions (Valve.VR): actions and action sets made from
// their paths, as the generated SteamVR_Actions class asks. There is no headset or controller, so
// every input reads as released, zero or at rest, and vibration goes nowhere.
using UnityEngine;

namespace Valve.VR
{
    public enum SteamVR_Input_Sources { Any, LeftHand, RightHand, LeftFoot, RightFoot, Head, Waist, Chest, Gamepad, Camera, Keyboard }

    public interface ISteamVR_Action_In { }

    public interface ISteamVR_Action_Out { }

    public abstract class SteamVR_Action
    {
        public string fullPath { get; private set; }

        /// <summary>The last part of the path: "/actions/set/in/grip_click" is "grip_click".</summary>
        public string GetShortName() => fullPath.Substring(fullPath.LastIndexOf('/') + 1);

        public static T Create<T>(string path) where T : SteamVR_Action, new() => new T { fullPath = path };

        public T GetCopy<T>() where T : SteamVR_Action => (T)MemberwiseClone();
    }

    public class SteamVR_Action_Boolean : SteamVR_Action, ISteamVR_Action_In
    {
        public bool GetState(SteamVR_Input_Sources source) => false;
        public bool GetStateDown(SteamVR_Input_Sources source) => false;
        public bool GetStateUp(SteamVR_Input_Sources source) => false;
    }

    public class SteamVR_Action_Single : SteamVR_Action, ISteamVR_Action_In
    {
        public float GetAxis(SteamVR_Input_Sources source) => 0f;
        public float GetAxisDelta(SteamVR_Input_Sources source) => 0f;
    }

    public class SteamVR_Action_Vector2 : SteamVR_Action, ISteamVR_Action_In
    {
        public Vector2 GetAxis(SteamVR_Input_Sources source) => Vector2.zero;
        public Vector2 GetAxisDelta(SteamVR_Input_Sources source) => Vector2.zero;
    }

    /// <summary>
    /// Holds only its path here, whereas the plugin's Vector3 action also reads an axis and its
    /// delta for each source.
    /// </summary>
    public class SteamVR_Action_Vector3 : SteamVR_Action, ISteamVR_Action_In { }

    /// <summary>
    /// Holds only its path here, whereas the plugin's skeleton action also gives the bone positions
    /// and rotations of the hand.
    /// </summary>
    public class SteamVR_Action_Skeleton : SteamVR_Action, ISteamVR_Action_In { }

    public class SteamVR_Action_Pose : SteamVR_Action, ISteamVR_Action_In
    {
        public Vector3 GetLocalPosition(SteamVR_Input_Sources source) => Vector3.zero;
        public Quaternion GetLocalRotation(SteamVR_Input_Sources source) => Quaternion.identity;
        public Vector3 GetVelocity(SteamVR_Input_Sources source) => Vector3.zero;
        public Vector3 GetAngularVelocity(SteamVR_Input_Sources source) => Vector3.zero;
    }

    public class SteamVR_Action_Vibration : SteamVR_Action, ISteamVR_Action_Out
    {
        public void Execute(float secondsFromNow, float durationSeconds, float frequency, float amplitude, SteamVR_Input_Sources inputSource) { }
    }

    public class SteamVR_ActionSet
    {
        public string fullPath { get; private set; }

        public static T Create<T>(string path) where T : SteamVR_ActionSet, new() => new T { fullPath = path };

        public T GetCopy<T>() where T : SteamVR_ActionSet => (T)MemberwiseClone();
    }
}
