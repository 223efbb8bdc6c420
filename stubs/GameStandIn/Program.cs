// Stand-in for the game's camera controller, which can't be had here. It does the game's part of
// the tool's two named pipes and nothing more: it serves NFSCommandReceiver and prints each command
// the tool writes, and it connects to the tool's NFSMessageSender and writes each line of its input.
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace GameStandIn
{
    public static class Program
    {
        public static void Main()
        {
            var commands = new Thread(() => ServeCommands(Console.Write));
            commands.Start();

            using (var pipe = new NamedPipeClientStream(".", "NFSMessageSender", PipeDirection.Out))
            {
                pipe.Connect();
                var writer = new StreamWriter(pipe) { AutoFlush = true, NewLine = "\n" };
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    writer.WriteLine(line);
                }
            }

            // Once the input ends, commands are still served until the program is stopped.
            commands.Join();
        }

        // The tool connects once for each command, writes it and closes its end, so each connection
        // gets one read, handed to received.
        public static void ServeCommands(Action<string> received)
        {
            var buffer = new byte[4096];
            while (true)
            {
                using (var pipe = new NamedPipeServerStream("NFSCommandReceiver", PipeDirection.In))
                {
                    pipe.WaitForConnection();
                    int count = pipe.Read(buffer, 0, buffer.Length);
                    received(Encoding.Default.GetString(buffer, 0, count));
                }
            }
        }
    }
}
