/*
 * Holds only empty Start and Update methods; the class is not a MonoBehaviour, so Unity never
 * calls them.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class ViveControllerPlayer
    {
        private void Start()
        {

        }

        private void Update()
        {

        }
    }
}
