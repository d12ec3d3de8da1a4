/*
 * Declares one action set and twelve actions, and registers them with SteamVR_Input in a fixed
 * order. SteamVR_Actions keeps a private static field for the set and for each action, assigned by
 * Create calls from path strings. Each field is exposed through a static property that returns
 * GetCopy of it, and the xrproj set class reads its actions through those same properties.
 * PreInitialize drives the sequence: create the set, build the set dictionaries, create the
 * actions, fill SteamVR_Input's typed arrays, build the action dictionaries, then finish the sets.
 */
namespace Valve.VR
{
    using UnityEngine;


    /// <summary>
    /// Every virtual property forwards to the matching SteamVR_Actions static property. Reading one
    /// before PreInitActions has run reaches a backing field that has not been assigned yet.
    /// </summary>
    public class SteamVR_Input_ActionSet_xrproj : SteamVR_ActionSet
    {
        /// <summary>
        /// The property type gives each action's value kind: Boolean for click and touch, Single
        /// for the grip and trigger axes, Vector2 for the thumbstick and trackpad axes, plus one
        /// Pose and one Vibration.
        /// </summary>
        public virtual SteamVR_Action_Boolean grip_click { get { return SteamVR_Actions.xrproj_grip_click; } }
        public virtual SteamVR_Action_Single grip_axis { get { return SteamVR_Actions.xrproj_grip_axis; } }
        public virtual SteamVR_Action_Boolean action_click { get { return SteamVR_Actions.xrproj_action_click; } }
        public virtual SteamVR_Action_Single trigger_axis { get { return SteamVR_Actions.xrproj_trigger_axis; } }
        public virtual SteamVR_Action_Boolean thumbstick_click { get { return SteamVR_Actions.xrproj_thumbstick_click; } }
        public virtual SteamVR_Action_Vector2 thumbstick_axis { get { return SteamVR_Actions.xrproj_thumbstick_axis; } }
        public virtual SteamVR_Action_Boolean trackpad_click { get { return SteamVR_Actions.xrproj_trackpad_click; } }
        public virtual SteamVR_Action_Vector2 trackpad_axis { get { return SteamVR_Actions.xrproj_trackpad_axis; } }
        public virtual SteamVR_Action_Boolean trackpad_touch { get { return SteamVR_Actions.xrproj_trackpad_touch; } }
        public virtual SteamVR_Action_Boolean menu_click { get { return SteamVR_Actions.xrproj_menu_click; } }
        public virtual SteamVR_Action_Pose pose { get { return SteamVR_Actions.xrproj_pose; } }
        /// <summary>
        /// haptics is the only output action; every other property here is an input.
        /// </summary>
        public virtual SteamVR_Action_Vibration haptics { get { return SteamVR_Actions.xrproj_haptics; } }
    }

    /// <summary>
    /// Holds the backing fields and public accessors for the set and its actions, plus the
    /// preinitialization steps that assign those fields and publish them into SteamVR_Input.
    /// </summary>
    public class SteamVR_Actions
    {
        /// <summary>
        /// Assigned once by StartPreInitActionSets. The public xrproj property calls GetCopy on it,
        /// so the property must not be read before that assignment.
        /// </summary>
        static SteamVR_Input_ActionSet_xrproj p_xrproj;
        public static SteamVR_Input_ActionSet_xrproj xrproj { get { return p_xrproj.GetCopy<SteamVR_Input_ActionSet_xrproj>(); } }

        private static void StartPreInitActionSets()
        {
            // Created before the array below, because that array's initializer reads the xrproj
            // property, which calls GetCopy on this field.
            p_xrproj = SteamVR_ActionSet.Create<SteamVR_Input_ActionSet_xrproj>("/actions/xrproj");

            // One set is registered, and the array stores the value returned by the xrproj
            // property rather than the field itself.
            SteamVR_Input.actionSets = new SteamVR_ActionSet[]
            {
                xrproj
            };
        }

        /// <summary>
        /// Each action repeats this pattern: a private field assigned once in PreInitActions, and a
        /// public property named without the p_ prefix that returns GetCopy of that field.
        /// </summary>
        static SteamVR_Action_Boolean p_xrproj_grip_click;
        public static SteamVR_Action_Boolean xrproj_grip_click { get { return p_xrproj_grip_click.GetCopy<SteamVR_Action_Boolean>(); } }

        static SteamVR_Action_Single p_xrproj_grip_axis;
        public static SteamVR_Action_Single xrproj_grip_axis { get { return p_xrproj_grip_axis.GetCopy<SteamVR_Action_Single>(); } }

        static SteamVR_Action_Boolean p_xrproj_action_click;
        public static SteamVR_Action_Boolean xrproj_action_click { get { return p_xrproj_action_click.GetCopy<SteamVR_Action_Boolean>(); } }

        static SteamVR_Action_Single p_xrproj_trigger_axis;
        public static SteamVR_Action_Single xrproj_trigger_axis { get { return p_xrproj_trigger_axis.GetCopy<SteamVR_Action_Single>(); } }

        static SteamVR_Action_Boolean p_xrproj_thumbstick_click;
        public static SteamVR_Action_Boolean xrproj_thumbstick_click { get { return p_xrproj_thumbstick_click.GetCopy<SteamVR_Action_Boolean>(); } }

        static SteamVR_Action_Vector2 p_xrproj_thumbstick_axis;
        public static SteamVR_Action_Vector2 xrproj_thumbstick_axis { get { return p_xrproj_thumbstick_axis.GetCopy<SteamVR_Action_Vector2>(); } }

        static SteamVR_Action_Boolean p_xrproj_trackpad_click;
        public static SteamVR_Action_Boolean xrproj_trackpad_click { get { return p_xrproj_trackpad_click.GetCopy<SteamVR_Action_Boolean>(); } }

        static SteamVR_Action_Vector2 p_xrproj_trackpad_axis;
        public static SteamVR_Action_Vector2 xrproj_trackpad_axis { get { return p_xrproj_trackpad_axis.GetCopy<SteamVR_Action_Vector2>(); } }

        static SteamVR_Action_Boolean p_xrproj_trackpad_touch;
        public static SteamVR_Action_Boolean xrproj_trackpad_touch { get { return p_xrproj_trackpad_touch.GetCopy<SteamVR_Action_Boolean>(); } }

        static SteamVR_Action_Boolean p_xrproj_menu_click;
        public static SteamVR_Action_Boolean xrproj_menu_click { get { return p_xrproj_menu_click.GetCopy<SteamVR_Action_Boolean>(); } }

        static SteamVR_Action_Pose p_xrproj_pose;
        public static SteamVR_Action_Pose xrproj_pose { get { return p_xrproj_pose.GetCopy<SteamVR_Action_Pose>(); } }

        /// <summary>
        /// This is the only action created under an out path, so it appears in actionsOut and
        /// actionsVibration and in none of the in arrays.
        /// </summary>
        static SteamVR_Action_Vibration p_xrproj_haptics;
        public static SteamVR_Action_Vibration xrproj_haptics { get { return p_xrproj_haptics.GetCopy<SteamVR_Action_Vibration>(); } }

        /// <summary>
        /// Fills SteamVR_Input's typed arrays by reading the public properties, so it depends on
        /// PreInitActions having assigned every field. Each array has a fixed size literal. C#
        /// rejects a size that differs from the initializer count, so adding an action means
        /// updating the count and the entries of each array it belongs to.
        /// </summary>
        private static void InitializeActionArrays()
        {
            SteamVR_Input.actions = new SteamVR_Action[12] {
                xrproj_grip_click,
                xrproj_grip_axis,
                xrproj_action_click,
                xrproj_trigger_axis,
                xrproj_thumbstick_click,
                xrproj_thumbstick_axis,
                xrproj_trackpad_click,
                xrproj_trackpad_axis,
                xrproj_trackpad_touch,
                xrproj_menu_click,
                xrproj_pose,
                xrproj_haptics
            };
            // Eleven entries: all actions except haptics.
            SteamVR_Input.actionsIn = new ISteamVR_Action_In[11] {
                xrproj_grip_click,
                xrproj_grip_axis,
                xrproj_action_click,
                xrproj_trigger_axis,
                xrproj_thumbstick_click,
                xrproj_thumbstick_axis,
                xrproj_trackpad_click,
                xrproj_trackpad_axis,
                xrproj_trackpad_touch,
                xrproj_menu_click,
                xrproj_pose
            };
            SteamVR_Input.actionsOut = new ISteamVR_Action_Out[1] {
                xrproj_haptics
            };
            SteamVR_Input.actionsVibration = new SteamVR_Action_Vibration[1] {
                xrproj_haptics
            };
            SteamVR_Input.actionsPose = new SteamVR_Action_Pose[1] {
                xrproj_pose
            };
            // The Boolean, Single and Vector2 arrays together hold 6 + 2 + 2 = 10 actions. These
            // are the same ten listed in actionsNonPoseNonSkeletonIn.
            SteamVR_Input.actionsBoolean = new SteamVR_Action_Boolean[6] {
                xrproj_grip_click,
                xrproj_action_click,
                xrproj_thumbstick_click,
                xrproj_trackpad_click,
                xrproj_trackpad_touch,
                xrproj_menu_click
            };
            SteamVR_Input.actionsSingle = new SteamVR_Action_Single[2] {
                xrproj_grip_axis,
                xrproj_trigger_axis
            };
            SteamVR_Input.actionsVector2 = new SteamVR_Action_Vector2[2] {
                xrproj_thumbstick_axis,
                xrproj_trackpad_axis
            };
            // This set has no Vector3 or skeleton actions, so both arrays are assigned with zero
            // length instead of being left unassigned.
            SteamVR_Input.actionsVector3 = new SteamVR_Action_Vector3[0] {
            };
            SteamVR_Input.actionsSkeleton = new SteamVR_Action_Skeleton[0] {
            };
            // This is actionsIn without pose, giving ten entries; there are no skeleton actions to
            // exclude.
            SteamVR_Input.actionsNonPoseNonSkeletonIn = new ISteamVR_Action_In[10] {
                xrproj_grip_click,
                xrproj_grip_axis,
                xrproj_action_click,
                xrproj_trigger_axis,
                xrproj_thumbstick_click,
                xrproj_thumbstick_axis,
                xrproj_trackpad_click,
                xrproj_trackpad_axis,
                xrproj_trackpad_touch,
                xrproj_menu_click
            };
        }

        /// <summary>
        /// Creates every action from its path. Each path is the set path /actions/xrproj, then in
        /// or out, then the action name.
        /// </summary>
        private static void PreInitActions()
        {
            p_xrproj_grip_click = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/xrproj/in/grip_click");
            p_xrproj_grip_axis = SteamVR_Action.Create<SteamVR_Action_Single>("/actions/xrproj/in/grip_axis");
            p_xrproj_action_click = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/xrproj/in/action_click");
            p_xrproj_trigger_axis = SteamVR_Action.Create<SteamVR_Action_Single>("/actions/xrproj/in/trigger_axis");
            p_xrproj_thumbstick_click = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/xrproj/in/thumbstick_click");
            p_xrproj_thumbstick_axis = SteamVR_Action.Create<SteamVR_Action_Vector2>("/actions/xrproj/in/thumbstick_axis");
            p_xrproj_trackpad_click = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/xrproj/in/trackpad_click");
            p_xrproj_trackpad_axis = SteamVR_Action.Create<SteamVR_Action_Vector2>("/actions/xrproj/in/trackpad_axis");
            p_xrproj_trackpad_touch = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/xrproj/in/trackpad_touch");
            p_xrproj_menu_click = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/xrproj/in/menu_click");
            p_xrproj_pose = SteamVR_Action.Create<SteamVR_Action_Pose>("/actions/xrproj/in/pose");
            p_xrproj_haptics = SteamVR_Action.Create<SteamVR_Action_Vibration>("/actions/xrproj/out/haptics");
        }

        /// <summary>
        /// Each step depends on the one before it: the set exists before the set dictionaries are
        /// built, the actions exist before the arrays read them through GetCopy, and the arrays are
        /// filled before the action dictionaries are built. The sets are finished last.
        /// </summary>
        public static void PreInitialize()
        {
            /* It's important that this call be the first call in PreInitialize(). */ StartPreInitActionSets();

            SteamVR_Input.PreinitializeActionSetDictionaries();

            PreInitActions();

            // Must follow PreInitActions, because every property read in InitializeActionArrays
            // calls GetCopy on a field that PreInitActions assigns.
            InitializeActionArrays();

            SteamVR_Input.PreinitializeActionDictionaries();

            // Runs after both dictionary steps, so the set and all actions have already been
            // created and placed in the arrays.
            SteamVR_Input.PreinitializeFinishActionSets();
        }
    }
}
