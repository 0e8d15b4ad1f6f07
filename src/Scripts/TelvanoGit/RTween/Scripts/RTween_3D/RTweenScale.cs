/*
 * Tweens the transform's local scale from From to To as the base class drives it.
 */
using UnityEngine;

namespace Telvano.RTween
{
    public class RTweenScale : RTweenBase
    {
        public Vector3 From;
        public Vector3 To;
        
        Vector3 targetPos;
       
        float preview;


        public override void Init()
        {
            
            if(playOnInit)
            {
                Play();
            }           


        }



        public override void GoTo(float lerpDelta)
        {

            float deltaValue;

            // Same easing as GetEasedDelta(0, 1, lerpDelta): a Custom type reads CustomCurve at
            // lerpDelta, and every other type goes through RMath.EasedLerp.
            if (EasingFunction != EasingType.Custom)
            {
                deltaValue = RMath.EasedLerp(0, 1, lerpDelta, EasingFunction);
            }
            else
            {
                deltaValue = CustomCurve.Evaluate(lerpDelta);
            }

            targetPos = Vector3.Lerp(From, To, deltaValue);



            // GoTo sets the scale directly and leaves the shared delta unchanged, so a later
            // Resume starts from the earlier delta.
            transform.localScale = targetPos;
        }

       

        public override void ExecuteTween(float lerpDelta)
        {
            // Reads the shared delta field, not its parameter; the base class sets both to the
            // same value.
            targetPos = Vector3.Lerp(From, To, delta);                 
            transform.localScale = targetPos;


        }
    }
}
