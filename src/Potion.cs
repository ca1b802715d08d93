/*
 * Base behaviour of every drinkable potion: names that stay hidden until the type is identified,
 * drinking, a timed effect loop and self-removal. UseItem marks the type used in the potion
 * manager, plays a hit reaction for harmful types, then calls DrinkPotion, which starts UseTimer.
 * UseTimer calls TakeEffect once per takeEffect_interval until duration runs out, then StopEffect
 * and PotionDestorySelf. Subclasses override DrinkPotion, TakeEffect and StopEffect and read
 * isUsing to know whether their effect is live; StopEffect clears it.
 */
using System.Collections;
using OPS.Obfuscator.Attribute;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Solvenex
{
    public class Potion : Item
    {
        public enum PotionType
        {
            Lesser_Healing_Potion,
            Healing_Potion,
            Super_Healing_Potion,
            Lesser_Sustained_Healing_Potion,
            Sustained_Healing_Potion,
            Strength_Potion,
            Sturdy_Potion,
            Potion_of_Life,
            Potion_of_Invulnerability,
            Berserker_Potion,
            Rotten_Potion,
            Poision,
            Weaken_Potion,
            Fragile_Potion,
            Dull_Potion,
            Potion_of_Impoverishment,
            Cathartics,
            Hair_dye_Potion,
            NATURAL_POTION,
            Giant_Potion,
            Dwarf_Potion,
            Potion_of_Ice_Magic,
            Potion_of_Magic_Power,
            Rum,
            Blind_Potion,
            Ferity_Potion,
            Fart_Machine,
            Ignition_Potion,
            Weatlthy_Potion,
            Weak_Strength_Potion,
            Weak_Sturdy_Potion,
            Weak_Potion_of_Life,           
            Weak_Poison,
            Weak_Weaken_Potion,
            Weak_Fragile_Potion,
            Weak_Rotten_Potion,
            Strong_Strength_Potion,
            Strong_Sturdy_Potion,
            Strong_Potion_of_Life,
            Strong_Poison,
            Strong_Impoverishment_potion,
            Strong_Sustained_Healing_Potion,
            Strong_Weaken_Potion,
            Strong_Fragile_Potion,
            Strong_Rotten_Potion,
            Shield_Potion,
            Strong_Shield_Potion,
            Potion_Of_Disorientation,
            Adrenaline,
            Electrolytic,
            Hypnagogue,
            Potion_of_Soul,
            AtkToDef_Potion,//攻防药剂
            HotFix

        };

        public enum PotionEffectType
        {
            Positive,
            Negative
        };

        public PotionType type;
        public PotionEffectType m_potionEffectType;
        public int m_hotfix_type;

        /// <summary>
        /// Percent strength; ShieldPotion reads it as a percent of max HP.
        /// </summary>
        public int powerValue; //0-100
        
        /// <summary>
        /// Seconds of effect; UseTimer counts it down by takeEffect_interval, so 10 with an
        /// interval of 1.0 gives ten TakeEffect calls.
        /// </summary>
        public int duration = 10;

        /// <summary>
        /// Effect fetched by ShowEffect on each tick; an empty string turns the tick effect off.
        /// </summary>
        public string effectName = "getSupplyEffect";

        [System.NonSerialized]
        protected bool m_isHadUsed;              //是否使用过这个药剂
        public bool IsHadUsed
        {
            get
            {
                return m_isHadUsed;
            }
            set
            {
                m_isHadUsed = value;
            }
        }

        public string drink_audio;
        public float drink_audio_delay;

        public DictionaryOfGameLanguageAndString useDialog;
        public string GetUseDialog()
        {
            // Logs and returns an empty string when the current language has no entry.
            if (useDialog.ContainsKey(GameSettingMgr.singleton.language))
            {
                return useDialog[GameSettingMgr.singleton.language];
            }
            else
            {
                Debug.LogError("GetUseDialog error");
                return string.Empty;
            }
        }

        //药剂计时器
        protected float timer = 0;

        protected float takeEffect_interval = 1.0f;

        public DictionaryOfGameLanguageAndString drink_tips;
        public DictionaryOfGameLanguageAndString resist_drink_tips;

        /// <summary>
        /// True from UseItem until StopEffect; subclasses check it so they undo their changes only
        /// once.
        /// </summary>
        protected bool isUsing = false;
        public bool IsUsing
        {
            get
            {
                return isUsing;
            }
        }

        protected void ShowDrinkTips()
        {
            if (owner == null)
            {
                return;
            }
            if (owner.IsOwner == false)
            {
                return;
            }
            if (drink_tips.ContainsKey(GameSettingMgr.singleton.language))
            {
                UIMgr.Instance.potionTipMgr.ShowTips(owner, drink_tips[GameSettingMgr.singleton.language]);
            }
            else
            {
                Debug.LogError("tip error" + transform.name);
            }            
        }


        protected void ShowResistDrinkTips()
        {
            // Cleared before PotionDestorySelf calls StopEffect, so overrides that check IsUsing
            // skip undoing an effect that was never applied.
            isUsing = false;
            if (owner.IsOwner)
            {
                if (resist_drink_tips.ContainsKey(GameSettingMgr.singleton.language))
                {
                    UIMgr.Instance.potionTipMgr.ShowTips(owner, resist_drink_tips[GameSettingMgr.singleton.language]);
                }
                else
                {
                    Debug.LogError("resist_drink_tips error" + transform.name);
                }
            }
            

            // Unlike the tip, the resist effect is placed on every client, at (-0.3, -0.3)
            // relative to the noumenon.
            GameObject effect = ddSystem.effectsMgr.getEffectByName("resist_badpotion_effect");
            Transform noumenon = owner.NoumenonTransform;
            effect.transform.parent = noumenon;
            effect.transform.localPosition = new Vector3(-0.3f, -0.3f);

            PotionDestorySelf();
        }

        protected override void Start()
        {
            base.Start();
            // Pick-up priority follows whether the potion manager lists this type as negative.
            if (ddSystem.potionMgr.IsNegativePotion(type))
            {                
                PickUpOrder = ItemPickUpOrder.NegativePotion;
            }
            else
            {
                PickUpOrder = ItemPickUpOrder.PositivePotion;
            }
            
        }

        public override string GetPickUpDialog()
        {
            // Until the type is identified, through the manager's flag for any use of this type or
            // this instance's flag, players see the manager's generic unknown-potion text.
            if (ddSystem.potionMgr.IsHadUsed(type) || m_isHadUsed)
            {
                return pickupDialog[GameSettingMgr.singleton.language];
            }
            else
            {
                return ddSystem.potionMgr.DefaultDialog[GameSettingMgr.singleton.language];
            }
        }
        public override string GetIntro(Hero hero = null)
        {
            // Falls back to the real intro when the manager is not available.
            if (ddSystem==null|| ddSystem.potionMgr==null)//客机出错，伤心*
            {
                return base.GetIntro();
            }

            if (ddSystem.potionMgr.IsHadUsed(type) || m_isHadUsed)
                {
                    return base.GetIntro();
                }
                else
                {
                    return ddSystem.potionMgr.DefaultItro[GameSettingMgr.singleton.language];
                }
        }

        public override string GetItemName()
        {
            if (ddSystem == null || ddSystem.potionMgr == null)//客机出错，伤心*
            {
                return itemNameForShow[GameSettingMgr.singleton.language];
            }

            if (ddSystem.potionMgr.IsHadUsed(type) || m_isHadUsed)
            {
                return itemNameForShow[GameSettingMgr.singleton.language];
            }
            else
            {
                return ddSystem.potionMgr.DefaultItemName[GameSettingMgr.singleton.language];
            }
        }

        protected virtual void ShowEffect()
        {
            if (effectName.Equals(string.Empty))
            {
                return;
            }
            if (owner == null)
            {
                return;
            }
            GameObject effect = ddSystem.effectsMgr.getEffectByName(effectName);
            if (effect != null)
            {
                Transform noumenon = owner.NoumenonTransform;
                effect.transform.parent = noumenon;
                // Cancels the noumenon's local x so the effect's x lines up with the owner's
                // transform, drops it by BodyHeight, sets z to -0.1 and faces it the owner's way.
                effect.transform.localPosition = new Vector3(0 - noumenon.transform.localPosition.x, 0 - owner.BodyHeight, -0.1f);
                effect.GetComponent<Entity>().changeDir(owner.getDir());
            }
        }

        protected void PotionDestorySelf()
        {
            // The effect stops at once, but the object is destroyed only after 3 seconds, and that
            // delay is started only while the object is active, since coroutines can't start on an
            // inactive object.
            Debug.LogWarning("PotionDestorySelf");
            StopEffect();
            if (gameObject.activeSelf)
            {
                StartCoroutine(DestoryDelay());
            }
        }

        IEnumerator DestoryDelay()
        {
            yield return new WaitForSeconds(3.0f);
            DestorySelf();
        }

        /// <summary>
        /// The type is marked used before DrinkPotion so the real name shows at once, and isUsing
        /// is set first so DrinkPotion overrides can clear it; the drink counter and audio still
        /// run when DrinkPotion returns early.
        /// </summary>
        public override void UseItem(int seed)
        {
            if (owner == null)
            {
                return;
            }
            base.UseItem(seed);
            if (IsCanUnlockContent())
            {
                // Records the item in the manual only when this potion may unlock content.
                ddSystem.manualDataMgr.AddPickupItem(this.itemName);
            }
            ddSystem.potionMgr.UsePotion(type);
            isUsing = true;

            DrinkBadPotion();

            DrinkPotion(seed);

            StatisticsData.Instance.GetStatisticsPersonalData(owner.UserUniqueID).drink_potion++;

            if (drink_audio != string.Empty)
            {
                StartCoroutine(playDrinkAudio());
            }
        }

        IEnumerator playDrinkAudio()
        {
            // Waits the configured delay plus 0.1 seconds before the sound; an empty drink_audio
            // plays nothing.
            yield return new WaitForSeconds(drink_audio_delay + 0.1f);
            if (drink_audio != string.Empty)
            {
                ddSystem.audioMgr.playSoundEffect(drink_audio, false, false, true);
            }
        }

        protected virtual void DrinkPotion(int seed)
        {
            if (owner == null) return;

            // The effect loop starts first; the dialog line plays only while the owner is alive,
            // and the tips only on the owner's client.
            StartCoroutine(UseTimer());

            if (owner.IsAlive == true)
            {
                owner.Talking(GetUseDialog(), true, false, false);
            }

            if (owner.IsOwner)
            {
                ShowDrinkTips();
            }
        }

        protected virtual IEnumerator UseTimer()
        {
            // Counts down from duration each time the loop starts.
            timer = duration;

            while (true)
            {
                // A missing owner ends the loop without StopEffect; a dead owner gets StopEffect,
                // but the potion is not destroyed on this path.
                if (owner == null)
                {
                    yield break;
                }
                if (owner.IsAlive == false)
                {
                    StopEffect();
                    break;
                }
                // The decrement comes before the check, so the first TakeEffect runs at once on
                // drinking and the last one runs together with StopEffect: duration 10 and
                // interval 1 give ticks at 9, 8 … 0.
                timer -= takeEffect_interval;

                if ( timer <= 0)
                {
                    TakeEffect();
                    StopEffect();
                    PotionDestorySelf();
                    break;
                }
                else
                {
                    TakeEffect();
                }
                
                yield return new WaitForSeconds(takeEffect_interval);
            }
        }

        protected virtual void DrinkBadPotion()
        {
            if (owner == null)
            {
                return;
            }
            if (owner.IsOwner)
            {
                // Only the owner's client plays the hit reaction, and only for the harmful types
                // listed; the Strong_ buff types break out with no reaction, as default does.
                switch (type)
                {
                    case PotionType.Strong_Strength_Potion:
                    case PotionType.Strong_Sturdy_Potion:
                    case PotionType.Strong_Potion_of_Life:
                    case PotionType.Strong_Sustained_Healing_Potion:
                        break;
                    case PotionType.Rotten_Potion:
                    case PotionType.Poision:
                    case PotionType.Weaken_Potion:
                    case PotionType.Fragile_Potion:
                    case PotionType.Dull_Potion:
                    case PotionType.Potion_of_Impoverishment:
                    case PotionType.Rum:
                    case PotionType.Blind_Potion:
                    case PotionType.Fart_Machine:

                    case PotionType.Weak_Poison:
                    case PotionType.Weak_Weaken_Potion:
                    case PotionType.Weak_Fragile_Potion:
                    case PotionType.Weak_Rotten_Potion:

                    case PotionType.Strong_Poison:
                    case PotionType.Strong_Impoverishment_potion:
                    case PotionType.Strong_Weaken_Potion:
                    case PotionType.Strong_Fragile_Potion:
                    case PotionType.Strong_Rotten_Potion:
                        owner.GetComponent<HeroAnim>().beAttacked(0);
                        break;
                    default:
                        break;
                }
            }
        }

        public virtual void ReTakeEffect()
        { 
            
        }

        /// <summary>
        /// The default tick only shows the effect; overrides that skip base, as in Poison and
        /// SoulPotion, show nothing per tick.
        /// </summary>
        protected virtual void TakeEffect()//take effect
        {
            ShowEffect();
        }

        /// <summary>
        /// Only clears isUsing; overrides undo their own changes and call base.
        /// </summary>
        protected virtual void StopEffect()
        {
            isUsing = false;
        }

        /// <summary>
        /// Stops and destroys at once, with none of PotionDestorySelf's 3 second delay.
        /// </summary>
        public void StopPotionEffect()
        {
            StopEffect();
            DestorySelf();
        }

        /// <summary>
        /// Running StopEffect on destroy undoes changes if the object goes away mid-effect;
        /// overrides that guard on IsUsing keep this from undoing twice.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            StopEffect();        
        }
    }
}
