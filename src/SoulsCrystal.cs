/*
 * A consumable that raises one random stat of the character using it. UseItem seeds Unity's Random
 * with the given seed, so every client given the same seed picks the same stat and amount. It
 * restores the global random state afterward. It applies the gain, shows a localized tip to the
 * owning player, and places an effect from the effects manager at the owner's body.
 */
using System;
using UnityEngine;

namespace Solvenex
{
    public class SoulsCrystal : Props
    {
        public DictionaryOfGameLanguageAndString atk_drinkTips;
        public DictionaryOfGameLanguageAndString def_drinkTips;
        public DictionaryOfGameLanguageAndString crit_drinkTips;
        public DictionaryOfGameLanguageAndString hp_drinkTips;
        public GameObject atk_effect_prefab;
        public GameObject def_effect_prefab;
        public GameObject crit_effect_prefab;
        public GameObject hp_effect_prefab;

        private SoulsCrystalType type;

        /// <summary>
        /// The stat draw picks among all four values with equal chance, in the order Enum.GetValues
        /// returns them.
        /// </summary>
        private enum SoulsCrystalType
        {
            ATK,
            DEF,
            HP,
            CRIT
        }

        protected override void Start()
        {
            base.Start();
        }

        [OPS.Obfuscator.Attribute.DoNotRename]
        public override void UseItem( int seed )
        {
            base.UseItem( seed );
            UnityEngine.Random.State save_state = UnityEngine.Random.state;
            UnityEngine.Random.InitState( seed );

            Array all_types = Enum.GetValues( typeof( SoulsCrystalType ) );
            type = ( SoulsCrystalType )(all_types.GetValue( UnityEngine.Random.Range( 0, all_types.Length ) ));
            GameObject effect_prefab = null;
            int delta = 0;

            // A second seeded roll, 0–99, picks the size of the gain.
            int random = UnityEngine.Random.Range( 0, 100 );
            switch( type ) {
                case SoulsCrystalType.ATK:
                    // Rolls 0–49 give 1, 50–79 give 2 and 80–99 give 3; CRIT uses the same bands.
                    if( random < 50 ) {
                        delta = 1;
                    } else if( random < 80 ) {
                        delta = 2;
                    } else {
                        delta = 3;
                    }

                    this.owner.Attribute.Attack += delta;
                    this.owner.PickUpRectfyProper();
                    this.ShowDrinkTips( atk_drinkTips, delta );

                    effect_prefab = atk_effect_prefab;
                    break;
                case SoulsCrystalType.DEF:
                    // Rolls 0–59 give 1 and the rest give 2.
                    if( random < 60 ) {
                        delta = 1;
                    } else {
                        delta = 2;
                    }

                    this.owner.Attribute.Defence += delta;
                    this.owner.PickUpRectfyProper();
                    this.ShowDrinkTips( def_drinkTips, delta );

                    effect_prefab = def_effect_prefab;
                    break;
                case SoulsCrystalType.CRIT:
                    if( random < 50 ) {
                        delta = 1;
                    } else if( random < 80 ) {
                        delta = 2;
                    } else {
                        delta = 3;
                    }

                    this.owner.Attribute.Critical += delta;
                    this.owner.PickUpRectfyProper();
                    this.ShowDrinkTips( crit_drinkTips, delta );

                    effect_prefab = crit_effect_prefab;
                    break;
                case SoulsCrystalType.HP:
                    // Integer Range excludes its top, so the bands give 3–5, 6–8 and 9–10. These
                    // draws are still seeded, so clients agree, and the gain is added to the
                    // attribute, max HP and current HP alike.
                    if( random < 50 ) {
                        delta = UnityEngine.Random.Range( 3, 6 );
                    } else if( random < 80 ) {
                        delta = UnityEngine.Random.Range( 6, 9 );
                    } else {
                        delta = UnityEngine.Random.Range( 9, 11 );
                    }

                    this.owner.Attribute.HP += delta;
                    this.owner.propertiesInspector.maxHp += delta;
                    this.owner.propertiesInspector.CurrentHp += delta;
                    this.owner.PickUpRectfyProper();
                    this.ShowDrinkTips( hp_drinkTips, delta );

                    effect_prefab = hp_effect_prefab;
                    break;
            }
            // Restored before the effect is placed, so the seeded sequence does not carry into
            // other code.
            UnityEngine.Random.state = save_state;
            // The prefab only supplies the name used to fetch the effect from the effects manager.
            GameObject effect = ddSystem.effectsMgr.getEffectByName( effect_prefab.name );
            effect.transform.parent = owner.transform.Find( "noumenon" );
            Vector3 effect_pos = owner.transform.position;
            // y is moved by the body transform's local y minus BodyHeight, and z by 0.1.
            effect_pos.y += owner.transform.Find( "noumenon" ).localPosition.y - owner.BodyHeight;
            effect_pos.z += 0.1f;
            effect.transform.position = effect_pos;
        }

        private void ShowDrinkTips( DictionaryOfGameLanguageAndString drink_tips, int value )
        {
            // Only the owning player sees the tip.
            if ( !owner.IsOwner ) {
                return;
            }

            if( drink_tips.ContainsKey( GameSettingMgr.singleton.language ) ) {
                string tips = drink_tips[GameSettingMgr.singleton.language];
                // The gain is passed as the format argument to the localized string.
                tips = string.Format( tips, value );
                UIMgr uiMgr = GameObject.Find( "UI_Root" ).GetComponent<UIMgr>();
                uiMgr.potionTipMgr.ShowTips( this.owner, tips );
            } else {
                // A missing language logs an error and shows no tip.
                Debug.LogError( "tip error" + transform.name );
            }
        }
    }
}
