/*
 * Defines a MonoBehaviour whose Start and Update methods are empty.
 */
using UnityEngine;

public class ServerListUnit : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
