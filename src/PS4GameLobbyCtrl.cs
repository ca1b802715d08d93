using System.Security.Cryptography;
using UnityEngine;
using MiniJSON;

using UnityEngine.SceneManagement;

#if UNITY_PS4
using Sony.NP;
#endif

namespace Solvenex
{
    public class PS4GameLobbyCtrl : NetworkGameLobbyCtrl
    {

    }
}
