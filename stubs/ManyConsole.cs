// Stand-in for ManyConsole: console commands whose options are parsed by Mono.Options, and a
// dispatcher that picks the command named by the first argument.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Options;

namespace ManyConsole
{
    /// <summary>
    /// Returns nothing in this stub, so calls cannot be chained; in ManyConsole, IsCommand and
    /// HasOption return the command itself for chaining.
    /// </summary>
    public abstract class ConsoleCommand
    {
        // Initialized before any constructor body runs, so HasOption works from every constructor
        // in the hierarchy.
        internal readonly OptionSet Options = new OptionSet();
        internal readonly List<string> Parsed = new List<string>();

        public string Command { get; private set; }
        public string OneLineDescription { get; private set; }

        public void IsCommand(string command, string oneLineDescription)
        {
            Command = command;
            OneLineDescription = oneLineDescription;
        }

        public void HasOption(string prototype, string description, Action<string> action)
        {
            Options.Add(prototype, description, v =>
            {
                Parsed.Add(prototype + " " + v);
                action(v);
            });
        }

        public abstract int Run(string[] remainingArguments);
    }

    public static class ConsoleCommandDispatcher
    {
        public static IEnumerable<ConsoleCommand> FindCommandsInSameAssemblyAs(Type type)
        {
            return type.Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(ConsoleCommand)) && !t.IsAbstract)
                .OrderBy(t => t.FullName, StringComparer.Ordinal)
                .Select(t => (ConsoleCommand)Activator.CreateInstance(t, true))
                .ToList();
        }

        public static int DispatchCommand(IEnumerable<ConsoleCommand> commands, string[] args, TextWriter output, bool summarizeOptions)
        {
            var all = commands.ToList();
            ConsoleCommand command = args.Length > 0 ? all.FirstOrDefault(c => string.Equals(c.Command, args[0], StringComparison.OrdinalIgnoreCase)) : null;

            if (command == null)
            {
                if (args.Length > 0)
                    output.WriteLine("Unknown command '{0}'.", args[0]);
                output.WriteLine("Available commands:");
                foreach (ConsoleCommand c in all)
                    output.WriteLine("    {0,-16} - {1}", c.Command, c.OneLineDescription);
                return 1;
            }

            List<string> remaining;
            command.Parsed.Clear();
            try
            {
                remaining = command.Options.Parse(args.Skip(1));
            }
            catch (OptionException e)
            {
                output.WriteLine(e.Message);
                return 1;
            }

            if (summarizeOptions)
            {
                output.WriteLine("Executing {0}:", command.Command);
                foreach (string option in command.Parsed)
                    output.WriteLine("    {0}", option);
                output.WriteLine();
            }

            return command.Run(remaining.ToArray());
        }
    }
}
