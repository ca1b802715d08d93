/*
 * Talent that unlocks services at the scene's NPCs, chosen by type (Weapon, Treature, Potion) and
 * by layer. The parameterless TakeEffect finds the NPC object by name and sets how many pedestals
 * or chests it shows, whether level-2 weapon drops are possible, or the alchemist's show value.
 * TakeEffect(Hero) acts only for Potion and asks the alchemist to give that hero potions. If the
 * NPC object is not found, either method returns without acting.
 */
using Photon;
using System;
using UnityEngine;

namespace Solvenex
{
    public class NPCUnLockGenius : Genius
    {
        public NPCType type;
        public GeniusLayer layer;

        [OPS.Obfuscator.Attribute.DoNotRename]
        public override void TakeEffect()
        {
            // Base returns at level 0, but this body still runs, so Layer_1 writes Level even when
            // it is 0.
            base.TakeEffect();
            //新增功能
            // 只涉及显示图标与不显示,简单且与效果关联不大！
            switch (type)
            {
                case NPCType.Weapon:
                    GameObject npc = GameObject.Find("npc_weaponKeeper");
                    if (npc == null)
                    {
                        return;
                    }
                    WeaponNpcFunction wpn = npc.GetComponent<WeaponNpcFunction>();
                    if (layer == GeniusLayer.Layer_1)
                    {
                        // Layer 1 shows as many pedestals as its level.
                        wpn.m_showPedestal_num = Level;
                    }
                    else if (layer == GeniusLayer.Layer_2)
                    {
                        // Layer 2, once learned, writes Level + 1 into the same field, so the
                        // value left depends on which of the two talents runs later.
                        if (Level > 0)
                        {
                            wpn.m_showPedestal_num = Level + 1;
                        }
                    }
                    else if (layer == GeniusLayer.Layer_3)
                    {
                        if (Level > 0)
                        {
                            // Layer 3 only switches level-2 drops on; nothing here switches them
                            // off.
                            wpn.isCanDropLevel2 = true;
                        }
                    }

                    break;
                case NPCType.Treature:
                    GameObject npc2 = GameObject.Find("npc_itemsKeeper");
                    if (npc2 == null)
                    {
                        return;
                    }
                    ItemsNpcFunction g = npc2.GetComponent<ItemsNpcFunction>();
                    if (layer == GeniusLayer.Layer_1)
                    {
                        // Same scheme as the weapon keeper: Layer_1 sets Level chests and Layer_2
                        // sets Level + 1 once learned; other layers do nothing.
                        g.m_showChest_num = Level;
                    }
                    else if (layer == GeniusLayer.Layer_2)
                    {
                        if (Level > 0)
                        {
                            g.m_showChest_num = Level + 1;
                        }
                    }
                    break;
                case NPCType.Potion:
                    GameObject npc3 = GameObject.Find("npc_alchemist");
                    if (npc3 == null)
                    {
                        return;
                    }
                    AlchemistNpcFunction a = npc3.GetComponent<AlchemistNpcFunction>();
                    if (layer == GeniusLayer.Layer_1)
                    {
                        // Only Layer_1 acts for the alchemist here, storing the level in m_isShow.
                        a.m_isShow = Level;
                    }
                    break;
            }
        }

        public override string Intro
        {
            get
            {
                // {0} is the next level and {1} the current one.
                string content = string.Format(base.Intro, Level + 1, Level);

                if (Level >= MaxLevel)
                {
                    string[] temps = content.Split('\n');
                    content = string.Empty;

                    for (int i = 0; i < temps.Length; i++)
                    {
                        if (i == 1)
                        {
                            continue;
                        }
                        content += temps[i] + '\n';
                    }
                }

                return content;
            }
        }

        [OPS.Obfuscator.Attribute.DoNotRename]
        public override void TakeEffect(Hero h)
        {
            base.TakeEffect(h);
            // Weapon and Treature need no per-hero effect.
            switch (type)
            {
                case NPCType.Weapon:
                    break;
                case NPCType.Treature:
                    break;
                case NPCType.Potion:
                    GameObject npc3 = GameObject.Find("npc_alchemist");
                    if (npc3 == null)
                    {
                        return;
                    }
                    AlchemistNpcFunction a = npc3.GetComponent<AlchemistNpcFunction>();
                    if (layer == GeniusLayer.Layer_1)
                    {
                        // Layer 1 gives a potion only once learned, because base does not check
                        // Level.
                        if (Level > 0)
                        {
                            a.AddGivePotion(h, 1);
                        }
                    }
                    else if (layer == GeniusLayer.Layer_2)
                    {
                        if (Level > 0)
                        {
                            // Layer 2 gives Level + 1 potions, for example 3 at level 2; Layer 3
                            // gives one with the extra true flag.
                            a.AddGivePotion(h, Level + 1);
                        }
                    }
                    else if (layer == GeniusLayer.Layer_3)
                    {
                        if (Level > 0)
                        {
                            a.AddGivePotion(h, 1, true);
                        }
                    }
                    break;
            }
        }
    }
}
