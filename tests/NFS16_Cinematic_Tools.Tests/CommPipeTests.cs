/*
 * Drives one shared window while the fixture plays the game on both pipes. Send writes a data line
 * and returns its marker, WaitFor polls on the window's thread, and Ui reads or acts there, since
 * the controls belong to that thread. Each test waits for its marker in colCor_brightness_Red
 * before other checks, so the asserts see the line just sent and not an earlier one. State carries
 * across tests, so counts start from the current command list.
 */
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xunit;

namespace NFS16_Cinematic_Tools.Tests
{
    public class CommPipeTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture game;

        private readonly MainWindow window;

        public CommPipeTests(GameFixture game)
        {
            this.game = game;
            this.window = game.Window;
        }

        [Fact]
        public void VisualEnvironmentLineFillsTheWindow()
        {
            decimal marker = this.game.Send(1);
            Assert.True(this.game.WaitFor(() => this.window.colCor_brightness_Red.Value == marker));
            // Position 2 is written as "2,5", so 2.5 shows that a decimal comma is read.
            Assert.Equal(2.5m, this.game.Ui(() => this.window.colCor_brightness_Green.Value));
            Assert.True(this.game.Ui(() => this.window.colCor_colorGrading.IsChecked));
            // Every other value equals its position, so 68, 122 and 23 to 27 give the positions
            // these controls take.
            Assert.Equal(68m, this.game.Ui(() => this.window.outLight_sunRotation_X.Value));
            Assert.Equal(3, this.game.Ui(() => this.window.tmap_tonemapMethod.SelectedIndex));
            Assert.Equal(122m, this.game.Ui(() => this.window.vignette_opacity.Value));
            Assert.True(this.game.Ui(() => this.window.vignette_enable.IsChecked));
            Assert.Equal(new decimal?[] { 23, 24, 25, 26, 27 }, this.SharedDof());

            marker = this.game.Send(0);
            Assert.True(this.game.WaitFor(() => this.window.colCor_brightness_Red.Value == marker));
            // With dofType 0 the shared controls show 18 to 22, the simple set that
            // dof_dofType_SelectionChanged picks at index 0.
            Assert.Equal(new decimal?[] { 18, 19, 20, 21, 22 }, this.SharedDof());

            marker = this.game.Send(1, "otherData");
            // A line with another tag must change nothing, so the one-second wait has to run out.
            Assert.False(this.game.WaitFor(() => this.window.colCor_brightness_Red.Value == marker, 1));
            Assert.Equal(new decimal?[] { 18, 19, 20, 21, 22 }, this.SharedDof());
        }

        [Fact]
        public void CommandsReachTheGameInOrder()
        {
            var pipe = this.window.Pipe;
            Assert.True(this.game.WaitFor(() => this.game.Commands.Length > 0));
            // The greeting comes first because the fixture serves NFSCommandReceiver before the
            // window is made.
            Assert.Equal("Knock Knock\n", this.game.Commands[0]);

            this.game.Ui(() => pipe.SendMessage("single\n"));
            Assert.True(this.game.WaitFor(() => this.game.Commands.Contains("single\n")));

            // Commands from earlier tests stay in the list, so the listed ones are matched from
            // this count on.
            int before = this.game.Commands.Length;
            var listed = new[] { "first\n", "second\n", "third\n" };
            this.game.Ui(() =>
            {
                pipe.UseMessageList = true;
                foreach (var command in listed)
                {
                    pipe.SendMessage(command);
                }
            });
            Assert.True(this.game.WaitFor(() => this.game.Commands.Length >= before + listed.Length));
            Assert.Equal(listed, this.game.Commands.Skip(before));
            // UseMessageList must turn itself off once the list is sent.
            Assert.True(this.game.WaitFor(() => !pipe.UseMessageList));
        }

        [Fact]
        public void ChoosingTheDofTypeShowsItsStoredSet()
        {
            decimal marker = this.game.Send(1);
            Assert.True(this.game.WaitFor(() => this.window.colCor_brightness_Red.Value == marker));

            // Both stored sets stay in the window's fields, so switching the index alone swaps the
            // shown values.
            this.game.Ui(() => this.window.dof_dofType.SelectedIndex = 0);
            Assert.Equal(new decimal?[] { 18, 19, 20, 21, 22 }, this.SharedDof());

            this.game.Ui(() => this.window.dof_dofType.SelectedIndex = 1);
            Assert.Equal(new decimal?[] { 23, 24, 25, 26, 27 }, this.SharedDof());
        }

        [Fact]
        public void ReceivingFlagHoldsWhileLinesFlowAndDropsInSilence()
        {
            var pipe = this.window.Pipe;
            this.game.Send(0);
            Assert.True(this.game.WaitFor(pipe.IsReceivingData));

            // A line every 0.1 s for 1.5 s, the flag read between them.
            bool heldThroughout = true;
            var clock = Stopwatch.StartNew();
            for (int lines = 1; clock.Elapsed.TotalSeconds < 1.5; Thread.Sleep(1))
            {
                if (clock.Elapsed.TotalSeconds >= lines * 0.1)
                {
                    this.game.Send(0);
                    lines++;
                }

                // &= keeps any single false read, so one gap in the flag fails the test.
                heldThroughout &= pipe.IsReceivingData();
            }

            Assert.True(heldThroughout);
            Assert.True(this.game.WaitFor(() => !pipe.IsReceivingData(), 2));
        }

        /// <summary>
        /// Reads the five shared controls on the window's thread, in the order of the stored
        /// fields.
        /// </summary>
        private decimal?[] SharedDof()
        {
            return this.game.Ui(() => new[]
            {
                this.window.dof_maxBlur.Value, this.window.dof_nearStart.Value, this.window.dof_nearEnd.Value,
                this.window.dof_farStart.Value, this.window.dof_farEnd.Value,
            });
        }
    }
}
