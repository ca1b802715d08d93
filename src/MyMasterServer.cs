/*
 * An empty MonoBehaviour with only a blank constructor.
 */
using UnityEngine;

namespace Solvenex
{
public class MyMasterServer : MonoBehaviour {
    public MyMasterServer()
    {

    }
}
}
