/*
 * Above level 0, runs the base effect and flags the record as holding this talent; level 0 does
 * neither.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace Solvenex
{
  public class FortuneGenius : Genius
  {

    public List<Chest> chestPrefabList;

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    public override void TakeEffect()
    {
      if (Level == 0)
        return;

      base.TakeEffect();
      geniusMgr.recordMgr.isHadFortuneGenius = true;
    }
  }
}
