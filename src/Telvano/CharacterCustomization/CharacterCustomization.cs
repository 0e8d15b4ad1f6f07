using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Telvano.CharacterCustomization
{
    // The personalization catalogue (items, default looks and outfits) and the 3D character that wears them in the menus.
    // It lives in the "CharacterCustomization" prefab, made once and kept across scenes.
    public class CharacterCustomization : MonoBehaviour
    {
        const string PREFAB = "CharacterCustomization";

        static CharacterCustomization s_instance;

        public static CharacterCustomization Instance
        {
            get
            {
                if (s_instance == null)
                    s_instance = FindObjectOfType<CharacterCustomization>();
                if (s_instance == null)
                {
                    s_instance = Instantiate(Resources.Load<GameObject>(PREFAB)).GetComponent<CharacterCustomization>();
                    DontDestroyOnLoad(s_instance.gameObject);
                }
                return s_instance;
            }
        }

        public List<CustomizationItemData> Items = new List<CustomizationItemData>();
        public TextAsset[] DefaultOutfits;
        public AgentStyleAndColor[] DefaultLooks;
        public GameObject Character;

        Dictionary<string, CustomizationItemData> m_items;
        CustomizationModel m_model;

        public Dictionary<string, CustomizationItemData> CustomizationItems
        {
            get { return m_items ?? (m_items = Items.ToDictionary(item => item.ID)); }
        }

        public CustomizationModel CurrentModel
        {
            get { return m_model ?? (m_model = new CustomizationModel(this)); }
        }

        public void EnableCharacter(bool enable, int model = -1)
        {
            Character.SetActive(enable);
        }

        // The character on show: what it wears (look and outfit together) and its rotating model.
        public class CustomizationModel
        {
            readonly CharacterCustomization m_owner;

            public GameObject Instance { get { return m_owner.Character; } }
            public EquippedItemList EquippedItems { get; private set; }

            public CustomizationModel(CharacterCustomization owner)
            {
                m_owner = owner;
                EquippedItems = new EquippedItemList(owner);
            }

            // A missing look or outfit is the first default one.
            public void SetBasicLook(AgentStyleAndColor look)
            {
                look = look ?? m_owner.DefaultLooks[0];
                EquippedItems.RemoveLook();
                EquippedItems.Add(look.GetByType(CustomizationItemType.Hair));
                EquippedItems.Add(look.GetByType(CustomizationItemType.FacialHair));
                EquippedItems.SkinColor = look.skinColor;
            }

            public AgentStyleAndColor GetBasicLook()
            {
                EquippedVariant hair = EquippedItems.GetEquippedVariant(CustomizationItemType.Hair);
                EquippedVariant facialHair = EquippedItems.GetEquippedVariant(CustomizationItemType.FacialHair);
                return new AgentStyleAndColor
                {
                    hairStyle = hair == null ? string.Empty : hair.Id,
                    hairColorIndex = hair == null ? -1 : hair.Color,
                    facialHairStyle = facialHair == null ? string.Empty : facialHair.Id,
                    facialHairColorIndex = facialHair == null ? -1 : facialHair.Color,
                    skinColor = EquippedItems.SkinColor
                };
            }

            public void SetOutfit(CustomizationOutFit outfit)
            {
                if (outfit == null)
                {
                    outfit = new CustomizationOutFit();
                    outfit.FromJSON(m_owner.DefaultOutfits[0].text);
                }
                EquippedItems.RemoveOutfit();
                foreach (EquippedVariant item in outfit.Equipped)
                    EquippedItems.Add(new EquippedVariant(item.Id, item.Variant, item.Color));
            }

            // An item takes the place of the one of its type.
            public void EquipItem(string id, int variant, int color)
            {
                EquippedItems.RemoveType(m_owner.CustomizationItems[id].Type);
                EquippedItems.Add(new EquippedVariant(id, variant, color));
            }

            public void UnequipItem(string id)
            {
                EquippedItems.Remove(id);
            }

            public void SetEquippedItemColor(int color, string id, int variant)
            {
                EquippedVariant item = EquippedItems.Find(id, variant);
                if (item != null)
                    item.Color = color;
            }

            public void ResetRotation()
            {
                Instance.transform.Find("CustomizationModel").rotation = Quaternion.identity;
            }
        }

        // Everything the character wears, with the skin colour.
        public class EquippedItemList
        {
            readonly CharacterCustomization m_owner;
            readonly List<EquippedVariant> m_items = new List<EquippedVariant>();

            public int SkinColor { get; set; }

            public EquippedItemList(CharacterCustomization owner)
            {
                m_owner = owner;
            }

            // A variant of -1 is any variant.
            public bool IsItemEquip(string id, int variant)
            {
                return Find(id, variant) != null;
            }

            public CustomizationOutFit GetCustomizationOutfit()
            {
                var outfit = new CustomizationOutFit();
                foreach (EquippedVariant item in m_items.Where(item => !IsLook(item)))
                    outfit.Equipped.Add(new EquippedVariant(item.Id, item.Variant, item.Color));
                return outfit;
            }

            public EquippedVariant GetEquippedVariant(CustomizationItemType type)
            {
                EquippedVariant item = m_items.FirstOrDefault(e => TypeOf(e) == type);
                return item == null ? null : new EquippedVariant(item.Id, item.Variant, item.Color);
            }

            internal EquippedVariant Find(string id, int variant)
            {
                return m_items.FirstOrDefault(item => item.Id == id && (variant == -1 || item.Variant == variant));
            }

            internal void Add(EquippedVariant item)
            {
                if (item != null)
                    m_items.Add(item);
            }

            internal void Remove(string id) { m_items.RemoveAll(item => item.Id == id); }
            internal void RemoveType(CustomizationItemType type) { m_items.RemoveAll(item => TypeOf(item) == type); }
            internal void RemoveLook() { m_items.RemoveAll(IsLook); }
            internal void RemoveOutfit() { m_items.RemoveAll(item => !IsLook(item)); }

            CustomizationItemType TypeOf(EquippedVariant item) { return m_owner.CustomizationItems[item.Id].Type; }

            bool IsLook(EquippedVariant item)
            {
                CustomizationItemType type = TypeOf(item);
                return type == CustomizationItemType.Hair || type == CustomizationItemType.FacialHair;
            }
        }
    }
}
