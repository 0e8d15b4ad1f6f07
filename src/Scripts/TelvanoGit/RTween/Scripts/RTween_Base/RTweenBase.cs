/*
 * Base component for the tweens: each subclass applies a 0 to 1 value to one property in
 * ExecuteTween, and this class drives that value over time. Play and Resume stop any coroutine
 * running on the component and start Animation. Each frame, Animation advances a linear progress
 * by frame time over duration and eases it between the current delta and the target end. It stores
 * the result in delta and passes it to ExecuteTween. At the end it fires OnEndReached or OnBegin,
 * snaps to the end value and, if loop is set, starts the next leg. Init runs on enable when
 * StartIsInit is set, and again on each SequenceLoaded event.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Telvano.RTween
{
    public abstract class RTweenBase : MonoBehaviour
    {
        #region Vars
#pragma warning disable
        #region Events
        [SerializeField]
        [Tooltip("Event fires every time delta reach 0")]
        RTweenEvent m_OnBegin = new RTweenEvent();
        [SerializeField]
        [Tooltip("Event fires every time delta reach 1")]
        RTweenEvent m_OnEndReached = new RTweenEvent();

        public RTweenEvent OnBegin
        {
            get { return m_OnBegin; }
            set { m_OnBegin = value; }
        }
        public RTweenEvent OnEndReached
        {
            get { return m_OnEndReached; }
            set { m_OnEndReached = value; }
        }
        [System.Serializable]
        public class RTweenEvent : UnityEvent
        {
        }
        #endregion //Events

        [Tooltip("Delay antes de ejecutar el Tween")]
        public float Delay;
        [Tooltip("Duracion del tween")]
        public float Duration = 1;
        [Tooltip("Valor inicial del tween, por si queremos empezar en un punto distinto al inicial")]
        [Range(0, 1)]
        public float InitDelta;
        [Tooltip("En cuanto se inicializa se reproduce")]
        public bool playOnInit = true;
        [Tooltip("Cuando se llama a OnEnable, se inicializa el tween")]
        public bool StartIsInit;
        [Tooltip("Reproducir en bucle")]
        public bool loop;
        public LoopMode loopMode;
        [Tooltip("Time Mode")]
        public TimeMode timeMode;
        [Tooltip("Tipo de Easing a usar")]
        public EasingType EasingFunction;
        [HideInInspector]
        public AnimationCurve CustomCurve;
        /// <summary>
        /// Current eased value of the tween; Animation starts each leg from it, Resume derives the
        /// remaining time from it, and some subclasses read it in ExecuteTween.
        /// </summary>
        [HideInInspector]
        public float delta;
        [HideInInspector]
        public bool isPlaying;
        /// <summary>
        /// Direction of the current or last leg; Resume keeps it and Yoyo flips it.
        /// </summary>
        [HideInInspector]
        public bool reversing;
        /// <summary>
        /// False only from Play until the first frame of a leg; while it is false, Animation starts
        /// progress at InitDelta instead of 0, so InitDelta affects only the first leg after Play.
        /// </summary>
        [HideInInspector]
        public bool firstLoop;

        [HideInInspector]
        public bool isInitialized;

#pragma warning restore
        #endregion

        private void OnEnable()
        {
            if(StartIsInit)
            {
                Init();
            }
            // Also re-initialises the tween whenever a sequence is loaded; OnDisable removes this
            // subscription.
            SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceLoaded,Init, true);
        }
        private void OnDisable()
        {
            SCEvents.Unsubscribe(SCEvents.SCEventTypes.SequenceLoaded, Init);
        }
      
        public abstract void Init();
        public abstract void ExecuteTween(float lerpDelta);

        public abstract void GoTo(float delta);


        public void Play(bool reverse = false)
        {
            // StopAllCoroutines cancels any earlier leg, including a pending delay or loop
            // restart, before the new one starts.
            StopAllCoroutines();
            firstLoop = false;
            // Animation takes delta as its starting value, so a reversed Play runs from 1 down to
            // 0.
            delta = reverse ? 1 : 0;
            StartCoroutine(Animation(Duration, reverse, Delay));
        }

        public void Resume()
        {
            StopAllCoroutines();
            firstLoop = true;
            float progress;

            // Remaining share of the leg: moving forward from delta 0.25 with Duration 2 leaves
            // 0.75, so the rest runs in 1.5 s. delta is the eased value, so this is eased
            // progress, not elapsed time.
            if (!reversing)
                progress = 1 - delta;
            else
                progress = delta;
            float timeDelta = Duration * progress;

            // No delay is passed, so a resumed leg starts moving at once from the current delta.
            StartCoroutine(Animation(timeDelta, reversing));

        }

        public void Stop()
        {
            StopAllCoroutines();

            // delta and reversing are left as they are so that Resume can continue.
            isPlaying = false;

        }

        public float GetEasedDelta(float lerpFrom, float lerpTo, float t)
        {
            float returnValue = 0;
            // With Custom, the curve value at t is returned as is and the from and to range is not
            // applied.
            if (EasingFunction != EasingType.Custom)
            {
                returnValue = RMath.EasedLerp(lerpFrom, lerpTo, t, EasingFunction);
            }
            else
            {
                returnValue = CustomCurve.Evaluate(t);
            }

            return returnValue;
        }

        private IEnumerator Animation(float duration, bool reverse = false, float delay = 0)
        {

            // The delay applies only to forward legs, so Yoyo return legs start at once.
            if (delay > 0 && !reverse)
                yield return new WaitForSecondsRealtime(delay);

            reversing = reverse;

            float lerpDelta = 0;

            float lerpTo = 1;
            float lerpFrom = delta;

            if (reversing)
                lerpTo = 0;

            isPlaying = true;
            if (!firstLoop)
            {
                lerpDelta = InitDelta;
            }

            // Progress grows by frame time over duration each frame; at 60 fps a 2 s leg takes
            // about 120 frames.
            while (lerpDelta < 1)
            {
                firstLoop = true;
                float deltaValue = GetEasedDelta(lerpFrom, lerpTo, lerpDelta);
                delta = deltaValue;
                ExecuteTween(deltaValue);
                lerpDelta += UpdateTime_Internal(duration);

                yield return 1;
            }


            // The event depends on which end was reached: 1 fires OnEndReached and 0 fires
            // OnBegin.
            if (Mathf.Approximately(lerpTo, 1))
                OnEndReached.Invoke();
            else if (Mathf.Approximately(lerpTo, 0))
                OnBegin.Invoke();

            isPlaying = false;
            // The last frame's progress was below 1, so the value is snapped to the exact end and
            // applied once more.
            delta = lerpTo;
            ExecuteTween(delta);



            if (loop)
            {
                switch (loopMode)
                {
                    case (LoopMode.Loop):
                        // Loop restarts forward from 0; firstLoop was set true during this leg's
                        // frames, so the new leg starts at progress 0, not at InitDelta.
                        delta = 0;
                        StartCoroutine(Animation(Duration, false, Delay));
                        break;
                    case (LoopMode.Yoyo):
                        // Yoyo flips direction and starts the next leg from the end value just
                        // reached.
                        StartCoroutine(Animation(Duration, !reversing, Delay));
                        break;
                }
            }


        }

        private float UpdateTime_Internal(float duration)
        {
            float ret = 0;

            if (timeMode == TimeMode.UnscaledTime)
            {
                // Unscaled time ignores Time.timeScale, so such tweens keep running while the time
                // scale is zero.
                ret = (Time.unscaledDeltaTime / duration);
            }
            else
            {
                ret = (Time.deltaTime / duration);
            }

            return ret;
        }
    }
}
