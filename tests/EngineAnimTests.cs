using System;
using System.IO;
using Solvenex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Start.Tests
{
    /// <summary>The Animator's default state, exit-time transitions and curves, as the start's hero uses them.</summary>
    public class EngineAnimTests
    {
        /// <summary>A returning record's run: the start stage knocks the heroes down as it opens; the hero's
        /// controller takes it from fellDown back to idle when the clip ends. An attack (K) switches the
        /// hit box on by its clip's curve during the swing only, and goes back to idle when it ends.</summary>
        [Fact]
        public void HeroGetsUpAndAttacksBackToIdleWithItsHitBoxOnDuringTheSwing()
        {
            Launch.WithSave("returning");
            Launch.Run(Launch.ToStartStage);
            HeroAnim anim = null;
            for (int i = 0; i < 900 && (anim == null || !anim.IsFellDown()); i++)
            {
                Program.Run("frames 1");
                anim = DDSystem.Instance.GetLocalPlayer()?.GetComponent<HeroAnim>();
            }
            Assert.True(anim.IsFellDown());
            Program.Run("frames 50");   // what is left of the clip (three quarters of a second)
            Assert.True(anim.IsIdle());

            for (int i = 0; i < 600 && DDSystem.Instance.inputCtrl.inputLayer != InputController.InputLayer.GAME; i++)
                Program.Run("frames 1");   // the hero's opening line; then the keys move it
            Program.Run("frames 30");
            BoxCollider2D hitBox = anim.transform.Find("noumenon/damageObject").GetComponent<BoxCollider2D>();
            Assert.False(hitBox.enabled);
            Program.Run("press K");
            Program.Run("frames 12");   // into the swing
            Assert.True(anim.isCommonAttack());
            Assert.True(hitBox.enabled);
            Program.Run("frames 30");   // the clip has ended
            Assert.True(anim.IsIdle());
            Assert.False(hitBox.enabled);
        }
    }
}
