/*
 * Runs the command-line tool by finding every ManyConsole command in this assembly and dispatching
 * the arguments to the matching one. Its return value becomes the process exit code. A
 * cancellation exits with 1. An abort prints its message and exits with its own code. Any other
 * exception is not caught here.
 */
using ManyConsole;
using PrineNix.TFSImporter.Exceptions;
using PrineNix.TFSImporter.Util;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PrineNix.TFSImporter
{
    class Program {
        
        /// <summary>
        /// Binds the Win32 console API that adds (Add true) or removes (Add false) a handler for
        /// console control events such as Ctrl+C.
        /// </summary>
        [DllImportAttribute("Kernel32", EntryPoint = "SetConsoleCtrlHandler")]
        public static extern bool SetConsoleCtrlHandler(HandlerRoutine Handler, bool Add);
        
        static int Main(string[] args) {
            try {
                IEnumerable<ConsoleCommand> commands = GetCommands();
                return ConsoleCommandDispatcher.DispatchCommand(commands, args, Console.Out, false);
            }catch (CancelledException ) {
                return 1;
            }catch (AbortException e) {
                Console.WriteLine(e.Message);
                return (int)e.ExitCode;
            }
        }
        
        private static IEnumerable<ConsoleCommand> GetCommands() {
            return ConsoleCommandDispatcher.FindCommandsInSameAssemblyAs(typeof(Program));
        }
    }
}
