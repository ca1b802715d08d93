using Solvenex;
using UnityEngine;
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
            var wall = Object.Instantiate(prefab, room.transform);

            Engine.Step(58);
            Assert.Equal(new Vector3(10f, 0f, 0f), wall.transform.position);
            Engine.Step(4);
            Assert.Equal(new Vector3(13f, 4f, 0f), wall.transform.position);
            Assert.Equal(new Vector3(0f, 0f, 0f), prefab.transform.localPosition);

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
            for (int i = 0; i < 45; i++) Executor.EnqueueAction(() => ran++);
            var host = new GameObject("Executor");
            host.SetActive(false);
            host.AddComponent<Executor>();

            Engine.Step(1);
            Assert.Equal(0, ran);
            host.SetActive(true);
            Engine.Step(1);
            Assert.Equal(30, ran);
            Engine.Step(1);
            Assert.Equal(45, ran);
        }
    }
}
