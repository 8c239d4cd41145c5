/*
 * Tests the shop terminal and the printer it unlocks through HostRun scripts. Press aims at a
 * button and holds e once for each press, and Play puts the ToGame steps first and flattens the
 * step groups after them. The quota save and EarnThreeTickets are shared with ShipTests: a crew is
 * seeded two days before its deposit and then replays two repair flights to earn tickets.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class ShopTests
    {
        private static readonly string[] ToGame = { "click HostButton", "wait 0.1", "click ReadyButton", "wait 0.1", "click StartGameButton", "wait 0.2" };
        /// <summary>
        /// Fly must be declared above EarnThreeTickets, because static initializers run in textual
        /// order; otherwise EarnThreeTickets would read a null Fly and Concat would throw.
        /// </summary>
        private static readonly string[] Fly = { "look Lever", "hold e 0.6", "wait 6" };

        /// <summary>The quota save of a crew two days before its deposit.</summary>
        internal const string TwoDaysBeforeQuota = "{\"_quotaNumber\":0,\"_remainingDays\":2}";

        /// <summary>Two flights repairing the start room ($150 each): three tickets at the deposit, for a crew saved two days before it.</summary>
        internal static readonly string[] EarnThreeTickets = Enumerable.Repeat(Fly.Concat(RepairableTests.RepairStartRoom())
            .Concat(new[] { "look Lever", "hold e 0.6", "wait 15.2" }), 2).SelectMany(s => s).ToArray();

        /// <summary>
        /// Press("ShopNext", 2) gives "look ShopNext" followed by two "hold e 0.4" steps, so the
        /// button is pressed twice without aiming again.
        /// </summary>
        private static string[] Press(string button, int times = 1) =>
            new[] { "look " + button }.Concat(Enumerable.Repeat("hold e 0.4", times)).ToArray();

        private static string[] Play(params string[][] parts) => ToGame.Concat(parts.SelectMany(p => p)).ToArray();

        [Fact]
        public void ButtonsStepBothWaysWithWrapAndBuyRefusesWithoutTicketsOrPrinter()
        {
            // The screens come after Previous, after Next, and after two more Next presses and a
            // Buy. Looking at PrinterTarpaulin mid-script must succeed, which shows the printer is
            // still covered.
            var run = new HostRun().Run(Play(Press("ShopPrevious"), new[] { "screen" }, Press("ShopNext"), new[] { "screen" },
                Press("ShopBuy"), new[] { "look PrinterTarpaulin" }, Press("ShopNext", 2), Press("ShopBuy"), new[] { "screen" }));
            string[] screens = run.Output.Split("== screen").Skip(1).ToArray();

            Assert.Contains("image ShopItemIcon: fill 1.00 ScannerIcon\ntext ShopItemName: Scanner\ntext ShopItemCost: $2\n", screens[0]);
            Assert.Contains("text ShopItemName: Printer\ntext ShopItemCost: $2\n", screens[1]);
            Assert.Contains("No tickets", run.Output);
            Assert.Contains("Not enough money!", run.Output);
            Assert.DoesNotContain("no active Transform named PrinterTarpaulin", run.Output);
            Assert.Contains("Cannot buy Battery right now.", run.Output);
            Assert.Contains("text ShopItemName: Battery", screens[2]);
            Assert.DoesNotContain("Queued for printing", run.Output);
        }

        /// <summary>Tickets come only from a met quota.</summary>
        [Fact]
        public void TicketsFromMetQuotaUnlockPrinterOnceAndItPrintsBoughtItemAfterPrintTime()
        {
            var run = ShipTests.WithSave("quota_save.json", TwoDaysBeforeQuota);
            run.Run(Play(EarnThreeTickets, new[] { "look Printer", "hold w 0.3" }, Press("ShopBuy", 2), new[] { "look PrinterTarpaulin" }, Press("ShopNext", 2), Press("ShopBuy"),
                new[] { "wait 2.8", "look Battery(Clone)", "wait 0.4", "look Battery(Clone)", "hold e 0.1", "screen" }));
            // Only the text after the deposit message is checked, so messages from the repair
            // flights cannot satisfy the assertions.
            string afterDeposit = run.Output.Split("Generated 3 tickets from surplus of 150")[1];

            Assert.Contains("Item Printer bought for 2!", afterDeposit);
            Assert.Contains("Decrease 2 tickets. Full: 1", afterDeposit);
            Assert.Contains("> look PrinterTarpaulin: no active Transform named PrinterTarpaulin", afterDeposit);
            Assert.Contains("Cannot buy Printer right now.", afterDeposit.Split("bought for 2!")[1]);
            Assert.Contains("Item Battery bought for 1!", afterDeposit);
            Assert.Contains("[Audio] Printer plays Print", afterDeposit);
            Assert.Contains("[Animator] PrinterDoor trigger ToOpen", afterDeposit);
            // Exactly one look at Battery(Clone) fails: the one 2.8 s after buying, while the look
            // 0.4 s later finds the printed item.
            Assert.Single(afterDeposit.Split("no active Transform named Battery(Clone)").Skip(1));
            Assert.Contains("slot 1: Battery", afterDeposit.Split("== screen")[1]);
        }
    }
}
