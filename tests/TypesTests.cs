/*
 * Checks that AnimatorCtrlSystem ramps two animators from 0.5 to 2.5 with the same duration, one
 * by Late_Climb and one by the default curve, sampling after 24, 45 and 65 frames.
 */
using Solvenex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TypesTests
    {
        [Fact]
        public void LateClimbHoldsTheStartSpeedForHalfTheTimeThenClimbsAlongTheCosineCurve()
        {
            Engine.Reset();
            var sys = new GameObject("SingleSystem").AddComponent<AnimatorCtrlSystem>();
            var animator = new GameObject("monster").AddComponent<Animator>();
            var other = new GameObject("boss").AddComponent<Animator>();
            Engine.Step(1);

            sys.ctrlAnimatorSpeed(animator, 1f, 0.5f, 2.5f, CalculateMethod.Late_Climb);
            sys.ctrlAnimatorSpeed(other, 1f, 0.5f, 2.5f);
            Engine.Step(24);
            Assert.Equal(0.5f, animator.speed, 4);
            Assert.True(other.speed > 0.6f);

            Engine.Step(21);
            // At 45 frames the default curve is three quarters done (about 1.735), while
            // Late_Climb, having held for half, is halfway up its climb: 2(1 − cos π/4) + 0.5 ≈
            // 1.086.
            float climbed = 2f * (1f - Mathf.Cos(Mathf.PI / 4f)) + 0.5f;
            Assert.Equal(climbed, animator.speed, 3);
            Assert.Equal(2f * (1f - Mathf.Cos(Mathf.PI / 2f * 0.75f)) + 0.5f, other.speed, 3);

            Engine.Step(20);
            Assert.Equal(2.5f, animator.speed, 4);
            Assert.Equal(2.5f, other.speed, 4);
        }
    }
}
