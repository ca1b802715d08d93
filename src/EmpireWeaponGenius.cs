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
      // Level must be at least 1; the list holds one chance per level.
      h.getImperialWeaponProb = getWeaponProb[Level - 1];
    }
  }
}
