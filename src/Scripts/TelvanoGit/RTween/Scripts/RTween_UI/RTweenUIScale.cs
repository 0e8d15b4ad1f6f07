/*
 * Tweens a UI element's local scale between From and To.
 */
using UnityEngine;

namespace Telvano.RTween
{
    [RequireComponent(typeof(RectTransform))]
    public class RTweenUIScale : RTweenBase
    {
        public Vector3 From;
        public Vector3 To;

        [HideInInspector] public RectTransform rectTransform;
        Vector3 deltaScale;

        public override void Init()
        {
            rectTransform = GetComponent<RectTransform>();
            // Applies the eased start value right away, so the element does not keep its earlier
            // scale while Delay runs.
            GoTo(0);
            if (playOnInit)
            {
                Play();
            }
        }



        public override void GoTo(float lerpDelta)
        {

            // Play resets delta to 0 or 1, so the value stored here matters only for Resume.
            delta = GetEasedDelta(0, 1, lerpDelta);

            ExecuteTween(delta);
        }



        public override void ExecuteTween(float lerpDelta)
        {
            deltaScale = Vector3.Lerp(From, To, lerpDelta);
            rectTransform.localScale = deltaScale;

        }
    }
}
