// Stand-in for UnityEngine's Animator and AvatarIKGoal (plain, for running the scripts outside Unity).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AvatarIKGoal { LeftHand = 2, RightHand = 3 }

    // Keeps its bool and float parameters and the IK values it is given; no animation is played.
    // Each frame it sends OnAnimatorIK(0) to its object's behaviours.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        readonly Dictionary<AvatarIKGoal, Vector3> _ikPositions = new Dictionary<AvatarIKGoal, Vector3>();
        readonly Dictionary<AvatarIKGoal, Quaternion> _ikRotations = new Dictionary<AvatarIKGoal, Quaternion>();
        readonly Dictionary<AvatarIKGoal, float> _ikPositionWeights = new Dictionary<AvatarIKGoal, float>();
        readonly Dictionary<AvatarIKGoal, float> _ikRotationWeights = new Dictionary<AvatarIKGoal, float>();
        Vector3 _lookAtPosition;
        float _lookAtWeight;

        public void SetBool(string name, bool value) => _bools[name] = value;
        public bool GetBool(string name) => _bools.TryGetValue(name, out bool v) && v;
        public void SetFloat(string name, float value) => _floats[name] = value;
        public float GetFloat(string name) => _floats.TryGetValue(name, out float v) ? v : 0f;

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) => _ikPositions[goal] = goalPosition;
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) => _ikRotations[goal] = goalRotation;
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) => _ikPositionWeights[goal] = value;
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) => _ikRotationWeights[goal] = value;
        public Vector3 GetIKPosition(AvatarIKGoal goal) => _ikPositions.TryGetValue(goal, out Vector3 v) ? v : Vector3.zero;
        public float GetIKPositionWeight(AvatarIKGoal goal) => _ikPositionWeights.TryGetValue(goal, out float v) ? v : 0f;
        public void SetLookAtPosition(Vector3 lookAtPosition) => _lookAtPosition = lookAtPosition;
        public void SetLookAtWeight(float weight) => _lookAtWeight = weight;

        internal override void EngineUpdate()
        {
            EngineHost.SendMessageToBehaviours(gameObject, "OnAnimatorIK", 0);
        }
    }

    // Legacy animation: plain, no clips are played (Play returns at once, isPlaying stays false).
    public class Animation : Behaviour
    {
        public bool isPlaying => false;
        public bool Play() => true;
    }
}
