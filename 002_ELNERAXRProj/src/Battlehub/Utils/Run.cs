/*
 * Drives time-based tweens from one scene object: callers register animation infos, and each frame
 * Update first spends an info's Delay, then advances its T by the frame time. An info is dropped
 * once T reaches its Duration. The static Instance is only set when Awake runs, so it stays null
 * until a Run object exists. The three info classes differ only in how they blend a start and end
 * value: quaternion lerp, vector slerp or vector lerp.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


namespace Battlehub.Utils
{
    [ExecuteInEditMode]
    public class Run : MonoBehaviour
    {
        private static Run m_instance;
        public static Run Instance
        {
            get { return m_instance; }
        }

        private List<IAnimationInfo> m_animations;

        /// <summary>
        /// Registering an info already in the list is ignored, so it is never advanced twice per
        /// frame.
        /// </summary>
        public void Animation(IAnimationInfo animation)
        {
            if (m_animations.Contains(animation))
            {
                return;
            }
            m_animations.Add(animation);
        }

        public void Remove(IAnimationInfo animation)
        {
            m_animations.Remove(animation);
        }

        private void Awake()
        {
            m_instance = this;
            m_animations = new List<IAnimationInfo>();
        }

        private void Update()
        {
            for (int i = 0; i < m_animations.Count; ++i)
            {
                IAnimationInfo anim = m_animations[i];

                // Delay and T do not both advance in one frame; the frame that brings Delay to
                // zero or below adds nothing to T.
                if (anim.Delay > 0)
                    anim.Delay -= Time.deltaTime;
                else
                    anim.T += Time.deltaTime;

                // Stepping the index back after RemoveAt keeps the item that slid into this slot
                // from being skipped.
                if (anim.T >= anim.Duration)
                {
                    m_animations.RemoveAt(i);
                    --i;
                }
            }
        }
    }

    public class QuaternionAnimationInfo : AnimationInfo<object, Quaternion>
    {
        public QuaternionAnimationInfo(Quaternion from, Quaternion to, float duration, Func<float, float> easingFunction, AnimationCallback<object, Quaternion> callback, object target = null)
            : base(from, to, duration, easingFunction, callback, target)
        {
        }

        protected override Quaternion Lerp(Quaternion from, Quaternion to, float t)
        {
            return Quaternion.Lerp(from, to, t);
        }
    }

    public class Vector3SlerpAnimationInfo : AnimationInfo<object, Vector3>
    {
        public Vector3SlerpAnimationInfo(Vector3 from, Vector3 to, float duration, Func<float, float> easingFunction, AnimationCallback<object, Vector3> callback, object target = null)
            : base(from, to, duration, easingFunction, callback, target)
        {
        }

        protected override Vector3 Lerp(Vector3 from, Vector3 to, float t)
        {
            return Vector3.Slerp(from, to, t);
        }
    }

    public class Vector3AnimationInfo : AnimationInfo<object, Vector3>
    {
        public Vector3AnimationInfo(Vector3 from, Vector3 to, float duration, Func<float, float> easingFunction, AnimationCallback<object, Vector3> callback, object target = null)
            : base(from, to, duration, easingFunction, callback, target)
        {
        }

        protected override Vector3 Lerp(Vector3 from, Vector3 to, float t)
        {
            return Vector3.Lerp(from, to, t);
        }
    }
}
