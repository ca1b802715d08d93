/*
 * Adds no behavior of its own: Start and Update only call the base implementations.
 */
using UnityEngine;

namespace Solvenex
{
    public class Skill_Holy_Light : ExtraObjInNet
    {
        protected override void Start ()
        {
            base.Start ();
        }

        protected override void Update ()
        {
            base.Update ();
        }
    }
}
