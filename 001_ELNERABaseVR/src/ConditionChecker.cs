/*
 * Defines the condition contract, a Check polled for whether a condition holds now, and a
 * MonoBehaviour base whose Create helper adds the requested checker type to a new GameObject named
 * Checker.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
    public interface IConditionChecker
    {
        public abstract bool Check();
    }
    
    public abstract class ConditionChecker : MonoBehaviour, IConditionChecker
    {
        public abstract bool Check();
        
        public static T Create<T>() where T : ConditionChecker
        {
            var checkerGameObject = new GameObject("Checker");
            return checkerGameObject.AddComponent<T>();
        }
    }
}
