/*
 * Tweens a color-valued shader property of a material between From and To, while the base class
 * supplies timing and easing.
 */
using UnityEngine;

namespace Telvano.RTween
{
    public class RTweenMaterialParam : RTweenBase
    {
        public string PropertyName = "_TintColor";
        public Color From;
        public Color To;

        public Material material;

        public override void Init()
        {
            if (material == null)
            {
                // Renderer.material gives this renderer its own material instance, so the tween
                // does not change other objects that share the material.
                material = GetComponent<Renderer>().material;
            }
            if (playOnInit)
            {
                Play();
            }
        }



        public override void GoTo(float lerpDelta)
        {


            float deltaValue;

            deltaValue = GetEasedDelta(0, 1, lerpDelta);

            Color customColor = Color.Lerp(From, To, deltaValue);
            // The Color is passed as a Vector4 through Unity's implicit conversion.
            material.SetVector(PropertyName, customColor);
        }



        public override void ExecuteTween(float lerpDelta)
        {

            // Reads the shared delta field, which the base class sets to this same eased value
            // just before calling ExecuteTween.
            Color playingColor = Color.Lerp(From, To, delta);
            material.SetVector(PropertyName, playingColor);
        }
    }
}
