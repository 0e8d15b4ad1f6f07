using System;

namespace Telvano.CharacterCustomization
{
    // The character's basic look: hair and facial hair (item ids, empty for none) with their colour index, and the skin colour.
    [Serializable]
    public class AgentStyleAndColor
    {
        public string hairStyle = string.Empty;
        public int hairColorIndex = -1;
        public string facialHairStyle = string.Empty;
        public int facialHairColorIndex = -1;
        public int skinColor;

        public EquippedVariant GetByType(CustomizationItemType type)
        {
            if (type == CustomizationItemType.Hair && !string.IsNullOrEmpty(hairStyle))
                return new EquippedVariant(hairStyle, 0, hairColorIndex);
            if (type == CustomizationItemType.FacialHair && !string.IsNullOrEmpty(facialHairStyle))
                return new EquippedVariant(facialHairStyle, 0, facialHairColorIndex);
            return null;
        }
    }
}
