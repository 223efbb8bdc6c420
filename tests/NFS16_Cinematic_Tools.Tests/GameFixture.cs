using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Windows.Threading;

namespace NFS16_Cinematic_Tools.Tests
{
    /// <summary>
    /// One window for the whole run, since CommPipe's workers never stop and NFSMessageSender takes
    /// one server instance. The fixture plays the game on both of the window's pipes.
    /// </summary>
    public sealed class GameFixture
    {
        public readonly MainWindow Window;

        private readonly List<string> commands = new List<string>();

        private readonly StreamWriter game;

        private int sent;

        public GameFixture()
        {
            // Serving commands first, so that the tool's first message is collected too.
            new Thread(() => GameStandIn.Program.ServeCommands(this.Received)) { IsBackground = true }.Start();

            MainWindow window = null;
            var created = new ManualResetEventSlim();
            var ui = new Thread(() =>
            {
                window = new MainWindow();
                created.Set();
                Dispatcher.Run();
            }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            created.Wait();
            this.Window = window;

            var pipe = new NamedPipeClientStream(".", "NFSMessageSender", PipeDirection.Out);
            pipe.Connect(10000);
            this.game = new StreamWriter(pipe) { AutoFlush = true, NewLine = "\n" };
        }

        public string[] Commands
        {
            get { lock (this.commands) return this.commands.ToArray(); }
        }

        /// <summary>
        /// Writes a line of 123 values, each its own position but for a decimal comma at 2 and combo
        /// indices in range, and returns the first value, a marker new to each line.
        /// </summary>
        public decimal Send(int dofType, string tag = "visualEnvironmentData")
        {
            int marker = 1000 + ++this.sent;
            var values = Enumerable.Range(0, 124).Select(i => i.ToString()).ToArray();
            values[0] = tag;
            values[1] = marker.ToString();
            values[2] = "2,5";
            values[17] = "2";
            values[35] = dofType.ToString();
            values[102] = "3";
            values[103] = "1";
            this.game.WriteLine(string.Join(" ", values));
            return marker;
        }

        public T Ui<T>(Func<T> read)
        {
            return this.Window.Dispatcher.Invoke(read);
        }

        public void Ui(Action act)
        {
            this.Window.Dispatcher.Invoke(act);
        }

        /// <summary>Polls the condition on the window's thread until it holds or the time is up.</summary>
        public bool WaitFor(Func<bool> condition, double seconds = 5)
        {
            var clock = Stopwatch.StartNew();
            while (!this.Ui(condition))
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }

                Thread.Sleep(20);
            }

            return true;
        }

        private void Received(string command)
        {
            lock (this.commands) this.commands.Add(command);
        }
    }
}
