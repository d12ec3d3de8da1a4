/*
 * Turns a BoxCollider into a trigger volume that tracks the colliders inside it and checks
 * registered TriggerConditions against them. Callers register a condition with optional begin and
 * end callbacks and get back a string id. A coroutine started on enable re-checks every condition
 * about ten times a second, and each TriggerConditionInstance fires its callbacks when the result
 * flips. Removals requested during a pass are queued and applied when that pass finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ELNERA.BaseUnity;

namespace ELNERA.XRProjBase
{
    [RequireComponent(typeof(BoxCollider))]
    [LibraryId("Trigger")]
    [DefaultFolder("Trigger")]
    public class TriggerObject : LibraryObject
    {
        private readonly Dictionary<string, TriggerConditionInstance> _conditions =
            new Dictionary<string, TriggerConditionInstance>();

        /// <summary>
        /// Filled and emptied by Unity trigger enter and exit events; stale entries are pruned at
        /// the start of each check pass.
        /// </summary>
        private readonly List<Collider> _colliders = new List<Collider>();
        private readonly List<string> _toRemoveAfterIteration = new List<string>();
        /// <summary>
        /// Starts true, so a removal requested before the first check pass completes is queued
        /// instead of applied directly.
        /// </summary>
        private bool _iterating = true;
        private BoxCollider _collider;
        /// <summary>
        /// The BoxCollider is looked up and cached on first use.
        /// </summary>
        public BoxCollider Collider => _collider.IsRefNull() ? _collider = GetComponent<BoxCollider>() : _collider;

        /// <summary>
        /// Center of the box, and it is in Local Space!
        /// </summary>
        [SerializeProperty]
        public Vector3 Center
        {
            get => Collider.center;
            set => Collider.center = value;
        }

        /// <summary>
        /// X, Y, Z axis size of the box! It is in Local Space!
        /// </summary>
        [SerializeProperty]
        public Vector3 Size
        {
            get => Collider.size;
            set => Collider.size = value;
        }

        private void Awake()
        {
            // As a trigger, the box reports overlaps through OnTriggerEnter and OnTriggerExit
            // instead of blocking movement.
            Collider.isTrigger = true;
        }

        private void OnEnable()
        {
            StartCoroutine(CheckConditions());
        }

        private void OnTriggerEnter(Collider other)
        {
            // A collider that enters twice is added twice, and each exit removes only one copy.
            _colliders.Add(other);
        }

        private void OnTriggerExit(Collider other)
        {
            _colliders.Remove(other);
        }

        public string RegisterCondition(TriggerCondition condition, Action onBegin = null, Action onEnd = null)
        {
            var id = GuidUtils.NewGuid();
            var instance = new TriggerConditionInstance(condition, onBegin, onEnd);
            _conditions.Add(id, instance);
            return id;
        }

        public void RemoveCondition(string id)
        {
            // Outside a check pass, the entry is removed at once. During a pass it is queued,
            // because the dictionary is being enumerated.
            if (!_iterating)
            {
                _conditions.TryRemove(id);
                return;
            }

            _toRemoveAfterIteration.Add(id);
        }

        public bool IsConditionMet(string id)
        {
            // Unknown ids report false instead of throwing.
            return _conditions.TryGetValue(id, out var condition) && condition.IsMet;
        }

        private IEnumerator CheckConditions()
        {
            // The loop condition is checked once per pass; OnEnable starts a fresh coroutine each
            // time the component is enabled.
            while (enabled)
            {
                // Iteration
                _iterating = true;

                #region Cleanup colliders list

                for (var i = 0; i < _colliders.Count; i++)
                {
                    if (_colliders[i] == null
                        || !_colliders[i].enabled
                        || !_colliders[i].gameObject.activeInHierarchy)
                    {
                        _colliders.RemoveAt(i);
                        // Stepping back keeps the index on the element that moved into the removed
                        // slot.
                        i--;
                    }
                }

                #endregion

                #region Verify all conditions

                foreach (var condition in _conditions.Values)
                {
                    // Assigning IsMet fires OnBegin or OnEnd only when the result differs from the
                    // previous pass.
                    condition.IsMet = Verify(condition.Condition);
                }

                // Queued removals are applied before _iterating is cleared, so removals requested
                // by callbacks during this pass take effect here.
                OnFinishIteration();
                _iterating = false;

                #endregion

                // Checks run every 0.1 seconds of scaled game time, not every frame.
                yield return new WaitForSeconds(0.1f);
            }
        }


        private void OnFinishIteration()
        {
            foreach (var id in _toRemoveAfterIteration)
            {
                _conditions.Remove(id);
            }

            _toRemoveAfterIteration.Clear();
        }

        private bool Verify(TriggerCondition condition)
        {
            // Every mode other than Object is treated as a player check by tag.
            if (condition.Mode != TriggerMode.Object)
                return VerifyPlayer(condition);
            return VerifyObject(condition);
        }

        public bool VerifyPlayer(TriggerCondition condition)
        {
            var contextVerification = condition.Mode;
            // The mode's enum name is used as the tag, so HEAD mode looks for colliders matching
            // the tag "HEAD".
            var tag = contextVerification.ToString();
            for (var i = 0; i < _colliders.Count; i++)
            {
                var col = _colliders[i];
                if (!col.MatchTag(tag)) continue;

                // Only a HEAD condition with MustLook and a set Target needs a gaze test. The
                // first tag-matching collider decides the result, and it is treated as the eye.
                var targetVerification = contextVerification == TriggerMode.HEAD && condition.MustLook &&
                                         condition.Target != null;

                if (targetVerification)
                {
                    var eye = col.transform;
                    var target = condition.Target.transform;

                    return CheckPlayerIsLookingTo(eye, target, 30);
                }

                // In every other case, one matching collider is enough.
                return true;
            }

            return false;
        }

        private bool CheckPlayerIsLookingTo(Transform eye, Transform target, float angle)
        {
            var dir = target.position - eye.position;
            // Vector3.Angle returns 0 to 180 degrees. A target 20 degrees off the eye's forward
            // passes the 30-degree check, while one at 45 degrees fails.
            var difAngle = Vector3.Angle(dir, eye.forward);
            return difAngle <= angle;
        }

        public bool VerifyObject(TriggerCondition condition)
        {
            var target = condition.Target;

            // Object mode needs a Target; without one, the condition is never met.
            if (target == null)
                return false;

            var transform = target.transform;

            foreach (var collider in _colliders)
            {
                // IsChildOf is also true for the target's own transform, so a collider on the
                // target or on any of its descendants counts.
                if (collider.transform.IsChildOf(transform))
                    return true;
            }

            return false;
        }
    }
}
