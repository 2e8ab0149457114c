/*
 * Base for console commands that read a version-control server and store results in a SQLite
 * database. Run registers a Ctrl+C handler that only sets a flag, opens the database named by -d,
 * connects to the collection given by -s, creates the tables, and then calls the subclass's
 * Execute. The connection is disposed when Execute returns or throws. Subclasses poll
 * ExitIfCancelled between steps and report counts through numbered progress channels.
 */
using System;
using System.Collections.Generic;
using ManyConsole;
using Microsoft.TeamFoundation.VersionControl.Client;
using PrineNix.TFSImporter.Exceptions;
using SQLite;

namespace PrineNix.TFSImporter.Commands
{
    /// <summary>
    /// A command on a team project collection's version control, storing its results in a SQLite
    /// database.
    /// </summary>
    abstract class TfsCommand : ConsoleCommand
    {
        protected string CollectionUrl;
        protected string Path = "$/";
        protected string DatabaseFile;

        protected SQLiteConnectionWithLock Database { get; private set; }
        protected VersionControlServer VersionControlServer { get; private set; }

        private readonly Dictionary<int, int[]> progress = new Dictionary<int, int[]>();
        private bool cancelled;

        protected TfsCommand()
        {
            HasOption("s|server=", "Team project collection URL.", v => CollectionUrl = v);
            HasOption("p|path=", "Server path to analyze (default $/).", v => Path = v);
            HasOption("d|database=", "SQLite database file.", v => DatabaseFile = v);
        }

        public override int Run(string[] remainingArguments)
        {
            // The Windows console handler is not available, so Ctrl+C is caught here.
            Console.CancelKeyPress += (sender, e) => { cancelled = true; e.Cancel = true; };

            using (Database = new SQLiteConnectionWithLock(new SQLiteConnectionString(DatabaseFile, true)))
            {
                VersionControlServer = TFSServerFactory.Create().Connect(CollectionUrl);
                CreateTablesIfNecessary();
                // Execute receives the process's full command line together with the arguments
                // ManyConsole left unparsed.
                Execute(Environment.GetCommandLineArgs(), remainingArguments);
            }

            return 0;
        }

        protected abstract void Execute(string[] args, string[] input);

        protected virtual void CreateTablesIfNecessary()
        {
            Database.CreateTable<Models.Metric>();
            Database.CreateTable<Models.File>();
            Database.CreateTable<Models.Version>();
        }

        /// <summary>
        /// Throws CancelledException once Ctrl+C has been pressed; with rollback true the database
        /// transaction is rolled back first.
        /// </summary>
        protected void ExitIfCancelled(bool rollback)
        {
            if (cancelled)
            {
                if (rollback)
                    Database.Rollback();

                throw new CancelledException();
            }
        }

        /// <summary>
        /// Each channel holds a pair [done, total], and calling this again resets the count.
        /// UpdateProgress on a channel that was never initialized throws KeyNotFoundException.
        /// Example: InitProgress(3, 1) followed by two updates prints "Progress 1: 1/3" and then
        /// "Progress 1: 2/3".
        /// </summary>
        protected void InitProgress(int total, int channel)
        {
            progress[channel] = new[] { 0, total };
        }

        protected void UpdateProgress(int channel)
        {
            int[] p = progress[channel];
            p[0]++;
            Console.Out.WriteLine("Progress {0}: {1}/{2}", channel, p[0], p[1]);
        }
    }
}
