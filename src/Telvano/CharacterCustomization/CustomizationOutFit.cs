using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Telvano.CharacterCustomization
{
    // The items the character wears besides the look, as saved on the server: {"Equipped": [{"Id", "Variant", "Color"}, ...]}.
    [Serializable]
    public class CustomizationOutFit
    {
        public List<EquippedVariant> Equipped = new List<EquippedVariant>();

        public List<string> Items
        {
            get { return Equipped.Select(item => item.Id).ToList(); }
        }

        public void FromJSON(string json)
        {
            Equipped = JsonUtility.FromJson<CustomizationOutFit>(json).Equipped ?? new List<EquippedVariant>();
        }

        public EquippedVariant GetByType(CustomizationItemType type)
        {
            EquippedVariant item = Equipped.FirstOrDefault(e => CharacterCustomization.Instance.CustomizationItems[e.Id].Type == type);
            return item == null ? null : new EquippedVariant(item.Id, item.Variant, item.Color);
        }
    }
}
