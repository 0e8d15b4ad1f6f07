// Stand-in for UnityEngine.RuntimeAnimatorController (Unity engine is not here): a small JSON resource listing each state's name,
// length in seconds (0 or Loop: it stays until another state is entered), StateMachineBehaviour type names, the float curves
// (parameter name, [normalized time, value] keys) that drive animator parameters while the state runs, and its animation events
// (a time in seconds in the state and the method name sent to the animator's object).
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : ScriptableObject
    {
        public string DefaultState = "";
        public List<AnimatorState> States = new List<AnimatorState>();

        internal AnimatorState Find(string name)
        {
            return States.Find(s => s.Name == name || "Base Layer." + s.Name == name);
        }
    }

    public class AnimatorState
    {
        public string Name;
        public float Length;
        public bool Loop;
        public List<string> Behaviours = new List<string>();
        public List<AnimatorCurve> Curves = new List<AnimatorCurve>();
        public List<AnimatorEvent> Events = new List<AnimatorEvent>();
    }

    public class AnimatorEvent
    {
        public float Time;
        public string Method;
    }

    public class AnimatorCurve
    {
        public string Parameter;
        public float[][] Keys;

        // Linear between keys, held outside them.
        internal float Evaluate(float t)
        {
            if (Keys.Length == 0)
                return 0f;
            if (t <= Keys[0][0])
                return Keys[0][1];
            for (int i = 1; i < Keys.Length; i++)
                if (t <= Keys[i][0])
                    return Mathf.Lerp(Keys[i - 1][1], Keys[i][1], (t - Keys[i - 1][0]) / Mathf.Max(Keys[i][0] - Keys[i - 1][0], 1e-6f));
            return Keys[Keys.Length - 1][1];
        }
    }
}
