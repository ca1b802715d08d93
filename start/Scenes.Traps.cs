using Solvenex;
using UnityEngine;
using static Start.Build;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>A spear trap in the floor of a hall, below where the heroes walk in: every three
        /// seconds its spears shoot up (the activate clip switches its hit box on) and strike whoever
        /// stands over it. Its loop runs on the master; its PhotonAnimatorView plays the strike on the
        /// other clients, where it strikes their own heroes.</summary>
        static void SpearTrap(GameStage stage, Vector3 at)
        {
            GameObject trap = View(Obj("spear_trap", stage.transform.Find("entity/other")), 42);
            trap.transform.position = at;
            Transform noumenon = Obj("noumenon", trap.transform, typeof(SpriteRenderer)).transform;
            BoxCollider2D spears = Obj("damageObject", noumenon, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
            spears.isTrigger = true;
            spears.size = new Vector2(1.2f, 1f);
            spears.enabled = false;
            spears.gameObject.tag = "eDamage_collider";
            DamageInfo info = spears.gameObject.AddComponent<DamageInfo>();
            info.damage_width = 1f;
            info.action_name = "spear_trap";
            var idle = new AnimationClip { name = "idle", length = 0.5f };
            var activate = new AnimationClip { name = "activate", length = 0.6f };
            activate.SetCurve("noumenon/damageObject", typeof(BoxCollider2D), "m_Enabled", Switch(0.1f, 0.4f));
            var controller = new RuntimeAnimatorController("spear_trap", new[] { idle, activate });
            controller.AddTransition("activate", "idle");
            trap.AddComponent<Animator>().runtimeAnimatorController = controller;
            trap.GetComponent<PhotonView>().ObservedComponents.Add(trap.AddComponent<PhotonAnimatorView>());
            trap.AddComponent<SpearTrap>().damage = 40;
        }
    }
}
