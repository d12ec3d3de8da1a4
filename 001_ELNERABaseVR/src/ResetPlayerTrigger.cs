/*
 * Teleports the locally owned player to a reset point once its head has stayed inside any of the
 * listed colliders for longer than the reset timer. Awake subscribes to each collider's enter and
 * exit events. Enter starts a countdown, Update checks it every frame, and exit cancels it.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class ResetPlayerTrigger : MonoBehaviour
    {
        /// <summary>
        /// Seconds the head must stay inside, compared against Time.time.
        /// </summary>
        [SerializeField] private float _resetTimer = 1.5f;

        [SerializeField] private TeleportPoint _resetPoint;

        [SerializeField] private List<BaseUnity.BroadcastCollider> _triggers;

        private bool _isTouching;
        private float _touchTime;

        private PlayerController _touchingPlayer;

        private void Awake()
        {
            foreach (var trigger in _triggers)
            {
                trigger.TriggerEnter += TriggerEnter;
                trigger.TriggerExit += TriggerExit;
            }
        }

        private void Update()
        {
            if (!_isTouching)
                return;
            
            // For example, entering at Time.time 10.0 with a timer of 1.5 teleports on the first
            // frame after 11.5.
            if (Time.time - _touchTime > _resetTimer)
            {
                _touchingPlayer.DoTeleport(_resetPoint.GetPosition(), _resetPoint.GetRotation(), _resetPoint.Mode, 1f);
                _isTouching = false;
                // -1 marks no countdown and is only read while _isTouching is true.
                _touchTime = -1;
                _touchingPlayer = null;
            }
        }

        private void TriggerEnter(Collider other)
        {
            if (VerifyTrigger(other, out var player))
            {
                _isTouching = true;
                _touchTime = Time.time;
                _touchingPlayer = player;
            }
        }

        private void TriggerExit(Collider other)
        {
            // Exit by any owned head cancels the countdown. _touchingPlayer stays set until the
            // next enter overwrites it.
            if (VerifyTrigger(other, out _))
            {
                _isTouching = false;
                _touchTime = -1;
            }
        }

        private bool VerifyTrigger(Collider other, out PlayerController player)
        {
            if (other.MatchTag(Tags.PlayerHead))
            {
                player = other.GetComponentInParent<PlayerController>();
                // Heads of players this instance does not own are ignored, so only the local
                // player is reset.
                return player != null && player.IsOwner;
            }

            player = null;
            return false;
        }
    }
}
