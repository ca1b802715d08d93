/*
 * Declares fifteen empty subclasses of AI_Monster_Hotfix_Base, which itself derives from
 * MonsterAI. The base overrides the Start, Update, targeting, movement, attack and hit hooks only
 * to call the MonsterAI implementation. Because the subclasses add nothing, each one behaves
 * exactly like MonsterAI through these hooks. The base also carries empty Awake and OnDestroy
 * methods and five empty public methods that take a string.
 */
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// All fifteen numbered subclasses are empty, so each inherits every member of
    /// AI_Monster_Hotfix_Base unchanged.
    /// </summary>
    public class AI_Monster_Hotfix_1 : AI_Monster_Hotfix_Base
    {
    }

    public class AI_Monster_Hotfix_2 : AI_Monster_Hotfix_Base
    {
    }

    public class AI_Monster_Hotfix_3 : AI_Monster_Hotfix_Base
    {
    }

    public class AI_Monster_Hotfix_4 : AI_Monster_Hotfix_Base
    {
    }
    public class AI_Monster_Hotfix_5 : AI_Monster_Hotfix_Base
    {
    }

    public class AI_Monster_Hotfix_6 : AI_Monster_Hotfix_Base
    {
    }
    public class AI_Monster_Hotfix_7 : AI_Monster_Hotfix_Base
    {
    }
    public class AI_Monster_Hotfix_8 : AI_Monster_Hotfix_Base
    {
    }
    public class AI_Monster_Hotfix_9 : AI_Monster_Hotfix_Base
    {
    }
    public class AI_Monster_Hotfix_10 : AI_Monster_Hotfix_Base
    {
    }
    public class AI_Monster_Hotfix_11 : AI_Monster_Hotfix_Base
    {
    }
    public class AI_Monster_Hotfix_12 : AI_Monster_Hotfix_Base
    {
    }
    public class AI_Monster_Hotfix_13 : AI_Monster_Hotfix_Base
    {
    }
    public class AI_Monster_Hotfix_14 : AI_Monster_Hotfix_Base
    {
    }
    public class AI_Monster_Hotfix_15 : AI_Monster_Hotfix_Base
    {
    }
    /// <summary>
    /// Every override here forwards straight to MonsterAI, so the order and outcome of each hook is
    /// whatever the base class does.
    /// </summary>
    public class AI_Monster_Hotfix_Base : MonsterAI
    {
        /// <summary>
        /// Unity calls Awake and OnDestroy by name; both bodies here are empty.
        /// </summary>
        protected void Awake()
        {
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();
        }

        protected void OnDestroy()
        {
        }

        protected override void AnimalChangeToMonsterInit()
        {
            base.AnimalChangeToMonsterInit();
        }

        protected override void attack()
        {
            base.attack();
        }

        protected override void BeAttackedManyTimes()
        {
            base.BeAttackedManyTimes();
        }

        protected override void discoverTarget()
        {
            base.discoverTarget();
        }

        protected override void move()
        {
            base.move();
        }

        protected override void notFoundTarget()
        {
            base.notFoundTarget();
        }

        protected override void resetTarget()
        {
            base.resetTarget();
        }

        /// <summary>
        /// The five AnimEvent methods are public, take one string and do nothing as written; a
        /// single string is a parameter form that Unity animation events can pass to a method they
        /// call by name.
        /// </summary>
        public void AnimEvent_1(string data)
        {
        }

        public void AnimEvent_2(string data)
        {
        }

        public void AnimEvent_3(string data)
        {
        }

        public void AnimEvent_4(string data)
        {
        }

        public void AnimEvent_5(string data)
        {
        }
    }
}
