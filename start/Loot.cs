using Solvenex;
using UnityEngine;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// What a monster's death may leave by name besides coins and food: the passive props of the
    /// start's prop lists (the sapphire, the flame elf) and the souls (SoulMgr's three names).
    /// </summary>
    public static class Loot
    {
        public static void Register()
        {
            Resources.Register(Props.CommonCategory.Sapphire.ToString(), Sapphire);
            Resources.Register(Props.ElfCategory.Flame_Elf.ToString(), FlameElf);
            Resources.Register("Soul", () => SoulPrefab("Soul", 1));
            Resources.Register("Soul_Mid", () => SoulPrefab("Soul_Mid", 5));
            Resources.Register("Soul_Big", () => SoulPrefab("Soul_Big", 10));
        }

        /// <summary>A passive prop lying in the stage, picked up by key: its kind and texts.</summary>
        static Props Passive(string name, Props.PassiveType type, string shown, string intro)
        {
            Props props = Play.LyingItem(name).AddComponent<Props>();
            props.itemName = name;
            props.index_str = name;
            props.props_type = Props.PropsType.Passive;
            props.passive_type = type;
            props.icon = Resources.Load<Sprite>("Props/" + name);
            props.itemNameForShow = Text(shown);
            props.intro = Text(intro);
            props.pickupDialog = Text(shown);
            return props;
        }

        /// <summary>The sapphire, a common prop: each one held (up to ten) adds 2 to the hero's defence.</summary>
        static GameObject Sapphire()
        {
            Props props = Passive("Sapphire", Props.PassiveType.Common, "Sapphire", "Defence +2");
            props.common_category = Props.CommonCategory.Sapphire;
            props.gameObject.AddComponent<PropsCommon>().attr = new Equipment.EquipAttribute { type = Equipment.EquipAttributeType.DEFENCE, value = 2 };
            return props.gameObject;
        }

        /// <summary>The flame elf: once picked up it follows its hero from stage to stage, and every three
        /// seconds strikes what is before it (its attack clip switches its hit box on), for its damage and
        /// its hero's attack; its light is lit while it has a hero.</summary>
        static GameObject FlameElf()
        {
            Props props = Passive("Flame_Elf", Props.PassiveType.Elf, "Flame Elf", "A little fire that fights beside you.");
            props.elf_category = Props.ElfCategory.Flame_Elf;
            GameObject go = props.gameObject;
            BoxCollider2D hitBox = Obj("damageObject", go.transform.Find("noumenon"), typeof(BoxCollider2D), typeof(DamageInfo)).GetComponent<BoxCollider2D>();
            hitBox.isTrigger = true;
            hitBox.enabled = false;
            hitBox.size = new Vector2(1.5f, 1f);
            hitBox.gameObject.tag = "mDamage_collider";
            hitBox.GetComponent<DamageInfo>().attack_effect = string.Empty;
            Animator animator = Anim(go, "idle", "attack:0.5>idle");
            foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips)
                if (clip.name == "attack")
                    clip.SetCurve("noumenon/damageObject", typeof(BoxCollider2D), "m_Enabled", Switch(0.2f, 0.4f));
            Flame_Elf elf = go.AddComponent<Flame_Elf>();
            elf.damage = 5;
            elf.hard_value = 1;
            elf.light_obj = Obj("light", go.transform, typeof(SpriteRenderer));
            elf.light_obj.SetActive(false);
            return go;
        }

        /// <summary>The burst of colour an elf picked up (or a magic potion drunk) gives off: its particles
        /// and light take the colour, and half a second later it fades.</summary>
        public static GameObject ColorExplode()
        {
            ColorExplodeEffect burst = Obj("colorExplodeEffect").AddComponent<ColorExplodeEffect>();
            burst.partical_inner = Obj("inner", burst.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            burst.partical_smoke = Obj("smoke", burst.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            burst.partical_light = Obj("light", burst.transform, typeof(Light)).GetComponent<Light>();
            burst.duration = 0.5f;
            burst.effect_se = string.Empty;
            return burst.gameObject;
        }

        /// <summary>A soul a monster drops: a hero whose feet touch it picks it up, and its value goes to
        /// every hero's souls.</summary>
        static GameObject SoulPrefab(string name, int value)
        {
            GameObject go = Obj(name, null, typeof(PhotonView), typeof(Rigidbody2D));
            go.GetComponent<Rigidbody2D>().gravityScale = 0;
            Obj("noumenon", go.transform, typeof(SpriteRenderer), typeof(BoxCollider2D));
            Obj("shadow", go.transform, typeof(BoxCollider2D), typeof(ItemCollidePickup)).GetComponent<BoxCollider2D>().isTrigger = true;
            go.AddComponent<DropEntity>();
            Soul soul = go.AddComponent<Soul>();
            soul.itemName = name;
            soul.value = value;
            return go;
        }
    }
}
