/*
 * Moves a UI element in world space between two points. Each point is either a fixed vector or the
 * live world position of a reference object, as its flag selects.
 */
using UnityEngine;

namespace Telvano.RTween
{
    [RequireComponent(typeof(RectTransform))]
    public class RTweenUIPositionReference : RTweenBase
    {
        public Vector3 From;
        public Vector3 To;
        public GameObject FromReference;
        public GameObject ToReference;
        public bool UseReferenceFrom;
        public bool UseReferenceTo;


        private Vector3 targetPos;
        private Vector3 initPos;
        [HideInInspector] public RectTransform rectTransform;



        public override void Init()
        {
            rectTransform = GetComponent<RectTransform>();
            if (playOnInit)
            {
                Play();
            }
        }



        public override void GoTo(float lerpDelta)
        {

            delta = GetEasedDelta(0, 1, lerpDelta);

            ExecuteTween(delta);
        }



        public override void ExecuteTween(float lerpDelta)
        {


            // References are read every frame, so a moving reference is followed during the tween;
            // each flag that is set needs its reference object assigned.
            targetPos = Vector3.Lerp(UseReferenceFrom ? FromReference.transform.position : From, UseReferenceTo ? ToReference.transform.position : To, lerpDelta);
            // Writes the world position, whereas RTweenUIPosition sets the anchored position.
            rectTransform.position = targetPos;

        }
    }
}
