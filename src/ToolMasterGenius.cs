/*
 * Genius that raises the hero's item-effect multiplier by a per-level percentage from
 * tool_damage_factor. TakeEffect clamps the level to the table, while Intro shows the next and
 * current percentages and drops the next-level line once maxed. Reaching the second game round
 * lifts MaxLevel to 7.
 */
using UnityEngine;
using static Solvenex.GameDataPersistance;
using System.Collections.Generic;

namespace Solvenex
{
    /**
     * 工具大师
     * 
     * 道具效果按等级提升
     => 提示描述：道具效果+{0}%
     * */

    public class ToolMasterGenius : Genius
    {
        public List<int> tool_damage_factor;

        [OPS.Obfuscator.Attribute.DoNotRename]
        public override void TakeEffect(Hero h)
        {
            base.TakeEffect(h);

            // Level 0 gives no bonus; levels past the list length reuse the last entry.
            if (Level == 0) return;
            int use_level = Level > tool_damage_factor.Count ? tool_damage_factor.Count : Level;
            // An entry of 20 gives a multiplier of 1.2; at level 0 the early return leaves
            // actPropsDamageFactor unchanged.
            h.actPropsDamageFactor = (tool_damage_factor[use_level - 1] / 100.0f) + 1;
        }

        public override string Intro
        {
            get
            {
                int cost_soul = Level == 0 ? 0 : tool_damage_factor[Level - 1];
                // Intro indexes the table without clamping, so it needs at least MaxLevel entries.
                int cost_next_soul = Level >= MaxLevel ? tool_damage_factor[MaxLevel - 1] : tool_damage_factor[Level];

                string _intro = string.Format(base.Intro, cost_next_soul, cost_soul);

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

                        _intro += (_temp[i] + "\n");
                    }
                }

                return _intro;

            }
        }

        public override void GameRoundUp(int gameRound)
        {
            base.GameRoundUp(gameRound);
            if (gameRound >= 2)
            {
                // From the second round the cap rises to 7, which Intro then relies on having
                // seven entries for.
                MaxLevel = 7;
            }
        }
    }
}
