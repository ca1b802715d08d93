/*
 * Takes its hero from the sibling TeammateWereWolfAI's teammate.
 */
using UnityEngine;

namespace Solvenex
{
    public class TeammateWereWolfAnim : TeammateAnim
    {
        void Start()
        {
            hero = GetComponent<TeammateWereWolfAI>().GetTeammate();

        }
    }
}
