/*
 * Moves the transform between From and To as the base class drives the tween. With Relative set,
 * Init converts both points once from offsets around the object into world points, using the
 * transform as it is at that moment.
 */
using UnityEngine;

namespace Telvano.RTween
{
    public class RTweenPosition : RTweenBase
    {
        public Vector3 From;
        public Vector3 To;

        private Vector3 targetPos;
        private Vector3 initPos;
        private bool relativeApplied;
        public bool IsLocal;
        public bool Relative = true;

        public override void Init()
        {


            // relativeApplied stops a second Init, from OnEnable or a sequence load, from
            // converting the already converted points again.
            if (Relative && !relativeApplied)
            {
                relativeApplied = true;
                To = RMath.TransformPointUnscaled(this.transform, To);
                From = RMath.TransformPointUnscaled(this.transform, From);

            }

            if (playOnInit)
            {
                Play();
            }



        }



        public override void GoTo(float lerpDelta)
        {
            float deltaValue = GetEasedDelta(0, 1, lerpDelta);
            targetPos = Vector3.Lerp(From, To, deltaValue);

            // GoTo always writes the world position, whatever IsLocal is.
            transform.position = targetPos;
        }




        public override void ExecuteTween(float lerpDelta)
        {
            // The value is already eased by the base class, so it is used directly as the lerp
            // factor.
            targetPos = Vector3.Lerp(From, To, lerpDelta);
            if (!IsLocal)
                transform.position = targetPos;
            else
                transform.localPosition = targetPos;
        }
    }
}
