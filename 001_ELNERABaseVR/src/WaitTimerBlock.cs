/*
 * A code block whose execution only waits the configured number of seconds through a UniTask delay
 * before completing.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace ELNERA.BaseVR
{
    [AddComponentMenu("ELNERA/CodeBlock/WaitTimerBlock")]
    public class WaitTimerBlock : CodeBlock
    {
        [SerializeField] private float _seconds = 1;
        
        public override async UniTask ExecuteAsync()
        {
            await UniTask.Delay(TimeSpan.FromSeconds(_seconds));
        }
    }
}
