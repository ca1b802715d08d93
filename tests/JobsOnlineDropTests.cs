using System;
using System.Diagnostics;
using System.Linq;
using Solvenex;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>A lost connection in an online run of two (issue 24, job 6): this test is one client, Alice's start the
    /// other.</summary>
    public partial class JobsOnlineTests
    {
        /// <summary>Alice's room "Room One" joined from the list by this start; she starts the run: each client loads
        /// where its record begins (new records: the prologue).</summary>
        static OtherStart TwoInTheRun()
        {
            OtherStart alice = AliceInRoom("Room One");
            OpenLobby();
            Run("press RightArrow", "press Return", "press Return", "frames 60");
            AliceSeesTheSecondPlayer(alice);
            alice.Run("press UpArrow", "press Return");   // her menu, back on start: the run begins
            string scene = null;
            InTurns(alice, () => SceneManager.GetActiveScene().name == "chapter0_scene1_dukeSecretRoom" && scene == "[scene] chapter0_scene1_dukeSecretRoom",
                () => scene = alice.Run("frames 5").Last(), "both in the prologue");
            return alice;
        }

        /// <summary>Steps this start and the other in turns, a few frames each (a round between the clients needs
        /// both), until the condition holds.</summary>
        static void InTurns(OtherStart other, Func<bool> done, Action otherStep, string what, int seconds = 60)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting for " + what + ":\n" + string.Join("\n", other.Log.TakeLast(20)));
                Run("frames 5");
                otherStep();
            }
        }

        [Fact]
        public void OnceTheRoomIsGoneADroppedPlayerIsAloneInANewRoomOfItsName()
        {
            using (TwoInTheRun())
            {
                Run("drop");   // the tip, then the offline scene, which rejoins the room by its name
                TestServer.Until(() => SceneManager.GetActiveScene().name == "OffLineScene", "the offline scene");
            }   // she quits: the room, empty, is gone

            // Joining it fails (no such room); joining or creating it makes a new room of that name, his alone.
            TestServer.Until(() => PhotonNetwork.inRoom, "in a room again");
            Run("frames 10");
            Assert.Equal("Room One", PhotonNetwork.room.Name);
            Assert.True(PhotonNetwork.isMasterClient);
            Assert.Single(PhotonNetwork.playerList);
            Assert.True(PhotonNetwork.room.IsOpen);
            Assert.Equal("OffLineScene", SceneManager.GetActiveScene().name);
            UIGameRoom screen = UIMgr.Instance.gameRoomUI;
            Assert.True(screen.gameObject.activeSelf);
            Assert.Equal(new[] { "Player", "" }, screen.player_list.Take(2).Select(card => card.nick_name_text.text));
        }
    }
}
