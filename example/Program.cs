/*
 * Entry point: picks a command set from the root element of the device file, then reads commands
 * from stdin on a background thread. Each command runs on the main thread through Invoke on the
 * host's Progressbar control, while Application.Run pumps messages. s_ExitCode is shared by both
 * threads: any failure sets it to 1, the reader stops before the next line, and Main returns it
 * once the message loop ends.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using torneTec.Common;
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandler.DotNetAdapter;
using torneTec.PlatformManagement.Host;

namespace Example
{
    /// <summary>
    /// Plays the Platform Manager host: loads the adapter for the device file given and runs the commands read from
    /// stdin, one a line, on the main (STA, message pumping) thread.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Handled here for every device kind; Run checks these words before delegating to the
        /// device's commands.
        /// </summary>
        private const string CommonHelp = "help - lists the commands\n"
            + "answer <OK|Cancel|Yes|No> - the answer to the next questions\n"
            + "pick [file] - the file the next file dialogs pick (none: cancel)\n"
            + "sleep <ms> - waits while the host keeps pumping messages\n"
            + "quit - ends the example";

        /// <summary>
        /// Written on the main thread by Fail and Run and read by the reader loop; 0 means no
        /// failure so far.
        /// </summary>
        private static int s_ExitCode;

        [STAThread]
        private static int Main(string[] args)
        {
            // E.g. "Example.exe dev.xml --link" gives "dev.xml"; "--link" is checked separately,
            // by exact match.
            string deviceFile = args.FirstOrDefault(a => !a.StartsWith("--"));
            if (deviceFile == null)
            {
                Console.Error.WriteLine("usage: Example.exe <device file> [--link] < commands");
                // Exit code 2 marks wrong usage, which is kept apart from the 1 set by failures.
                return 2;
            }

            // Unhandled exceptions on the Windows Forms thread are printed and set the exit code.
            Application.ThreadException += (s, e) => Fail(e.Exception);
            PlatformManagerHost host = new PlatformManagerHost();
            ICommands commands;
            try
            {
                // Only the root element's local name is used, so an XML namespace does not change
                // the choice.
                string kind = XDocument.Load(deviceFile).Root.Name.LocalName;
                commands = kind == "SCALEXIO" ? new HilCommands(deviceFile, args.Contains("--link"), host)
                    : kind == "RapidPro" ? (ICommands)new RapidProCommands(deviceFile, host)
                    : throw new NotSupportedException("unknown device kind " + kind);
            }
            catch (Exception ex)
            {
                // Fail has set the exit code to 1, and the message loop never starts.
                Fail(ex);
                return s_ExitCode;
            }

            // A background thread does not keep the process alive after the main thread returns,
            // even while it is blocked in ReadLine.
            Thread reader = new Thread(() => ReadCommands(commands, host.Progressbar)) { IsBackground = true };
            reader.Start();
            // Runs with no form until ExitThread ends the loop.
            Application.Run();
            return s_ExitCode;
        }

        /// <summary>Reads the commands and runs each on the main thread (sleep stays here, so the main thread pumps).</summary>
        private static void ReadCommands(ICommands commands, Control mainThread)
        {
            string line;
            // Ends at end of input, at "quit", or after any failure; the failure check comes
            // before the next line is read.
            while (s_ExitCode == 0 && (line = Console.In.ReadLine()) != null)
            {
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                // Blank lines and lines whose first word starts with "#" are skipped without being
                // echoed.
                if (words.Length == 0 || words[0].StartsWith("#"))
                {
                    continue;
                }

                Console.Out.WriteLine("> " + string.Join(" ", words));
                if (words[0] == "quit")
                {
                    break;
                }

                if (words[0] == "sleep")
                {
                    // Sleeps on the reader thread, so the main thread keeps pumping messages and
                    // handling events, e.g. "sleep 500".
                    Thread.Sleep(int.Parse(words[1]));
                    continue;
                }

                // Invoke blocks until the command finishes on the main thread, so commands run one
                // at a time and in input order.
                mainThread.Invoke(new Action(() => Run(commands, words[0], words.Skip(1).ToArray())));
            }

            // Queued rather than called directly, so the message loop ends from its own thread and
            // Main returns the exit code.
            mainThread.BeginInvoke(new Action(Application.ExitThread));
        }

        private static void Run(ICommands commands, string command, string[] args)
        {
            try
            {
                switch (command)
                {
                    case "help":
                        Console.Out.WriteLine(CommonHelp + "\n" + commands.Help);
                        break;
                    case "answer":
                        // Parsed case-insensitively, so "answer yes" sets Yes.
                        MessageHandlerBase.Answer = (DialogResultCode)Enum.Parse(typeof(DialogResultCode), args[0], true);
                        break;
                    case "pick":
                        // With no file the value is null, which makes the next file dialogs
                        // cancel.
                        DSCFileDialogWrapper.FileToPick = args.FirstOrDefault();
                        break;
                    default:
                        if (!commands.Run(command, args))
                        {
                            Console.Out.WriteLine("unknown command: " + command);
                            // Setting the exit code also stops the reader before the next line.
                            s_ExitCode = 1;
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                // Caught here on the main thread, so Invoke does not rethrow on the reader thread.
                Fail(ex);
            }
        }

        private static void Fail(Exception ex)
        {
            // Prints the whole exception, with type, message and stack trace, to stdout.
            Console.Out.WriteLine(ex);
            s_ExitCode = 1;
        }
    }
}
