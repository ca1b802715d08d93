/*
 * Base for the possible-object components. DisableAllObject does nothing here, and
 * PossibleChoiceObject.setActive calls it on nested components so each subclass disables its own
 * contents.
 */
using UnityEngine;

namespace Solvenex
{
    //是为了解决共享内存不同步的问题，所以设定一次随机可能性的结果值不变。
    //解决方案为：所有的obj都返回到一个随机把控的地方，然后在最前来确定最后的座位位置，
    //接着把确定的物体从集合中返回，然后删除所有剩下的物体
    //由于物体随着场景的分割出生，所以需要所有物体先预生成，预删除，所以为了将所有物体归类整理
    //加入该父类，在场景大小区块运行完最后一个物体产生位置后 ，
    //才运行该类来归类物体，归类结束后，才运行选择一个物体产生，返回位置，删除多余的敌人运算
    //1为总开关，所以物体出来前，即使是owner还是不是owner，都不会产生物体。等1完成后，
    //2，多一个delaycoroutine coroutine延时1秒删除，这样就不会覆盖掉其他延时过程
    public class PossibleObjectBase : MonoBehaviour
    {
        public virtual void DisableAllObject()
        {

        }
    }
}
