/*
 * Tweens the color of a UI Image from From to To, and takes the Image from the same object when
 * none is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Telvano.RTween
{
    public class RTweenUIImageColor : RTweenBase
    {
        public Color From;
        public Color To;
        public Image Image;

        public override void Init()
        {
            // Play runs before the lookup below; ExecuteTween does nothing while Image is null, so
            // a frame applied before the lookup changes nothing.
            if (playOnInit)
            {
                Play();
            }
            if (Image == null)
            {
                Image = GetComponent<Image>();
            }
        }



        public override void GoTo(float lerpDelta)
        {
            // The lookup is repeated here so that GoTo also works when Init has not run.
            if (Image == null)
                Image = GetComponent<Image>();

            float deltaValue;

            if (EasingFunction != EasingType.Custom)
            {
                deltaValue = RMath.EasedLerp(0, 1, lerpDelta, EasingFunction);
            }
            else
            {
                deltaValue = CustomCurve.Evaluate(lerpDelta);
            }

            // Unlike Animation, GoTo does not store this value in delta.
            ExecuteTween(deltaValue);
        }



        public override void ExecuteTween(float lerpDelta)
        {
            if (Image != null)
            {
                Color targetColor = Color.Lerp(From, To, lerpDelta);
                Image.color = targetColor;
            }

        }
    }
}
