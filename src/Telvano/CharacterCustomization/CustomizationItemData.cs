using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telvano.CharacterCustomization
{
    // One personalization item: its id (also its catalog id), the part it dresses, its variants' materials and the colours it can take.
    [Serializable]
    public class CustomizationItemData
    {
        public string ID;
        public CustomizationItemType Type;
        public bool Active = true;
        public List<Material> variants = new List<Material>();
        public List<int> ColorsID = new List<int>();
        public List<Color> Colors = new List<Color>();

        public bool IsVariantColorable(int variant)
        {
            return Colors.Count > 0;
        }

        public List<Color> GetVariantColors(int variant)
        {
            return Colors;
        }

        public List<int> GetVariantColorsID(int variant)
        {
            return ColorsID;
        }
    }
}
