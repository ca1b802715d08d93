/*
 * Swaps two of the owner's attributes (attack, defence or HP) when the potion is drunk, chosen by
 * attribute_1 and attribute_2. DrinkPotion reads the first attribute and passes its value to
 * GetAttributeValue. That method stores the value in the second attribute and returns the second
 * attribute's old value, which DrinkPotion then writes into the first. Afterwards it broadcasts
 * rectifyPropertiesInspector to the owner. TakeEffect does nothing, so the swap is the potion's
 * only effect.
 */
using UnityEngine;
using Solvenex;

namespace Solvenex
{
    public class AttributeExchangePotion : Potion
    {
        public Equipment.EquipAttributeType attribute_1;
        public Equipment.EquipAttributeType attribute_2;

        #region Drink
        protected override void DrinkPotion(int seed)
        {
            base.DrinkPotion(seed);

            switch (attribute_1)
            {
                case Equipment.EquipAttributeType.ATTACK:
                    {
                        // Example: Attack 10 and HP 50 with attribute_2 = HP. GetAttributeValue
                        // sets HP to 10 and returns 50, which becomes the new Attack. If both
                        // fields name the same attribute, the value is written back unchanged.
                        int property_1 = owner.Attribute.Attack;
                        owner.Attribute.Attack = (int)GetAttributeValue(attribute_2, property_1);
                        break;
                    }
                case Equipment.EquipAttributeType.DEFENCE:
                    {
                        int property_1 = owner.Attribute.Defence;
                        owner.Attribute.Defence = (int)GetAttributeValue(attribute_2, property_1);
                        break;
                    }
                case Equipment.EquipAttributeType.HP:
                    {
                        int property_1 = owner.Attribute.HP;
                        owner.Attribute.HP = (int)GetAttributeValue(attribute_2, property_1);
                        break;
                    }
            }

            // BroadcastMessage runs rectifyPropertiesInspector on every component of the owner and
            // its children that defines it, after both values have been written.
            owner.BroadcastMessage("rectifyPropertiesInspector");
        }

        private float GetAttributeValue(Equipment.EquipAttributeType type, float value)
        {
            float ret = 0f;
            switch (type)
            {
                case Equipment.EquipAttributeType.ATTACK:
                    {
                        ret = owner.Attribute.Attack;
                        owner.Attribute.Attack = (int)value;
                        break;
                    }
                case Equipment.EquipAttributeType.DEFENCE:
                    {
                        ret = owner.Attribute.Defence;
                        owner.Attribute.Defence = (int)value;
                        break;
                    }
                case Equipment.EquipAttributeType.HP:
                    {
                        ret = owner.Attribute.HP;
                        owner.Attribute.HP = (int)value;
                        break;
                    }
            }
            return ret;
        }
        #endregion

        #region TakeEffect
        [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
        protected override void TakeEffect()
        {
        }
        #endregion
    }
}
