/*
 * Sets the transform's rotation by spherical interpolation between two Euler-angle rotations, in
 * local or world space as isLocal selects.
 */
using UnityEngine;

namespace Telvano.RTween
{
    public class RTweenRotationQuaternion : RTweenBase
    {
        public Vector3 From;
        public Vector3 To;

        [HideInInspector] public Quaternion initRot;
        private Quaternion targetRot;
        public bool isLocal = true;





        public override void Init()
        {

            initRot = transform.rotation;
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
            // Uses the shared eased delta. Euler inputs that describe the same orientation, such
            // as (0,0,0) and (0,360,0), give no visible turn.
            targetRot = Quaternion.Slerp(Quaternion.Euler(From), Quaternion.Euler(To), delta);


            // The result is an absolute rotation, not an offset from initRot.
            if (isLocal)
                transform.localRotation = targetRot;
            else
                transform.rotation = targetRot;


        }
    }
}
