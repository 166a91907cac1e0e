/*
 * Drives the host program through HostRun and checks the lines it prints: the first screen with a
 * new player's balance, the car menu's choice and balance carried into a second start, and a
 * tampered save being set aside. A second Start on the same HostRun reuses its PrefsFile, and that
 * is what lets one start see what the start before it saved.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using Xunit;
using static Tests.TestSaves;

namespace Tests
{
    /// <summary>Issue 2's jobs, each from the start command with typed input.</summary>
    public class BootTests
    {
        [Fact]
        public void BootOpensTheMainScreenWithTheDefaultBalance()
        {
            string output = new HostRun().Start("screen");

            Assert.Contains("[screen] Canvas/MainMenu/Title: Main menu", output);
            Assert.Contains("[screen] Canvas/MainMenu/Coins: 1000", output);
            Assert.DoesNotContain("[exception]", output);
        }

        [Fact]
        public void CarMenuShowsTheCarItsPriceAndTheBalanceAndTheNextStartRemembersTheChoice()
        {
            HostRun run = new HostRun();
            // Unlocking Coupe takes 1000 down to 1000 - 600 = 400, the balance the second start
            // must read back; quit ends the first start after PlayButton and a one-second wait.
            string first = run.Start("tap GarageButton", "screen", "tap NextCarButton", "screen", "tap UnlockButton", "tap PlayButton", "wait 1", "quit");
            string second = run.Start("tap GarageButton", "screen");

            Assert.Contains("Compact(Clone)/Mesh/Plate: Compact", first);
            Assert.Contains("[screen] Canvas/CarMenu/FooterPurchase/UnlockButton/Price: 600", first);
            // Shown at once (no NextCarButton), with the balance saved; the unlock's own test is GarageTests'.
            Assert.Contains("Coupe(Clone)/Mesh/Plate: Coupe", second);
            Assert.Contains("[screen] Canvas/CarMenu/Coins: 400", second);
        }

        [Fact]
        public void SavedDataWhoseChecksumDoesNotMatchIsRefused()
        {
            HostRun run = new HostRun();
            // The unlock makes this start store PlayerData0 with a balance of 400, so a checksum
            // failure is visible as that 400 being lost.
            run.Start("tap GarageButton", "tap NextCarButton", "tap UnlockButton", "quit");
            JsonObject prefs = Prefs(run);
            byte[] save = Convert.FromBase64String((string)prefs["PlayerData0"]);
            save[2] ^= 0x55;                             // the data stays whole, the checksum (bytes 2-17) no longer fits it
            prefs["PlayerData0"] = Convert.ToBase64String(save);
            File.WriteAllText(run.PrefsFile, prefs.ToJsonString());

            string output = run.Start("tap GarageButton", "screen");

            // A refused save falls back to a new player's 1000, not the 400 it held.
            Assert.Contains("[screen] Canvas/CarMenu/Coins: 1000", output);
        }
    }
}
