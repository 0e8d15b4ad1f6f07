namespace Telvano.CharacterCustomization
{
    // What part of the character an item dresses: hair and facial hair belong to the look, the rest to the outfit.
    public enum CustomizationItemType
    {
        Hair,
        FacialHair,
        Headband,
        Boots
    }
}
