/*
 * Keeps a remote teammate's animator in step with the networked state. On clients that do not own
 * the hero, when the animator is not mid-transition and the synced state hash differs from the
 * playing one, it cross-fades to the synced state over 0.05 s, provided IsCanFellDown allows it.
 */
namespace Solvenex
{
    public class TeammateAnim : HeroAnim
    {
        public TeammateAnim()
            : base()
        { }

        protected override void Update()
        {
            base.Update();

            if (!hero.photonView.isActived)
                return;

            HeroStatePun hero_stat = (HeroStatePun)hero.entity_state;
            if (!hero.IsOwner && !animator.IsInTransition(0))
            {
                if (hero_stat.animator_cur_state != cur_stateInfo.fullPathHash)
                {
                    if (IsCanFellDown(hero_stat.animator_cur_state))
                        animator.CrossFade(hero_stat.animator_cur_state, 0.05f);
                    else
                        return;
                }
            }
        }
    }
}
