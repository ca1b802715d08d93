using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
  public class EmpireWeaponGenius : Genius
  {
    public List<int> getWeaponProb;

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    public override void TakeEffect(Hero h)
    {
      base.TakeEffect(h);
      // The list holds one chance per level; level 0 gives none.
      if (Level == 0) return;
      h.getImperialWeaponProb = getWeaponProb[Level - 1];
    }
  }
}
