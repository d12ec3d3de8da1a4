using System.Collections.Generic;
using ELNERA.BaseUnity;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Lends animation players to scene objects that play an animation of their own (triggers,
    /// player tools), who find it as the scene's single instance. Players are created as children of the
    /// pool, injected, and reused once given back.
    /// </summary>
    public class AnimationPlayerPool : SingletonBehaviour<AnimationPlayerPool>
    {
        [Inject]
        private IInstantiator _instantiator;

        private readonly Stack<AnimationPlayer> _free = new Stack<AnimationPlayer>();

        public AnimationPlayer Get()
        {
            if (_free.Count > 0)
            {
                return _free.Pop();
            }

            var holder = new GameObject(nameof(AnimationPlayer));
            holder.transform.SetParent(transform);
            return (AnimationPlayer)_instantiator.InstantiateComponent(typeof(AnimationPlayer), holder);
        }

        /// <summary>
        /// A player with the clip open, looping or not.
        /// </summary>
        public AnimationPlayer Get(XRAnimation clip, bool loop)
        {
            var player = Get();
            player.Open(clip);
            player.Loop = loop;
            return player;
        }

        /// <summary>
        /// Stops and closes the player before taking it back.
        /// </summary>
        public void Dispose(AnimationPlayer player)
        {
            if (player == null)
            {
                return;
            }

            player.Stop();
            player.Close();
            player.Loop = false;
            _free.Push(player);
        }
    }
}
