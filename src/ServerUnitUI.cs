/*
 * Declares a MonoBehaviour in the Solvenex namespace with no fields or methods.
 */
using Steamworks;
using TMPro;
using UnityEngine;

namespace Solvenex
{
    public class ServerUnitUI : MonoBehaviour
    {

    }
}
