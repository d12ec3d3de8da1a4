/*
 * Serializable pose snapshot holding position and rotation plus linear and angular velocity, all
 * filled by one constructor. As a mutable struct, each copy changes independently.
 */
using System;
using UnityEngine;

namespace ELNERA.BaseVR {
    [Serializable]
    public struct PoseState {
        public Vector3 Position;
        public Quaternion Rotation;

        public Vector3 Velocity;
        public Vector3 AngularVelocity;

        public PoseState(Vector3 position, Quaternion rotation, Vector3 velocity, Vector3 angularVelocity) {
            this.Position = position;
            this.Rotation = rotation;

            this.Velocity = velocity;
            this.AngularVelocity = angularVelocity;
        }
    }
}
