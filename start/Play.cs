using System.Collections.Generic;
using Solvenex;
using UnityEngine;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// What a run is played with: the monsters of the stages, as their prefabs hold them, and where
    /// the stages place them.
    /// </summary>
    public static class Play
    {
        public static void Register()
        {
            Resources.Register("Slime", Slime);
            Resources.Register("UI/DamageValue", DamageValue);
            // The coin a hero picks up rises over its head, then flies to its purse on the status panel.
            Resources.Register("UI/Game/money", () => Obj("money", null, typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(GetMoneyAnim)));
            Resources.Register("UI/Game/money_fly", () => Obj("money_fly", null, typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(GetMoneyFlyAnim)));
        }

        /// <summary>The start stage's monsters: a slime a few steps right of the spawn points.</summary>
        public static void StartStage(GameStage stage)
        {
            // The master makes the stage's monsters over the network, so that every client has them.
            GameObject slime = PhotonNetwork.Instantiate("Slime", new Vector3(5f, 0f, 0f), Quaternion.identity, 0);
            slime.name = "Slime";
            slime.transform.SetParent(stage.transform.Find("entity/monster"), true);
            // The controller's entry state.
            slime.GetComponent<Animator>().Play("idle");
        }

        /// <summary>A damage number: its text, and the clips that show it rising on either side and then
        /// free it for reuse.</summary>
        static GameObject DamageValue()
        {
            GameObject go = Obj("DamageValue", null, typeof(TextMesh));
            var states = new List<string>();
            foreach (string side in new[] { "right", "left" })
            {
                states.Add("display_add_" + side + "@DestroySelf");
                states.Add("display_critical_" + side + "@DestroySelf");
                for (int r = 0; r < 3; r++)
                    states.Add("display_" + side + "_" + r + "@DestroySelf");
                foreach (string element in new[] { "fire", "lightning", "ice", "poison", "chain" })
                    states.Add("display_" + element + "_" + side + "@DestroySelf");
            }
            Anim(go, states.ToArray());
            go.AddComponent<Solvenex.DamageValue>();
            return go;
        }

        /// <summary>A slime: its body that is hit, its hit box, its shadow, its table data (30 HP,
        /// sure to drop coins) and its AI; its animator's clips (waking, hurt, death).</summary>
        static GameObject Slime()
        {
            GameObject go = Obj("Slime", null, typeof(PhotonView), typeof(Rigidbody2D));
            go.GetComponent<Rigidbody2D>().gravityScale = 0;
            Transform noumenon = Obj("noumenon", go.transform, typeof(BoxCollider2D), typeof(BodyCollideDetector)).transform;
            noumenon.GetComponent<BodyCollideDetector>().special_beAtkEffect = string.Empty;
            BoxCollider2D hitBox = Obj("damageObject", noumenon, typeof(BoxCollider2D), typeof(DamageInfo)).GetComponent<BoxCollider2D>();
            hitBox.isTrigger = true;
            hitBox.enabled = false;
            hitBox.gameObject.tag = "eDamage_collider";
            Obj("body", noumenon, typeof(SpriteRenderer));
            Obj("shadow", go.transform, typeof(BoxCollider2D));
            Monster monster = go.AddComponent<Monster>();
            monster.unLockPropsList = new List<Props>();
            monster.unLockEquipList = new List<Equipment>();
            MonsterData data = go.AddComponent<MonsterData>();
            data.Name = "Slime";
            data.Manual_Name = "Slime";
            data.hp = 30;
            data.attack = 5;
            data.Speed = 100;
            data.Attack_Dis = 100;
            data.coinDropNum = 1;
            data.coinDropProp = 100;
            // "idle" first: the controller's entry state.
            Anim(go, "idle", "move", "run", "rest", "attack0@HitBoxOff,ToIdle", "beAttackedA:0.3@ToIdle", "beAttackedB:0.3@ToIdle", "beKnockedDown:0.6@ToIdle", "die:0.6");
            go.AddComponent<MonsterAnim>();
            go.AddComponent<AI_Slime>();
            go.AddComponent<Clips>();
            return go;
        }
    }
}
