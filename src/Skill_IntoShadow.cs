/*
 * Sets destroy_timer to 3 at init. Only on the client that owns the network object, it turns a
 * Hero owner into the shadow animal form.
 */
using UnityEngine;

namespace Solvenex
{
    public class Skill_IntoShadow : ExtraObjInNet
    {
        protected override void Start ()
        {
            base.Start ();
        }

        protected override void InitExtraObj ()
        {
            base.InitExtraObj ();
            destroy_timer = 3.0f;
            if (owner_net.isMine) {//只有自己有权限变身
                var hero = owner_net.GetComponent<Hero> ();
                if (hero != null) {
                    hero.becomeAnimal (CharaAnimType.CharaShadow);
                }
            }

        }


    }
}
