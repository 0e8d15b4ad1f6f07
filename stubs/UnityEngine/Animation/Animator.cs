// Stand-in for UnityEngine.Animator (Unity engine is not here): keeps its parameters and the name of the state last entered by Play or a trigger; no poses, IK or blending.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

    public enum AvatarIKHint { LeftKnee, RightKnee, LeftElbow, RightElbow }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> s_StateNames = new Dictionary<int, string>();

        Dictionary<string, object> m_Params = new Dictionary<string, object>();
        int m_ParamsOwner;
        float m_RecordStart = -1f;

        // The current state of layer 0: its name, when it was entered (at what normalized time) and its length in seconds.
        internal string m_StateName = "";
        internal float m_StateEnterTime;
        internal float m_StateStartNormalized;
        internal float m_StateLength = 1f;

        public bool applyRootMotion { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public float recorderStartTime { get; private set; } = -1f;
        public float recorderStopTime { get; private set; } = -1f;
        public float playbackTime { get; set; } = -1f;

        // A clone made by Instantiate gets its own copy of the parameters on first use.
        Dictionary<string, object> Params
        {
            get
            {
                if (m_ParamsOwner != GetInstanceID())
                {
                    m_Params = new Dictionary<string, object>(m_Params);
                    m_ParamsOwner = GetInstanceID();
                }
                return m_Params;
            }
        }

        T Get<T>(string name) { return Params.TryGetValue(name, out object v) && v is T t ? t : default; }

        public void SetFloat(string name, float value) { Params[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetInteger(string name, int value) { Params[name] = value; }
        public int GetInteger(string name) { return Get<int>(name); }
        public void SetBool(string name, bool value) { Params[name] = value; }
        public bool GetBool(string name) { return Get<bool>(name); }

        public void SetTrigger(string name)
        {
            Params[name] = true;
            EnterState(name, 0f);
        }

        public void ResetTrigger(string name) { Params.Remove(name); }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { EnterState(stateName, normalizedTime); }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
        {
            if (s_StateNames.TryGetValue(stateNameHash, out string name))
                EnterState(name, normalizedTime);
        }

        internal void EnterState(string name, float normalizedTime)
        {
            s_StateNames[StateHash(name)] = name;
            s_StateNames[StateHash("Base Layer." + name)] = name;
            m_StateName = name;
            m_StateEnterTime = Time.time;
            m_StateStartNormalized = normalizedTime;
        }

        public void Rebind() { EnterState("", 0f); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_StateName, m_StateStartNormalized, m_StateLength);
        }

        public bool IsInTransition(int layerIndex) { return false; }

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return new AnimatorTransitionInfo(); }

        public void StartRecording(int frameCount)
        {
            m_RecordStart = Time.time;
            recorderStartTime = 0f;
            recorderStopTime = -1f;
        }

        public void StopRecording()
        {
            if (m_RecordStart >= 0f)
                recorderStopTime = Time.time - m_RecordStart;
        }

        public void StartPlayback() { }
        public void StopPlayback() { }

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
        public void SetIKHintPosition(AvatarIKHint hint, Vector3 hintPosition) { }
        public void SetIKHintPositionWeight(AvatarIKHint hint, float value) { }
        public void SetLookAtPosition(Vector3 lookAtPosition) { }
        public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f) { }

        // A stable string hash (Unity's own hash values are not reproduced).
        internal static int StateHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char ch in name)
                    h = (h ^ ch) * 16777619;
                return h;
            }
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string m_Name;

        internal AnimatorStateInfo(string name, float normalizedTime, float length)
        {
            m_Name = name ?? "";
            this.normalizedTime = normalizedTime;
            this.length = length;
        }

        public float normalizedTime { get; }
        public float length { get; }
        public int shortNameHash { get { return Animator.StateHash(m_Name ?? ""); } }
        public int fullPathHash { get { return Animator.StateHash("Base Layer." + m_Name); } }

        public bool IsName(string name) { return name == m_Name || name == "Base Layer." + m_Name; }
    }

    public struct AnimatorTransitionInfo
    {
        public int userNameHash { get { return 0; } }
        public float normalizedTime { get { return 0f; } }
    }
}
