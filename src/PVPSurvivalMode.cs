/*
 * Implements a last-hero-standing PVP mode on top of PVPMode. Every lifecycle override passes
 * straight through to the base class. The mode's own behaviour comes from two places: the
 * drop-list entries appended in InitDropSys, and the end check in HeroBeKiller. On the master
 * client, each accepted hero death recounts the living heroes in ddSystem.heros. When exactly one
 * is left, that hero's team gets a score of 1, set locally and sent to the other clients through
 * an RPC, and then GameOver runs.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using LitJson;
using UnityEngine.Networking;

namespace Solvenex
{
    public class PVPSurvivalMode : PVPMode
    {
        /// <summary>
        /// Two values, Monster and CreateTrap, numbered 0 and 1 by their declaration order.
        /// </summary>
        public enum SurvivalType
        {
            Monster,
            CreateTrap,
        }

        public PVPSurvivalMode() : base()
        {

        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void InitModePara()
        {
            base.InitModePara();
        }

        /// <summary>
        /// base.InitDropSys runs first, and only then are entries appended to the four filter
        /// collections, so the base setup is in place before these additions. This mode adds 24
        /// potions, 2 active props, 24 passive props and 30 weapons.
        /// </summary>
        protected override void InitDropSys()
        {
            base.InitDropSys();

            // Entries are literal item names kept exactly as spelled, including underscores, mixed
            // casing and unusual spellings, since any edit produces a different string in the
            // filter.
            potionFilter.Add("Blind Potion");
            potionFilter.Add("Potion_of_Life weak");
            potionFilter.Add("Potion of Life");
            potionFilter.Add("Potion of Life Strong");
            potionFilter.Add("Fragile Potion Weak");
            potionFilter.Add("Fragile Potion");
            potionFilter.Add("Fragile Potion Strong");
            potionFilter.Add("Sturdy Potion Weak");
            potionFilter.Add("Sturdy_Potion");
            potionFilter.Add("Sturdy Potion Strong");
            potionFilter.Add("Rum");
            potionFilter.Add("Ferity Potion");
            potionFilter.Add("Strength Potion Weak");
            potionFilter.Add("Strength_Potion");
            potionFilter.Add("Strength Potion Strong");
            potionFilter.Add("Weaken Potion weak");
            potionFilter.Add("Weaken Potion");
            potionFilter.Add("Weaken Potion strong");
            potionFilter.Add("Potion of Soul");
            potionFilter.Add("Hair_dye_Potion");
            potionFilter.Add("Potion of Ice Magic");
            potionFilter.Add("Potion of Impoverishment");
            potionFilter.Add("Potion_of_Impoverishment strong");
            potionFilter.Add("Prosperous Gathering Potion");

            activePropsFilter.Add("LostPendent");
            activePropsFilter.Add("ScareCrowDoll");

            passivePropsFilter.Add("Luxury Backpack");
            passivePropsFilter.Add("Discount Card");
            passivePropsFilter.Add("Potion Probe");
            passivePropsFilter.Add("Shield Armlet");
            passivePropsFilter.Add("Source Of Flame");
            passivePropsFilter.Add("Source Of Freezing");
            passivePropsFilter.Add("Source Of Poisoned");
            passivePropsFilter.Add("Thief's Ring");
            passivePropsFilter.Add("Wooden Crown");
            passivePropsFilter.Add("Blood Collection Bottle");
            passivePropsFilter.Add("Dagger of Assassin");
            passivePropsFilter.Add("Dragon Claw");
            passivePropsFilter.Add("Four Leaf Clover");
            passivePropsFilter.Add("Piggy Bank");
            passivePropsFilter.Add("Soul Collection Bottle");
            passivePropsFilter.Add("Chain of Spirit");
            passivePropsFilter.Add("Emergency Kit");
            passivePropsFilter.Add("Magic Scabbard of Electric");
            passivePropsFilter.Add("Magic Scabbard of Fire");
            passivePropsFilter.Add("Magic Scabbard of Ice");
            passivePropsFilter.Add("Magic Scabbard of Poison");
            passivePropsFilter.Add("Proof of the Hero");
            passivePropsFilter.Add("SoulsGem");
            passivePropsFilter.Add("Demonic Pact");

            // This weapon list includes the seven "of Greed" weapons, which the wealthy mode's
            // list leaves out.
            weaponFilter.Add("Magical Branch");
            weaponFilter.Add("King's Scepter");
            weaponFilter.Add("Prayer");
            weaponFilter.Add("Staff of Greed");
            weaponFilter.Add("Holy Scepterter");
            weaponFilter.Add("Staff of Gravity");
            weaponFilter.Add("Soul Texture Staff");
            weaponFilter.Add("Green Charger");
            weaponFilter.Add("Spear of Greed");
            weaponFilter.Add("Soul Texture Spear");
            weaponFilter.Add("Bamboo fintlock");
            weaponFilter.Add("Flintlock of Greed");
            weaponFilter.Add("Flintlock of Gravity");
            weaponFilter.Add("Soul Texture Flintlock");
            weaponFilter.Add("Green Killers");
            weaponFilter.Add("Goblin Axes");
            weaponFilter.Add("Daggers of Greed");
            weaponFilter.Add("Soul Texture Stings");
            weaponFilter.Add("Green Shooter");
            weaponFilter.Add("Goblin Bow");
            weaponFilter.Add("Bow of Greed");
            weaponFilter.Add("Bow of Gravity");
            weaponFilter.Add("Soul Texture Bow");
            weaponFilter.Add("Goblin Rogue Dagger");
            weaponFilter.Add("Sword of Greed");
            weaponFilter.Add("Bramble Sword");
            weaponFilter.Add("Soul Texture Sword");
            weaponFilter.Add("Broadsword of Greed");
            weaponFilter.Add("Soul Reaper");
            weaponFilter.Add("Soul Texture Blade");
        }

        protected override void Update()
        {
            base.Update();
        }

        public override void StartGameMode()
        {
            base.StartGameMode();
        }

        protected override void GameOver()
        {
            base.GameOver();
        }

        /// <summary>
        /// Returns false when the base class rejects the death or when this client is not the
        /// master, so only the master goes on to decide whether the match ends. Past those checks
        /// it returns true whether or not the game ended.
        /// </summary>
        protected override bool HeroBeKiller(CharacterDeadInfo dead_info)
        {
            if (!base.HeroBeKiller(dead_info))
            {
                return false;
            }

            if (!PhotonNetwork.isMasterClient)
            {
                return false;
            }

            // Counts the heroes still alive after this death. For example, with four heroes and
            // three now dead, n is 1 and the match ends; with two still alive, nothing further
            // happens here.
            int n = 0;
            foreach (var iterHero in ddSystem.heros)
            {
                if (!iterHero.IsDie)
                {
                    n++;
                }
            }

            // Only a count of exactly one ends the match; when n is 0, no score is set and
            // GameOver is not called from here.
            if (n == 1)
            {
                foreach (var iterHero in ddSystem.heros)
                {
                    if (!iterHero.IsDie)
                    {
                        // The score is set locally first and then sent to the other clients with
                        // the team type cast to int, so every client stores the same value of 1.
                        // The break stops after the first living hero.
                        SetTeamScore(iterHero.MyTeamType, 1);
                        ddSystem.photonView.RPC("RpcPVPSetTeamScore", PhotonTargets.Others, (int)iterHero.MyTeamType, 1);
                        break;
                    }
                }

                // GameOver runs after the score has been set and sent, so the final score is
                // already in place when the game ends.
                GameOver();
            }

            return true;
        }
    }
}
