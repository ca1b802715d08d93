/*
 * A talent that raises one hero stat, chosen by type, by a fixed amount per level. TakeEffect adds
 * Level × value to both the hero's attribute record and its properties inspector. Intro fills in
 * the next and current amounts, and GameRoundUp lifts the level cap in later rounds.
 */
using System;
using UnityEngine;

namespace Solvenex
{
  public class AttributeGenius : Genius
  {
    public Equipment.EquipAttributeType type;

    public int value = 0;

    // Use this for initialization
    protected override void Start()
    {
      base.Start();
    }

    public override string Intro
    {
      get
      {
        // Placeholder 0 gets the next level's total and placeholder 1 the current total; with
        // value 10 at Level 2 they are 30 and 20.
        string l_intro = string.Format(base.Intro, value * (Level + 1), value * Level);
        if(Level >= MaxLevel)
        {
          // At the cap the second line of the text is dropped, and every kept line, the last one
          // included, ends with a newline.
          string[] l_str = l_intro.Split('\n');
          l_intro = string.Empty;
          for(int i = 0;i < l_str.Length;++i)
          {
            if(i == 1)
            {
              continue;
            }
            l_intro += l_str[i] + "\n";
          }
        }
        return l_intro;
      }
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    public override void TakeEffect(Hero h)
    {
      base.TakeEffect(h);
      switch (type)
      {
        case Equipment.EquipAttributeType.HP:
          h.Attribute.HP += Level * value;
          h.propertiesInspector.maxHp += Level * value;
          h.propertiesInspector.CurrentHp = h.propertiesInspector.maxHp;
          break;
        case Equipment.EquipAttributeType.DEFENCE:
          h.Attribute.Defence += Level * value;
          h.propertiesInspector.defence += Level * value;
          break;
        case Equipment.EquipAttributeType.ATTACK:
          h.Attribute.Attack += Level * value;
          h.propertiesInspector.attack += Level * value;
          break;
        case Equipment.EquipAttributeType.CRITICAL:
          h.Attribute.Critical += Level * value;
          h.propertiesInspector.critical += Level * value;
          break;
        case Equipment.EquipAttributeType.Speed:
          // Speed is a fraction rather than a flat sum: Level 3 with value 5 adds 0.15 to the
          // movement factor.
          h.moveSpeed_factor += (float)this.Level / 100 * value;
          break;
        case Equipment.EquipAttributeType.ReductionOfCD:
          h.base_cd_reduction += Level * value;
          h.CD_Reduction += Level * value;
          break;
      }
    }

    public override void GameRoundUp(int gameRound)
    {
      base.GameRoundUp(gameRound);
      if(gameRound == 2)
      {
        // Round 2 caps levels at 15, and round 3 or later caps them at 20; round 1 leaves MaxLevel
        // as it was.
        MaxLevel = 15;
      }
      if(gameRound >= 3)
      {
        MaxLevel = 20;
      }
    }
  }
}
