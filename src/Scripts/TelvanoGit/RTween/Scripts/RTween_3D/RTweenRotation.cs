/*
 * Rotates the transform about Axis by an angle tweened from From to To in degrees, on top of the
 * rotation captured at Init.
 */
using UnityEngine;

namespace Telvano.RTween
{
    public class RTweenRotation : RTweenBase
    {
        public float From;
        public float To;
        public Vector3 Axis;
        [HideInInspector] public Quaternion initRot;
        private float targetRot;




        public override void Init()
        {

            // Undoing the angle last applied by the tween stops repeated Init calls from stacking
            // it into the base rotation; on the first Init targetRot is 0, so initRot is the
            // current rotation.
            initRot = transform.rotation * Quaternion.Inverse(Quaternion.AngleAxis(targetRot, Axis));
            if (playOnInit)
            {
                Play();
            }


        }



        public override void GoTo(float lerpDelta)
        {

        }



        public override void ExecuteTween(float lerpDelta)
        {
            targetRot = Mathf.Lerp(From, To, lerpDelta);

            // E.g. From 0, To 90 and an eased value of 0.5 give 45 degrees about Axis, applied
            // after initRot.
            transform.rotation = initRot * Quaternion.AngleAxis(targetRot, Axis);

        }
    }
}
