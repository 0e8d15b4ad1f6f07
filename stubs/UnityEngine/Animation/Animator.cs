// Stand-in for UnityEngine.Animator (Unity engine is not here): keeps its parameters; with a controller resource (runtimeAnimatorController) a trigger or Play
// enters the listed state of that name and runs its StateMachineBehaviours (enter, update each frame, exit) and float curves over its length, and sends its
// animation events to its object as the state's time passes them; no poses, IK or blending.
using System;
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

        // The current state of layer 0: its name, the seconds run in it (from its start offset) and its length in seconds.
        internal string m_StateName = "";
        internal float m_StateTime;
        internal float m_StateLength = 1f;
        AnimatorState m_State;
        List<StateMachineBehaviour> m_Behaviours = new List<StateMachineBehaviour>();
        bool m_Playback;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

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

        // A trigger naming a listed state enters it (and is used up); other triggers stay set.
        public void SetTrigger(string name)
        {
            Params[name] = true;
            if (runtimeAnimatorController == null)
                EnterState(name, 0f);
            else if (runtimeAnimatorController.Find(name) != null)
            {
                Params.Remove(name);
                EnterState(name, 0f);
            }
        }

        public void ResetTrigger(string name) { Params.Remove(name); }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { EnterState(stateName, normalizedTime); }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
        {
            if (runtimeAnimatorController != null)
                foreach (AnimatorState s in runtimeAnimatorController.States)
                    Register(s.Name);
            if (s_StateNames.TryGetValue(stateNameHash, out string name))
                EnterState(name, normalizedTime);
        }

        static void Register(string name)
        {
            s_StateNames[StateHash(name)] = name;
            s_StateNames[StateHash("Base Layer." + name)] = name;
        }

        // With a controller only its listed states are entered: the current state's behaviours exit, the new state's enter.
        internal void EnterState(string name, float normalizedTime)
        {
            AnimatorState state = runtimeAnimatorController?.Find(name);
            if (runtimeAnimatorController != null && state == null && name != "")
                return;
            ExitState();
            Register(name);
            m_StateName = state?.Name ?? name;
            m_State = state;
            m_StateLength = state != null && state.Length > 0f ? state.Length : 1f;
            m_StateTime = normalizedTime * m_StateLength;
            if (state == null)
                return;
            m_Behaviours = new List<StateMachineBehaviour>();
            foreach (string type in state.Behaviours)
                m_Behaviours.Add(ScriptableObject.CreateInstance(ViewLoader.FindType(type) ?? throw new InvalidOperationException("StateMachineBehaviour type not found: " + type)) as StateMachineBehaviour);
            ApplyCurves();
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour b in m_Behaviours.ToArray())
            {
                Run(() => b.OnStateMachineEnter(this, info.fullPathHash));
                Run(() => b.OnStateEnter(this, info, 0));
            }
        }

        void ExitState()
        {
            if (m_State == null)
                return;
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            List<StateMachineBehaviour> behaviours = m_Behaviours;
            m_State = null;
            m_Behaviours = new List<StateMachineBehaviour>();
            foreach (StateMachineBehaviour b in behaviours)
            {
                Run(() => b.OnStateExit(this, info, 0));
                Run(() => b.OnStateMachineExit(this, info.fullPathHash));
                Run(() => b.OnStateMachineExit(this, info.fullPathHash, default));
            }
        }

        // As Unity does, an exception in a behaviour is logged and the animator goes on.
        static void Run(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        void ApplyCurves()
        {
            float t = m_StateTime / m_StateLength;
            if (m_State.Loop || m_State.Length <= 0f)
                t -= (float)Math.Floor(t);
            foreach (AnimatorCurve curve in m_State.Curves)
                Params[curve.Parameter] = curve.Evaluate(t);
        }

        // Each frame (scaled time; unscaled in UnscaledTime mode) the state runs on, sending the events its time passed (SendMessage to the
        // animator's object); at the end of its length it exits to the default state.
        internal override void EngineUpdate()
        {
            if (m_State == null || m_Playback)
                return;
            float from = m_StateTime;
            m_StateTime += updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            foreach (AnimatorEvent e in m_State.Events)
                if (e.Time >= from && e.Time < m_StateTime)
                    gameObject.SendMessage(e.Method);
            if (!m_State.Loop && m_State.Length > 0f && m_StateTime >= m_State.Length)
            {
                AnimatorState ended = m_State;
                ExitState();
                if (m_State == null && ended.Name != runtimeAnimatorController.DefaultState)
                    EnterState(runtimeAnimatorController.DefaultState, 0f);
                return;
            }
            ApplyCurves();
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour b in m_Behaviours.ToArray())
                Run(() => b.OnStateUpdate(this, info, 0));
        }

        // A new or cloned animator starts in the controller's default state with its own behaviours.
        internal override void EngineAwake()
        {
            m_State = null;
            if (runtimeAnimatorController != null)
                EnterState(runtimeAnimatorController.DefaultState, 0f);
        }

        public void Rebind() { EnterState(runtimeAnimatorController?.DefaultState ?? "", 0f); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_StateName, m_StateTime / m_StateLength, m_StateLength);
        }

        public bool IsInTransition(int layerIndex) { return false; }

        // No state blends into another here, so there is never a next state.
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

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

        // While a recording plays back the state machine does not run.
        public void StartPlayback() { m_Playback = true; }
        public void StopPlayback() { m_Playback = false; }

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
        public int fullPathHash { get { return Animator.StateHash("Base Layer." + m_Name); } }
    }
}
