using System;

namespace Telvano.CharacterCustomization
{
    // One item worn by the character: its id, the variant and the colour chosen (-1 is the variant's own colour).
    [Serializable]
    public class EquippedVariant
    {
        public string Id;
        public int Variant;
        public int Color = -1;

        public EquippedVariant()
        {
        }

        public EquippedVariant(string id, int variant, int color)
        {
            Id = id;
            Variant = variant;
            Color = color;
        }
    }
}
