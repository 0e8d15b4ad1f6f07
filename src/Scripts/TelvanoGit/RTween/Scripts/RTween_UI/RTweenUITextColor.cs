/*
 * Tweens the color of a UI Text component on the same object from From to To.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Telvano.RTween
{
    [RequireComponent(typeof(RectTransform))]
    public class RTweenUITextColor : RTweenBase
    {
        public Color From;
        public Color To;

        [HideInInspector] public Text text;
        private Color color;



        public override void Init()
        {
            // The Text must be on this object; the attribute requires only a RectTransform.
            text = GetComponent<Text>();
            if (playOnInit)
            {
                Play();
            }
        }



        public override void GoTo(float lerpDelta)
        {

            // The eased value is kept in delta, so a later Resume continues from this color.
            delta = GetEasedDelta(0, 1, lerpDelta);

            ExecuteTween(delta);
        }



        public override void ExecuteTween(float lerpDelta)
        {
            color = Color.Lerp(From, To, lerpDelta);
            text.color = color;
        }

    }
}
