/*
 * Tests the Signaler two ways: by booting sample scenes, pressing keys and reading the debug lines
 * that mention "signal", and by subscribing handlers directly and checking what Broadcast returns.
 * Run drives each scene case in a fixed order: purge, boot, one frame, keys, one more frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using velbevex.Signaler.Core;
using Xunit;

namespace Game.Tests
{
    public class SignalerTests
    {
        /// <summary>Opens a sample scene, runs its first frame, then the given keys; returns the lines logged.</summary>
        private static List<string> Run(string scene, params KeyCode[] keys)
        {
            Signaler.Instance.Purge();
            // Lines logged before this point are skipped, so only this run's lines come back.
            int from = Debug.History.Count;
            World.Boot(scene);
            // The first frame runs before any key is pressed, so the keys land in the second
            // frame.
            Host.Step();
            Host.Press(keys);
            Host.Step();
            return Debug.History.Skip(from).Where(l => l.Contains("signal")).ToList();
        }

        [Theory]
        [InlineData("Hello", "Receiver received signal. Message = 'Hello World!'")]
        [InlineData("Demo1", "Receiver 1 handles signal. Message: Hello World!|Receiver 2 handles signal. Message: Hello World!")]
        public void SampleSceneReceiversAnswerTheBroadcast(string scene, string expected)
        {
            // Splitting on '|' gives one expected line per receiver, in the order they must log.
            Assert.Equal(expected.Split('|'), Run(scene));
        }

        [Theory]
        [InlineData(14, "", KeyCode.U)]                          // no group: every receiver
        [InlineData(2, "2", KeyCode.Alpha2)]                     // even groups hold two receivers
        [InlineData(1, "3", KeyCode.Keypad3)]                    // keypad digits reach the same group
        [InlineData(1, "1", KeyCode.Alpha3, KeyCode.Alpha1)]     // the lowest digit wins
        [InlineData(16, "", KeyCode.U, KeyCode.Alpha4)]          // U and a digit in one frame both go
        public void Demo2BroadcastsReachOnlyTheKeysGroup(int count, string group, params KeyCode[] keys)
        {
            List<string> lines = Run("Demo2", keys);

            Assert.Equal(count, lines.Count);
            // An empty group means every receiver answers, so no prefix is checked.
            if (group != "") Assert.All(lines, l => Assert.StartsWith("Receiver(Clone) (group " + group + ")", l));
        }

        [Fact]
        public void DestroyedReceiverIsUnsubscribed()
        {
            Run("Demo2");
            Object.Destroy(Host.FindActive("Receiver(Clone)").First());
            Host.Step();

            int from = Debug.History.Count;
            Host.Press(KeyCode.U);
            Host.Step();
            // Pressing U reached 14 receivers; with one clone destroyed, 13 lines are logged, and
            // every line logged is counted here, not only the "signal" ones.
            Assert.Equal(13, Debug.History.Skip(from).Count());
        }

        private class Hub : ISubscriber, IBroadcaster
        {
        }

        [Fact]
        public void BroadcastRunsLowestOrderFirstAndCountsHandlers()
        {
            Signaler.Instance.Purge();
            var hub = new Hub();
            var calls = new List<string>();
            MessageSubscription<int> late = Signaler.Instance.Subscribe<int>(hub, s => { calls.Add("late"); return true; });
            MessageSubscription<int> first = null;
            // Declaring first before the lambda lets the handler capture it and unsubscribe
            // itself.
            first = Signaler.Instance.Subscribe<int>(hub, s => { calls.Add("first"); first.UnSubscribe(); return false; });
            // Setting late to order 1 makes it run after first; of the two handlers, only late
            // returns true, and Broadcast returns 1.
            late.Order = 1;

            Assert.Equal(1, Signaler.Instance.Broadcast(hub, 5));
            Assert.Equal(new[] { "first", "late" }, calls);
            Assert.Equal(1, Signaler.Instance.Broadcast(hub, 5)); // first took itself out during the first broadcast
            Assert.Equal(0, Signaler.Instance.Broadcast(hub, "no subscribers"));
        }
    }
}
