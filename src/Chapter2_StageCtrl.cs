using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the start positions for chapter 2; it has no behaviour of its own.
/// </summary>
public class Chapter2_StageCtrl : MonoBehaviour
{
    public List<GameObject> start_pos_list;

    // Use this for initialization
    void Start()
    {

    }
}
