/*
 * Plays a prop's activation effect: Actived cross-fades the Animator into the "actived" state and
 * restarts the child particle system, fetching both components itself when called before Start.
 */
using UnityEngine;

/**
 * @brief 道具特效切换控制
 *
 */
public class UIPropsEffect : MonoBehaviour
{
    /*** 闪光开始粒子组件 ***/
    private ParticleSystem shinystart_ps;
    /*** 道具激活特效动画机 ***/
    private Animator anim;

    // Use this for initialization
    private void Start()
    {
        anim = GetComponent<Animator>();
        shinystart_ps = transform.Find("GameObject").GetComponent<ParticleSystem>();
    }

    /**
     * @brief 激活特效
     * @details 关闭当前动画，进入到道具激活的动画状态，开始粒子组件
     */
    public void Actived()
    {
        if (null == anim)
        {
            anim = GetComponent<Animator>();
        }

        if (null == shinystart_ps)
        {
            shinystart_ps = transform.Find("GameObject").GetComponent<ParticleSystem>();
        }

        anim.CrossFade("actived", 0.01f);
        shinystart_ps.Play();
    }
}
