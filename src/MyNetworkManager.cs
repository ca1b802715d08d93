/*
 * A NetworkManager subclass with only a blank constructor.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Solvenex
{
public class MyNetworkManager : NetworkManager {

    public MyNetworkManager()
    {

    }
}
}
