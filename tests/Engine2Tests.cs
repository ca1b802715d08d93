using System;
using System.IO;
using Solvenex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Physics 2D triggers, scenes and PlayerPrefs, through the game's own classes.</summary>
    public class Engine2Tests
    {
        /// <summary>A fresh world whose saved data lives in a new empty folder.</summary>
        private static void FreshWorld()
        {
            // The "N" format writes the Guid as 32 hex digits with no hyphens, so each call makes
            // a folder that no earlier run has used.
            string dir = Path.Combine(Path.GetTempPath(), "engine2-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            Engine.Reset();
        }

        /// <summary>A solid box with a body that moves right at 6 units a second.</summary>
        private static GameObject MovingBody(string tag, float x)
        {
            var go = new GameObject(tag) { tag = tag };
            go.transform.position = new Vector3(x, 0f, 0f);
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            // Kinematic, as in Unity, means forces and contacts do not change the body's motion,
            // so the velocity set below carries it steadily at 0.1 units a step.
            var body = go.AddComponent<Rigidbody2D>();
            body.isKinematic = true;
            body.velocity = new Vector2(6f, 0f);
            return go;
        }

        [Fact]
        public void HeroShadowWalkingIntoTrapTriggerSetsTheTrapOff()
        {
            FreshWorld();
            var trap = new GameObject("trap");
            var animator = trap.AddComponent<Animator>();
            var trigger = new GameObject("trigger");
            trigger.transform.SetParent(trap.transform);
            trigger.AddComponent<BoxCollider2D>().isTrigger = true;
            trigger.AddComponent<TrapTrigger>();
            // The shadow box starts 3 units left of the trigger, which sits at the trap's origin.
            MovingBody("hero_shadow", -3f);

            Engine.Step(20);   // a third of a second: 2 units, not there yet
            Assert.False(animator.GetCurrentAnimatorStateInfo(0).IsName("activate"));
            // Twenty more steps put the body at x = 1, so it has passed over the origin and
            // entered the trigger.
            Engine.Step(20);
            // The full path hash includes the layer name, so this passes only for the activate
            // state on the base layer.
            Assert.Equal(Animator.StringToHash("Base Layer.activate"), animator.GetCurrentAnimatorStateInfo(0).fullPathHash);
        }

        [Fact]
        public void DetectorBoxGrowsWhileABodyIsInsideAndShrinksWhenItLeaves()
        {
            FreshWorld();
            var detector = new GameObject("detector");
            var box = detector.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(1f, 1f);
            detector.AddComponent<ColliderBiggerDetector>();
            // The body starts at x = -2. With its half-width of 0.25 and the detector's 0.5, the
            // two overlap while x lies between -0.75 and 0.75.
            var other = MovingBody("mBody_collider", -2f);

            Engine.Step(25);   // x = 0.5: inside
            // Assert.Equal on a Vector2 goes through its IEquatable Equals, which compares each
            // component exactly, unlike the stub's ==, which allows a small distance.
            Assert.Equal(new Vector2(1.2f, 1.2f), box.size);
            Engine.Step(35);   // x = 4: gone out
            // At x = 4 the body is clear even of the grown box, whose reach is 0.6 plus 0.25, or
            // 0.85 from the centre.
            Assert.Equal(new Vector2(1f, 1f), box.size);

            // A layer pair that ignores each other never meets.
            other.transform.position = new Vector3(0f, 0f, 0f);
            other.layer = LayerMask.NameToLayer("UI");
            // The detector stays on layer 0, the layer a new GameObject gets, so ignoring the pair
            // (0, UI) stops the overlapping body from being reported.
            Physics2D.IgnoreLayerCollision(0, other.layer);
            // With zero velocity the body sits on the detector for all five steps, so only the
            // layer mask can explain the unchanged size.
            other.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            Engine.Step(5);
            Assert.Equal(new Vector2(1f, 1f), box.size);
        }

        [Fact]
        public void LoadingASceneDropsTheOldOneButKeepsTheFpsChecker()
        {
            FreshWorld();
            SceneManager.Register("MainMenu", () =>
            {
                new GameObject("menu");
                new GameObject("FPSChecker").AddComponent<FPSChecker>();
            });
            // Registration order matches the build index checked below: StartStage, registered
            // second, has index 1.
            SceneManager.Register("StartStage", () => new GameObject("stage"));

            SceneManager.LoadScene("MainMenu");
            Engine.Step(2);
            Assert.Equal("MainMenu", SceneManagerHelper.ActiveSceneName);
            Assert.NotNull(GameObject.Find("menu"));

            SceneManager.LoadScene("StartStage");
            Assert.Equal("MainMenu", SceneManagerHelper.ActiveSceneName);   // loads on the next frame
            Engine.Step(1);
            Assert.Equal("StartStage", SceneManagerHelper.ActiveSceneName);
            Assert.Equal(1, SceneManagerHelper.ActiveSceneBuildIndex);
            Assert.Null(GameObject.Find("menu"));
            Assert.NotNull(GameObject.Find("stage"));
            Assert.NotNull(FPSChecker.Instance);   // kept by its own DontDestroyOnLoad
        }

        [Fact]
        public void AsyncSceneLoadWaitsForActivation()
        {
            FreshWorld();
            SceneManager.Register("MainMenu", () => new GameObject("menu"));
            AsyncOperation op = SceneManager.LoadSceneAsync("MainMenu");
            op.allowSceneActivation = false;

            Engine.Step(10);
            Assert.False(op.isDone);
            Assert.Equal(0.9f, op.progress);
            Assert.Null(GameObject.Find("menu"));

            op.allowSceneActivation = true;
            // One step after activation is allowed finishes the load and builds the scene's
            // objects.
            Engine.Step(1);
            Assert.True(op.isDone);
            Assert.Equal("MainMenu", SceneManagerHelper.ActiveSceneName);
            Assert.NotNull(GameObject.Find("menu"));
        }

        [Fact]
        public void FpsCheckerFindsItsAverageAgainAfterTheStoreIsReloaded()
        {
            FreshWorld();
            var first = new GameObject("FPSChecker").AddComponent<FPSChecker>();
            Engine.Step(1);
            Assert.Equal(55f, first.AverageFPS);   // nothing stored yet: its default
            first.SetDefaultFps(42f);
            Object.Destroy(first.gameObject);      // OnDestroy stores the average
            // Destroy takes effect at the end of the frame, as in Unity, so a step is needed
            // before OnDestroy runs.
            Engine.Step(1);
            Application.Quit();                    // quitting writes the store, as Unity does
            Engine.Step(1);

            Engine.Reset();                        // a new run: the store is read from its file again
            var second = new GameObject("FPSChecker").AddComponent<FPSChecker>();
            Engine.Step(1);
            Assert.Equal(42f, second.AverageFPS);
        }
        [Fact]
        public void ClipEventFiresOnlyOnceDelayStartAnimationLetsTheStateRun()
        {
            FreshWorld();
            // The clip is 0.5 s long and loops, with its event halfway through; the event names
            // ExecuteLight, and the assertions below rely on it turning the light on.
            var clip = new AnimationClip { name = "flicker", length = 0.5f, isLooping = true };
            clip.AddEvent(new AnimationEvent { functionName = "ExecuteLight", time = 0.25f });
            var lamp = new GameObject("lamp");
            var light = lamp.AddComponent<Light>();
            lamp.AddComponent<LightCtrl>();
            var animator = lamp.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController("lamp", clip);
            animator.Play("flicker");
            lamp.AddComponent<DelayStartAnimation>().delay_time = 1f;
            // The light is disabled last, so during the steps below only the clip event can turn
            // it back on.
            light.enabled = false;

            Engine.Step(66);   // 1.1 s: held at speed 0 for the first second
            Assert.False(light.enabled);
            Engine.Step(12);   // 0.3 s into the state: the event at 0.25 s has run
            Assert.True(light.enabled);
        }
    }
}
