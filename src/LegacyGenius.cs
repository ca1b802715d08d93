/*
 * Talent that tunes the manager's death penalty. Each level lowers the percent of soul lost by
 * soul_recover_percent and picks a minimum soul kept from recover_mini_soul. Start, TakeEffect and
 * LevelUp rewrite both values on GeniusMgr from the current Level, and Intro fills the description
 * with current and next values.
 */
using Photon;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Solvenex
{
    public class LegacyGenius : Genius
    {
        public List<int> recover_mini_soul;
        public int soul_recover_percent = 10;

        protected override void Start()
        {
            base.Start();

            // Level 3 with the default 10 gives 70, so RecoverSoul takes 70 percent and leaves 30.
            geniusMgr.recover_soul_percent = 100 - Level * soul_recover_percent;

            if (Level != 0)
            {
                // Levels past the list's length reuse its last entry.
                if (Level > recover_mini_soul.Count)
                {
                    geniusMgr.recover_mini_soul = recover_mini_soul[recover_mini_soul.Count - 1];
                }
                else
                {
                    geniusMgr.recover_mini_soul = recover_mini_soul[Level - 1];
                }
            }
            else
            {
                geniusMgr.recover_mini_soul = recover_mini_soul[0];
            }
        }

        [OPS.Obfuscator.Attribute.DoNotRename]
        public override void TakeEffect(Hero h)
        {
            base.TakeEffect(h);

            geniusMgr.recover_soul_percent = 100 - Level * soul_recover_percent;

            // Clamps to MaxLevel before indexing the floor list.
            int new_level = Level <= MaxLevel ? Level : MaxLevel;
            // At level 0 the floor comes from the first entry, as in Start.
            geniusMgr.recover_mini_soul = recover_mini_soul[new_level > 0 ? new_level - 1 : 0];

        }

        public override void LevelUp()
        {
            base.LevelUp();

            geniusMgr.recover_soul_percent = 100 - Level * soul_recover_percent;
            geniusMgr.recover_mini_soul = recover_mini_soul[Level - 1];
        }

        public override string Intro
        {
            get
            {
                int curPercent = Level == 0 ? 0 : (Level )* soul_recover_percent;
                int curSoul = 0;
                if (Level > 0)
                {
                    curSoul = recover_mini_soul[Level - 1];
                }

                int nextSoul = 0;
                if (Level < MaxLevel)
                {
                    nextSoul = recover_mini_soul[Level];
                }
                else
                {
                    nextSoul = recover_mini_soul[Level - 1];
                }

                // Placeholders: {0} next percent, {1} current percent, {2} next floor, {3} current
                // floor. At Level 2 with 10 per level, {0} is 30 and {1} is 20.
                string content = string.Format(base.Intro, (Level + 1) * soul_recover_percent, curPercent, nextSoul, curSoul);

                // At the cap the line at index 1 is dropped, and each remaining line gets a
                // trailing newline.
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
    }
}
