using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ShopTests
    {
        private static readonly string[] ToGame = { "click HostButton", "wait 0.1", "click ReadyButton", "wait 0.1", "click StartGameButton", "wait 0.2" };
        private static readonly string[] Shred = { "look Screwdriver(Clone)", "hold e 0.1", "look Shredder", "hold g 1", "wait 0.3" };

        private static string[] Press(string button, int times = 1) =>
            new[] { "look " + button }.Concat(Enumerable.Repeat("hold e 0.4", times)).ToArray();

        private static string[] Play(params string[][] parts) => ToGame.Concat(parts.SelectMany(p => p)).ToArray();

        [Fact]
        public void ButtonsStepBothWaysWithWrapAndBuyRefusesWithoutTicketsOrPrinter()
        {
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

        /// <summary>Tickets come only from a met quota: a saved crew one day before it, with twenty screwdrivers aboard to shred.</summary>
        [Fact]
        public void TicketsFromMetQuotaUnlockPrinterOnceAndItPrintsBoughtItemAfterPrintTime()
        {
            var run = new HostRun();
            Directory.CreateDirectory(Path.Combine(run.DataDir, "Saves"));
            File.WriteAllText(Path.Combine(run.DataDir, "Saves/quota_save.json"), "{\"_quotaNumber\":0,\"_remainingDays\":1}");
            string screwdriver = $"{{\"Id\":{Animator.StringToHash("Screwdriver")}}}";
            File.WriteAllText(Path.Combine(run.DataDir, "Saves/ship_save.json"), $"{{\"Items\":[{string.Join(",", Enumerable.Repeat(screwdriver, 20))}]}}");
            run.Run(Play(Enumerable.Repeat(Shred, 20).SelectMany(s => s).ToArray(), new[] { "look Lever", "hold e 0.6", "wait 6", "hold e 0.6", "wait 15.2" },
                Press("ShopBuy", 2), new[] { "look PrinterTarpaulin" }, Press("ShopNext", 2), Press("ShopBuy"),
                new[] { "wait 2.8", "look Battery(Clone)", "wait 0.4", "look Battery(Clone)", "hold e 0.1", "screen" }));
            string afterDeposit = run.Output.Split("Generated 3 tickets from surplus of 150")[1];

            Assert.Contains("Item Printer bought for 2!", afterDeposit);
            Assert.Contains("Decrease 2 tickets. Full: 1", afterDeposit);
            Assert.Contains("> look PrinterTarpaulin: no active Transform named PrinterTarpaulin", afterDeposit);
            Assert.Contains("Cannot buy Printer right now.", afterDeposit.Split("bought for 2!")[1]);
            Assert.Contains("Item Battery bought for 1!", afterDeposit);
            Assert.Contains("[Audio] Printer plays Print", afterDeposit);
            Assert.Contains("[Animator] PrinterDoor trigger ToOpen", afterDeposit);
            Assert.Single(afterDeposit.Split("no active Transform named Battery(Clone)").Skip(1));
            Assert.Contains("slot 1: Battery", afterDeposit.Split("== screen")[1]);
        }
    }
}
