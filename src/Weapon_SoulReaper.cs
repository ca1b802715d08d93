/*
 * Scales a weapon's first basic attribute with its owner's soul count: each frame it reads the
 * soul from the owner's BagSystem, computes the attack and, when it changed, writes it and calls
 * the owner's PickUpRectfyProper.
 */
using UnityEngine;

namespace Solvenex
{
    public class Weapon_SoulReaper : MonoBehaviour
    {
        private DDSystem ddSystem;

        Equipment weapon;
        private BagSystem owner_bag;

        private int weapon_atk;

        void Start()
        {
            weapon = this.GetComponent<Equipment>();
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        }

        void Update()
        {
            if (weapon.owner == null)
            {
                return;
            }
            if (owner_bag == null)
            {
                // The bag is fetched on the first owned frame, which then returns; attack is
                // applied from the next frame.
                owner_bag = ddSystem.bagMgr.GetBagSystem(weapon.owner.NetId);
                return;
            }
            int soul = owner_bag.GetSoul();

            int bass_atk = 15;
            // Truncated and capped: soul 500 gives 15 + 30 = 45, and soul 1017 first reaches 76.
            int atk = (int)(bass_atk + soul * 6 / 100f);

            if (atk >= 76)
            {
                atk = 76;
            }

            if (atk != weapon_atk)
            {
                weapon.basicAttributes[0].value = atk;
                weapon.owner.PickUpRectfyProper();
                weapon_atk = atk;
            }
        }
    }
}
