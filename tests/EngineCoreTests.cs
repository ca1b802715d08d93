/*
 * Tests of the engine's frame stepping against game components: a wall that moves after a delay, a
 * queued-action executor, bit-packed player state read back through DataStream, and a camera's
 * blur and shake. Each engine-driven test starts with Engine.Reset and then advances time only
 * through Engine.Step, so every assertion lands on a known frame count.
 */
using System.Collections.Generic;
using Hunter.Pun;
using Solvenex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class EngineCoreTests
    {
        private static GameObject WallAsset(Vector3 target) => Engine.BuildAsset(() =>
        {
            var go = new GameObject("Wall");
            go.AddComponent<WallColliderDelaySetPosition>().targetPos = target;
            return go;
        });

        [Fact]
        public void InstantiatedWallMovesToItsTargetOneScaledSecondAfterStart()
        {
            Engine.Reset();
            var prefab = WallAsset(new Vector3(3f, 4f, 0f));
            var room = new GameObject("Room");
            room.transform.position = new Vector3(10f, 0f, 0f);
            // Parented to the room at x=10, so the wall's local target (3,4,0) ends up at world
            // (13,4,0).
            var wall = Object.Instantiate(prefab, room.transform);

            Engine.Step(58);
            Assert.Equal(new Vector3(10f, 0f, 0f), wall.transform.position);
            Engine.Step(4);
            Assert.Equal(new Vector3(13f, 4f, 0f), wall.transform.position);
            Assert.Equal(new Vector3(0f, 0f, 0f), prefab.transform.localPosition);

            // At half time scale, the same delay falls between frame 100 and frame 130 in the
            // assertions below.
            Time.timeScale = 0.5f;
            var slow = Object.Instantiate(prefab);
            Engine.Step(100);
            Assert.Equal(Vector3.zero, slow.transform.localPosition);
            Engine.Step(30);
            Assert.Equal(new Vector3(3f, 4f, 0f), slow.transform.localPosition);
        }

        [Fact]
        public void ExecutorRunsQueuedActionsThirtyAFrameOnceItsObjectIsActive()
        {
            Engine.Reset();
            int ran = 0;
            // Queued before any Executor exists, so the actions wait in the queue until the host
            // component runs.
            for (int i = 0; i < 45; i++) Executor.EnqueueAction(() => ran++);
            var host = new GameObject("Executor");
            host.SetActive(false);
            host.AddComponent<Executor>();

            // An inactive host runs nothing; once it is active, 30 actions run in the first frame
            // and the remaining 15 in the next.
            Engine.Step(1);
            Assert.Equal(0, ran);
            host.SetActive(true);
            Engine.Step(1);
            Assert.Equal(30, ran);
            Engine.Step(1);
            Assert.Equal(45, ran);
        }

        [Fact]
        public void PackedPlayerStateReadsBackThroughDataStream()
        {
            var alive = new CompressInfo(true);
            var hp = new CompressInfo(0, 0, 100);
            var pos = new CompressInfo(Vector3.zero, -50, 50, 0.1f);
            var name = new CompressInfo("Hunter");
            var layout = new List<CompressInfo> { alive, hp, pos, name };
            // 1 bit for the bool, 7 bits for 101 values from 0 to 100, 3×10 bits for 1000 steps of
            // 0.1 across -50..50, and 8+6×8 bits for the length byte and "Hunter".
            int bits = DataStream.GetBitSize(layout);
            Assert.Equal(1 + 7 + 30 + 56, bits);

            // What DataStream's writer does for each kind: ints as offsets from min, floats as
            // accuracy steps from min (rounded up), strings with a length byte.
            var writer = new BitWriter();
            writer.ReInit(bits);
            writer.Write(true);
            writer.Write(73 - hp.min, hp.bitSize);
            foreach (float axis in new[] { 12.34f, -3.3f, 0f })
                writer.Write(Mathf.CeilToInt((axis - pos.min) / pos.accuracy), pos.bitSize / 3);
            writer.Write("Hunter".Length, 8);
            writer.Write("Hunter", name);
            byte[] packet = writer.GetData(bits);
            // 94 bits round up to 12 bytes.
            Assert.Equal(12, packet.Length);

            var stream = new DataStream();
            stream.ReSetReader(packet);
            Assert.Equal(true, stream.Read(alive));
            Assert.Equal(73, stream.Read(hp));
            var p = (Vector3)stream.Read(pos);
            Assert.InRange(p.x, 12.34f, 12.34f + 0.1f);
            Assert.InRange(p.y, -3.3f, -3.3f + 0.1f);
            Assert.InRange(p.z, 0f, 0.1f);
            Assert.Equal("Hunter", stream.Read(name));
        }

        [Fact]
        public void CameraBuiltInASceneFindsItsImageEffectsInAwakeAndSettlesAfterAShake()
        {
            Engine.Reset();
            SceneManager.Register("Stage", () =>
            {
                // As in a scene file: the effects come after CameraEffectCtrl, whose Awake looks them up.
                var cam = new GameObject("Main Camera") { tag = "MainCamera" };
                cam.AddComponent<Camera>().orthographicSize = 6f;
                cam.AddComponent<CameraEffectCtrl>();
                cam.AddComponent<BlurOptimized>().enabled = false;
                cam.transform.localPosition = new Vector3(0f, 0f, -10f);
            });
            SceneManager.LoadScene("Stage");
            // One frame lets the loaded scene's objects run Awake.
            Engine.Step(1);
            var ctrl = Object.FindObjectOfType<CameraEffectCtrl>();
            var blur = ctrl.GetComponent<BlurOptimized>();

            ctrl.blurCamera(true);
            Assert.True(blur.enabled);
            // By now blurSize has settled near 0.8.
            Engine.Step(60);
            Assert.InRange(blur.blurSize, 0.79f, 0.81f);

            // The test only fixes the outcome: the camera is shaking 3 frames later, stays within
            // 0.1 of its rest position, and returns exactly to it within 13 frames.
            ctrl.shakeCam(0.15f, 0.1f);
            Engine.Step(3);
            Assert.True(ctrl.IsShaking);
            Assert.InRange((ctrl.transform.localPosition - new Vector3(0f, 0f, -10f)).magnitude, 0f, 0.1f);
            Engine.Step(10);
            Assert.False(ctrl.IsShaking);
            Assert.Equal(new Vector3(0f, 0f, -10f), ctrl.transform.localPosition);
        }
    }
}
