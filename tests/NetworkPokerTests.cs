/*
 * Covers poker hand ranking and a network round trip over loopback. Card and Cards build
 * TokenSerializer hands owned by P1 for HandEvaluator to rank. FreePort picks an unused TCP port.
 * RunUntilReceived steps the engine in real time until a condition holds or ten seconds pass. The
 * network test starts a server and its own client on one controller and sends a ready event to the
 * server. The server's listener answers with a sync event, and the test waits for that reply and
 * checks its text and sender.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using BRIREVAN.Boards.Poker;
using BRIREVAN.Events;
using BRIREVAN.Network;
using BRIREVAN.Tokens;
using UnityEngine;
using Xunit;

namespace BRIREVAN.Tests
{
    [Collection("Player")]
    public class NetworkPokerTests : PlayerTest
    {
        private static TokenSerializer Card(int number, TokenFlavor flavor)
        {
            // Every card gets Owner "P1"; Kind is left at its default.
            return new TokenSerializer { Number = number, Flavor = flavor, Owner = "P1" };
        }

        private static List<TokenSerializer> Cards(TokenFlavor flavor, params int[] numbers)
        {
            // Suits alternate unless one flavor is given for the whole hand.
            return numbers.Select((n, i) => Card(n, flavor != TokenFlavor.None ? flavor : (i % 2 == 0 ? TokenFlavor.Circle : TokenFlavor.Square))).ToList();
        }

        [Fact]
        public void HandsRankFromNoHandToFiveOfAKind()
        {
            // One hand per rank, listed in the order of the ranks. The flush reuses the no-hand
            // numbers in a single suit. The royal flush is 10 to 14 in one suit. Five 8s can exist
            // only because suits alternate.
            var hands = new[]
            {
                Cards(TokenFlavor.None, 2, 5, 7, 9, 12),
                Cards(TokenFlavor.None, 4, 4, 7, 9, 12),
                Cards(TokenFlavor.None, 4, 4, 7, 7, 12),
                Cards(TokenFlavor.None, 4, 4, 4, 9, 12),
                Cards(TokenFlavor.None, 5, 6, 7, 8, 9),
                Cards(TokenFlavor.Triangle, 2, 5, 7, 9, 12),
                Cards(TokenFlavor.None, 4, 4, 4, 9, 9),
                Cards(TokenFlavor.None, 4, 4, 4, 4, 9),
                Cards(TokenFlavor.Triangle, 5, 6, 7, 8, 9),
                Cards(TokenFlavor.Triangle, 10, 11, 12, 13, 14),
                Cards(TokenFlavor.None, 8, 8, 8, 8, 8),
            };

            var evaluator = new HandEvaluator();
            // Evaluate's result carries the rank as Id, a PokerHand value.
            var ranked = hands.Select(h => evaluator.Evaluate(h).Id).ToList();

            Assert.Equal(new[] { PokerHand.NoHand, PokerHand.Pair, PokerHand.TwoPair, PokerHand.ThreeOfAKind, PokerHand.Straight,
                PokerHand.Flush, PokerHand.FullHouse, PokerHand.FourOfAKind, PokerHand.StraightFlush, PokerHand.RoyalFlush,
                PokerHand.FiveOfAKind }, ranked);
            // The board keeps the better hand by comparing ids, so each must beat the one before.
            Assert.All(ranked.Skip(1).Zip(ranked), pair => Assert.True(pair.First > pair.Second));
        }

        private static int FreePort()
        {
            // Port 0 lets the OS pick a free port. The listener is stopped at once so the
            // controller can bind the port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Frames paced in real time: the sockets deliver on their own threads, so the frames wait
        /// for them up to ten seconds, however fast the simulated frames run.
        /// </summary>
        private static bool RunUntilReceived(System.Func<bool> condition)
        {
            var deadline = System.DateTime.UtcNow.AddSeconds(10);
            while (!condition() && System.DateTime.UtcNow < deadline)
            {
                Engine.Step();
                System.Threading.Thread.Sleep(1);
            }
            // The condition is checked once more, so a condition that became true in the last loop
            // round still returns true.
            return condition();
        }

        [Fact]
        public void ClientMessageReachesServerHandlerAndItsReplyComesBack()
        {
            // A host, as the LAN launcher starts it: the server, then its own client over loopback.
            var controller = new GameObject("NetworkManager").AddComponent<NetworkManager>().NetworkController;
            // A fresh free port instead of the controller's preset one, so the sockets don't clash
            // with any other listener.
            controller.Port = FreePort();
            string reply = null;
            string heardFrom = null;
            // Server-side handler: it stores the sender and replies to that participant alone. Its
            // snapshot is "CRC " plus the received CRC, so a CRC of 42 gives "CRC 42".
            EventManager.EventDelegate<NetworkParticipantReadyEvent> onReady = e =>
            {
                heardFrom = e.From;
                controller.SendToParticipant(new NetworkSyncEvent { Snapshot = "CRC " + e.CRC }, controller.FindParticipant(e.From));
            };
            EventManager.EventDelegate<NetworkSyncEvent> onSync = e => reply = e.Snapshot;
            // EventManager is shared by all tests, so the finally removes both listeners to keep
            // them out of later tests.
            EventManager.Instance.AddListener(onReady);
            EventManager.Instance.AddListener(onSync);
            try
            {
                // The server must start before the client; the client then joins over loopback and
                // is given the participant P1.
                controller.StartServer();
                controller.StartClient();
                Assert.True(RunUntilReceived(() => controller.Participant != null));
                Assert.Equal("P1", controller.Participant.PlayerId);

                // The client sends the event to the server, which raises
                // NetworkParticipantReadyEvent and so calls onReady.
                controller.SendToServer(new NetworkParticipantReadyEvent { CRC = 42 });

                Assert.True(RunUntilReceived(() => reply != null));
                Assert.Equal("CRC 42", reply);
                // The event's From holds the participant's Id, not its PlayerId.
                Assert.Equal(controller.Participant.Id, heardFrom);
            }
            finally
            {
                EventManager.Instance.RemoveListener(onReady);
                EventManager.Instance.RemoveListener(onSync);
                // Disconnect closes the server and the client, so the port is free again.
                controller.Disconnect();
            }
        }
    }
}
