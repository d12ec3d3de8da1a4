// Stand-in for the SteamVR plugin's SteamVR_Input and SteamVR: the action tables that the
// generated SteamVR_Actions class fills in, lookups by action name, and a start-up that finds no
// SteamVR runtime.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Valve.VR
{
    public static class SteamVR_Input
    {
        public static SteamVR_ActionSet[] actionSets;
        public static SteamVR_Action[] actions;
        public static ISteamVR_Action_In[] actionsIn;
        public static ISteamVR_Action_Out[] actionsOut;
        public static SteamVR_Action_Vibration[] actionsVibration;
        public static SteamVR_Action_Pose[] actionsPose;
        public static SteamVR_Action_Boolean[] actionsBoolean;
        public static SteamVR_Action_Single[] actionsSingle;
        public static SteamVR_Action_Vector2[] actionsVector2;
        public static SteamVR_Action_Vector3[] actionsVector3;
        public static SteamVR_Action_Skeleton[] actionsSkeleton;
        public static ISteamVR_Action_In[] actionsNonPoseNonSkeletonIn;

        private static readonly Dictionary<string, SteamVR_ActionSet> SetsByPath = new Dictionary<string, SteamVR_ActionSet>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, SteamVR_Action> ActionsByPath = new Dictionary<string, SteamVR_Action>(StringComparer.OrdinalIgnoreCase);

        public static bool initialized { get; private set; }

        /// <summary>Runs the generated SteamVR_Actions.PreInitialize, found by name as the plugin does.</summary>
        public static void Initialize()
        {
            if (initialized) return;
            var generated = typeof(SteamVR_Input).Assembly.GetType("Valve.VR.SteamVR_Actions");
            var preInitialize = generated?.GetMethod("PreInitialize", BindingFlags.Public | BindingFlags.Static);
            if (preInitialize == null)
            {
                Debug.LogError("<b>[SteamVR]</b> The actions have not been generated (SteamVR_Actions.PreInitialize).");
                return;
            }
            preInitialize.Invoke(null, null);
            initialized = true;
        }

        public static void PreinitializeActionSetDictionaries()
        {
            SetsByPath.Clear();
            foreach (var set in actionSets ?? Array.Empty<SteamVR_ActionSet>()) SetsByPath[set.fullPath] = set;
        }

        public static void PreinitializeActionDictionaries()
        {
            ActionsByPath.Clear();
            foreach (var action in actions ?? Array.Empty<SteamVR_Action>()) ActionsByPath[action.fullPath] = action;
        }

        public static void PreinitializeFinishActionSets() { }

        public static SteamVR_Action_Boolean GetBooleanAction(string actionName) => GetAction<SteamVR_Action_Boolean>(actionName);
        public static SteamVR_Action_Single GetSingleAction(string actionName) => GetAction<SteamVR_Action_Single>(actionName);
        public static SteamVR_Action_Vector2 GetVector2Action(string actionName) => GetAction<SteamVR_Action_Vector2>(actionName);
        public static SteamVR_Action_Pose GetPoseAction(string actionName) => GetAction<SteamVR_Action_Pose>(actionName);
        public static SteamVR_Action_Vibration GetVibrationAction(string actionName) => GetAction<SteamVR_Action_Vibration>(actionName);

        /// <summary>By full path, or by short name in any set; case does not matter. Null, logged, when there is none.</summary>
        public static T GetAction<T>(string actionName) where T : SteamVR_Action
        {
            if (!ActionsByPath.TryGetValue(actionName, out var action))
            {
                action = ActionsByPath.Values.FirstOrDefault(a => a is T && string.Equals(a.GetShortName(), actionName, StringComparison.OrdinalIgnoreCase));
            }
            if (action is T found) return found.GetCopy<T>();
            Debug.LogError("<b>[SteamVR]</b> Could not find action with name: " + actionName);
            return null;
        }
    }

    public class SteamVR
    {
        public enum InitializedStates { None, Initializing, InitializeSuccess, InitializeFailure }

        public static InitializedStates initializedState { get; private set; } = InitializedStates.None;
        public static bool active => initializedState == InitializedStates.InitializeSuccess;

        /// <summary>The actions are set up; the runtime is not there, so the state ends as a failure.</summary>
        public static void Initialize(bool forceUnityVRMode = false)
        {
            SteamVR_Input.Initialize();
            if (initializedState == InitializedStates.InitializeFailure) return;
            Debug.LogWarning("<b>[SteamVR]</b> Initialization failed: no SteamVR runtime or headset.");
            initializedState = InitializedStates.InitializeFailure;
        }
    }
}
