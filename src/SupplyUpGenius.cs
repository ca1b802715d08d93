/*
 * Genius that adds supply_heal_value per level to the hero's supply healing, and describes the
 * next and current bonus.
 */
using UnityEngine;
using static Solvenex.GameDataPersistance;

namespace Solvenex
{
	public class SupplyUpGenius : Genius {

		public int supply_heal_value=5;


		[OPS.Obfuscator.Attribute.DoNotRename]
		public override void TakeEffect(Hero h)
		{
			base.TakeEffect (h);

                        h.supply_heal_add_value = supply_heal_value * Level;
		}

		public override string Intro
		{
			get
			{
				// With the default 5 at level 2, {0} shows 15 and {1} shows 10; at max level the
				// second line is removed below.
				string _intro = string.Format (base.Intro, supply_heal_value * (Level+1), supply_heal_value * Level);
				if (Level >= MaxLevel)
				{
					string[] _temp = _intro.Split('\n');
					_intro = string.Empty;
					for (int i = 0; i < _temp.Length; ++i)
					{
						if (i == 1)
						{
							continue;
						}

						_intro += (_temp [i] + "\n");
					}
				}

				return _intro;
			}
		}
	}
}
