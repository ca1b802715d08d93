/*
 * Overrides Start, InitExtraObj and Update of ExtraObjInNet, with each override only forwarding to
 * the base implementation. So the object behaves like its base class; the three private methods
 * have empty bodies.
 */
using Newtonsoft.Json;
using TeamUtility.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace Solvenex
{
    public class Skill_HotFix_1 : ExtraObjInNet
    {
        // Use this for initialization
        protected override void Start()
        {
            base.Start();
        }

        protected override void InitExtraObj()
        {
            base.InitExtraObj();
        }

        // Update is called once per frame
        protected override void Update()
        {
            base.Update();
        }

        private void Function_1()
        {

        }

        private void Function_2()
        {

        }

        private void Function_3()
        {
            
        }
    }
}
