/*
 * Empty MonoBehaviour: its constructor, Start and Update do nothing.
 */
using UnityEngine;

/// <summary>
/// 游戏过程检查
/// </summary>
public class GamePlayTimeChecker : MonoBehaviour
{

    public GamePlayTimeChecker()
    {
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
