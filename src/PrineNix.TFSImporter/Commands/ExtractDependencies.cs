/*
 * Rebuilds a local working copy of the repository under extra\TFS, one changeset at a time, and
 * runs static analysis on the solutions that contain changed files. Execute resumes after the
 * changeset stored in the State table. If an explicit start version is given, it first downloads a
 * full snapshot of that version. It then walks the later changesets, oldest first. Every changeset
 * adds its relevant files to the shared Changed map and removes deleted items from disk straight
 * away. Only every N-th changeset downloads the collected files, maps them to solution files and
 * passes each analyzed solution to the shared solution processor, then records and commits its ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.TeamFoundation.VersionControl.Client;
using CSharpMetrics;
using PrineNix.TFSImporter.Exceptions;
using PrineNix.TFSImporter.Models.Deps;
using Delimon.Win32.IO;

namespace PrineNix.TFSImporter.Commands
{
    class ExtractDependencies: TfsCommand
    {
        /// <summary>
        /// One analyzer is reused for every solution in every changeset of a run.
        /// </summary>
        protected Analyzer Analyzer = new Analyzer();
        /// <summary>
        /// A single processor instance is reused; InitProcessor passes it the current changeset
        /// before PreProcess and again before each Process call.
        /// </summary>
        protected Commands.Deps.SolutionProcessor solutionsProcessor = new Commands.Deps.SolutionProcessor();
        /// <summary>
        /// Stays null when the option is absent or not numeric, which means no explicit start.
        /// </summary>
        protected int? StartVersion = null;
        /// <summary>
        /// Divisor of the changeset counter in Execute; 1 analyzes every changeset.
        /// </summary>
        protected int AnalyzeEveryNthVersion = 1;

        /// <summary>
        /// Pending files keyed by local path, each mapped to the latest Item seen for it. A later
        /// change to the same path overwrites the entry. The map is emptied only after an analysis,
        /// so files from skipped changesets carry over to the next analyzed one.
        /// </summary>
        protected Dictionary<string, Item> Changed = new Dictionary<string,Item>();

        public ExtractDependencies()
        {
            IsCommand("dependencies", "Extract dependency information using static analysis.");
            HasOption("v|version=", "Version to start analyzing from.", v => StartVersion = ParseOptionalInt(v));
            // A non-numeric value or zero falls back to 1, because the value is the divisor in the
            // modulo test in Execute.
            HasOption("e|every=", "Only analyze every N-th version", v => AnalyzeEveryNthVersion = ParseInt(v) != 0 ? ParseInt(v) : 1);
        }

        protected int? ParseOptionalInt(string v)
        {
            int parsed;
            return int.TryParse(v, out parsed) ? parsed : (int?)null;
        }

        protected int ParseInt(string v, int def = 0)
        {
            int parsed;
            return int.TryParse(v, out parsed) ? parsed : def;
        }

        protected override void Execute(string[] args, string[] input)
        {
            Database.DisableForeignKeys();
            Database.BeginTransaction();

            // For example, a stored value of 120 makes the history query start at 121; with no
            // State row it starts at 1.
            int latestAnalyzed = LatestAnalyzedChangeset() + 1;
            int mostRecentChangeset = MostRecentChangeset();
            int i = 0;

            // An explicit start version has been given.
            if (StartVersion != null && StartVersion > latestAnalyzed)
            {
                // Uses the first changeset at or after the requested one. A full snapshot is
                // tracked because the local copy would otherwise miss files that this changeset
                // did not touch.
                Changeset changeset = GetFirstAvailableChangeset(StartVersion.Value);
                TrackChangesInVersion(changeset.ChangesetId);
                AnalyzeChangeset(changeset);

                latestAnalyzed = changeset.ChangesetId + 1;
                // Setting the counter to 1 makes the start changeset position 0 of the every-N
                // cycle. With N = 3, the start changeset is analyzed, then the third and sixth
                // changesets of the loop.
                i = 1;
            }

            // Slots 0 and 2 share the same total, which counts changeset IDs rather than
            // changesets, so gaps in numbering still fill the bar; slot 1 is reset for each
            // analysis.
            InitProgress(mostRecentChangeset - latestAnalyzed + 1, 0);
            InitProgress(mostRecentChangeset - latestAnalyzed + 1, 2);

            int? first = null;
            // Queries from the resume point to the latest changeset, with changes included and
            // results sorted ascending (last argument), so changes are replayed in order.
            foreach (Changeset changeset in VersionControlServer.QueryHistory(Path, VersionSpec.Latest, 0, RecursionType.Full, null, new ChangesetVersionSpec(latestAnalyzed), VersionSpec.Latest, int.MaxValue, true, true, true, true))
            {
                ExitIfCancelled(true);

                // Tracking runs for every changeset, even one that is not analyzed, so deletions
                // reach the disk and changed files stay queued.
                TrackChangesInChangeset(changeset);

                // With N = 2 and no start version, the counter values 0, 2, 4 are analyzed, which
                // are the 1st, 3rd and 5th changesets returned.
                if (i % AnalyzeEveryNthVersion == 0)
                {
                    AnalyzeChangeset(changeset);
                }

                // The first changeset advances the progress by one step; each later one advances
                // by its ID gap from the previous one. For example, IDs 10 and 13 give 1 and then
                // 3 steps.
                if (first == null)
                    first = changeset.ChangesetId - 1;

                for (int j = 0; j < changeset.ChangesetId - first; j++)
                {
                    UpdateProgress(0);
                    UpdateProgress(2);
                }

                first = changeset.ChangesetId;
                i++;
            }

            Database.Commit();
        }

        protected Changeset GetFirstAvailableChangeset(int version)
        {
            try
            {
                // Asks for at most one changeset from the given version onward, sorted ascending,
                // which yields the earliest existing changeset at or after it.
                System.Collections.IEnumerable history = VersionControlServer.QueryHistory(Path, VersionSpec.Latest, 0, RecursionType.Full, null, new ChangesetVersionSpec(version), VersionSpec.Latest, 1, false, true, false, true);
                Changeset changeset = history.Cast<Changeset>().FirstOrDefault();

                if (changeset == null)
                {
                    Console.Out.WriteLine("Specified version to start from is beyond any versions in the repository.");
                    // Both an empty result and a not-found error end the run with a success code
                    // instead of analyzing anything.
                    throw new AbortException(ExitCode.Success);
                }

                return changeset;
            }
            catch (ChangesetNotFoundException)
            {
                Console.Out.WriteLine("Specified version to start from is beyond any versions in the repository.");
                throw new AbortException(ExitCode.Success);
            }
        }

        protected int LatestAnalyzedChangeset()
        {
            // Progress is kept in a single row with ID 1; a missing row means nothing has been
            // analyzed yet.
            State state = Database.Table<State>().Where(s => s.ID == 1).FirstOrDefault();
            return (state != null) ? state.Changelog : 0;
        }

        protected int MostRecentChangeset()
        {
            // Takes the newest changeset under Path. If there is none, the loop body never runs
            // and the server-wide latest ID is used.
            var history = VersionControlServer.QueryHistory(Path, VersionSpec.Latest, 0, RecursionType.Full, null, null, VersionSpec.Latest, 1, false, true, false, false);
            foreach (Changeset changeset in history)
            {
                return changeset.ChangesetId;
            }

            return VersionControlServer.GetLatestChangesetId();
        }

        protected void TrackChangesInVersion(int version)
        {
            // Lists every non-deleted item under Path as of that version; TrackItem keeps only the
            // relevant files.
            var itemSet = VersionControlServer.GetItems(Path, new ChangesetVersionSpec(version), RecursionType.Full, DeletedState.NonDeleted, ItemType.Any, true);

            foreach (Item item in itemSet.Items)
            {
                TrackItem(item);
            }
        }

        protected void TrackChangesInChangeset(Changeset changeset)
        {
            foreach (Change change in changeset.Changes)
            {
                if (change.ChangeType == ChangeType.Delete)
                {
                    // Deletions act on disk at once and are never queued, so files are removed
                    // even when this changeset is not analyzed.
                    DeleteItem(change.Item);
                } 
                else {
                    TrackItem(change.Item);
                }
            }
        }

        private void TrackItem(Item item) {
            // A null path means the item is a folder or has a filtered extension, so it is never
            // downloaded.
            string docPath = GetItemPath(item);
            if (docPath != null)
                this.Changed[docPath] = item;
        }

        protected void DeleteItem(Item item)
        {
            // Folders are deleted recursively, including any downloaded files inside them.
            string path = LocalPathFromRepositoryPath(item.ServerItem);

            if (item.ItemType == ItemType.File) {
                if (Delimon.Win32.IO.File.Exists(path))
                {
                    Delimon.Win32.IO.File.Delete(path);
                }
            } else if (item.ItemType == ItemType.Folder) {
                if (Delimon.Win32.IO.Directory.Exists(path))
                {
                    Delimon.Win32.IO.Directory.Delete(path, true);
                }
            }
        }

        protected string GetItemPath(Item item)
        {

            if (
                item.ItemType == ItemType.File
                && IsRelevantItem(item)
            )
            {
                return LocalPathFromRepositoryPath(item.ServerItem);
            } else {
                return null;
            }
        }

        protected string LocalPathFromRepositoryPath(string path)
        {
            // For example, "$/Proj/src/A.cs" becomes "<cwd>\extra\TFS\Proj\src\A.cs". This root
            // must match the boundary used in FindSolutionFile, so the current folder is kept as is.
            return Environment.CurrentDirectory + ("\\extra\\TFS\\" + Regex.Replace(path, @"^\$/", "")).Replace('/', '\\');
        }

        protected string RepositoryPathFromLocalPath(string path)
        {
            // Inverse of LocalPathFromRepositoryPath: for example, "C:\w\extra\TFS\Proj\A.cs"
            // becomes "$/Proj/A.cs". The greedy ".*" removes everything up to the last
            // "/extra/TFS/".
            return Regex.Replace(path.Replace("\\", "/"), ".*/extra/TFS/", "$/", RegexOptions.Compiled);
        }

        protected bool IsRelevantItem(Item item)
        {
            // Matching ignores case and looks only at the final extension; "as.x" accepts any
            // single character in the third position, and "html?", "docx?" and "xlsx?" accept both
            // forms.
            return !Regex.IsMatch(item.ServerItem, @"\.(?:png|gif|jpg|js|css|html?|docx?|xlsx?|pdf|as.x|resx|master)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        }

        protected Commands.Deps.Processor InitProcessor(Commands.Deps.Processor processor, Changeset changeset)
        {
            return processor.Init(Database, VersionControlServer, changeset);
        }

        protected void AnalyzeChangeset(Changeset changeset)
        {
            // Clearing comes after analysis so that SolutionsToAnalyze can still read the keys.
            // The changeset is marked as analyzed even when nothing was pending.
            if (Changed.Count() > 0)
            {
                DownloadChangedItems();
                AnalyzeChanges(changeset);
                this.Changed.Clear();
            }

            MarkChangesetAnalyzed(changeset.ChangesetId);
        }

        protected void DownloadChangedItems()
        {
            // Progress slot 1 counts downloaded files here; AnalyzeChanges later resets it to
            // count solutions.
            InitProgress(Changed.Count, 1);

            foreach (var change in Changed)
            {
                DownloadItem(change.Value, change.Key);
                UpdateProgress(1);
            }
        }

        protected void DownloadItem(Item item, string path) {
            string directory = Delimon.Win32.IO.Path.GetDirectoryName(path);

            if (!Delimon.Win32.IO.Directory.Exists(directory)) {
                // Missing parent folders are gathered from the deepest upward, then reversed so
                // that each folder is created after its parent.
                List<string> directories = new List<string>();

                while (!Delimon.Win32.IO.Directory.Exists(directory)) {
                    directories.Add(directory);
                    directory = Delimon.Win32.IO.Path.GetDirectoryName(directory);
                }

                directories.Reverse();

                foreach (string dir in directories) {
                    Delimon.Win32.IO.Directory.CreateDirectory(dir);
                }
            }

            // FileMode.Create overwrites any earlier local copy with this version's contents.
            using (System.IO.Stream contents = item.DownloadFile())
            using (System.IO.FileStream file = Delimon.Win32.IO.File.Open(path, Delimon.Win32.IO.FileMode.Create, Delimon.Win32.IO.FileAccess.Write))
            {
                contents.CopyTo(file);
            }
        }

        protected void AnalyzeChanges(Changeset changeset)
        {
            string[] solutions = SolutionsToAnalyze();

            // PreProcess runs once per analyzed changeset, Process runs once for each solution
            // that loads, and PostProcess runs once at the end.
            InitProcessor(solutionsProcessor, changeset).PreProcess();
            InitProgress(solutions.Length, 1);

            foreach (var solution in solutions)
            {
                Console.Out.WriteLine("Analyzing solution {0}:{1}", changeset.ChangesetId, solution);
                var result = Analyzer.AnalyzeSolution(solution);

                // A solution that the analyzer cannot load is reported and skipped, but it still
                // advances the progress.
                if (result != null)
                {
                    ProcessAnalyzationResults(changeset, result);
                }
                else
                {
                    Console.Out.WriteLine("Invalid solution {0}", solution);
                }

                UpdateProgress(1);
            }

            solutionsProcessor.PostProcess();
        }

        protected void ProcessAnalyzationResults(Changeset changeset, CSharpMetrics.Scopes.Solution solution)
        {
            InitProcessor(solutionsProcessor, changeset).Process(solution);
        }

        protected string[] SolutionsToAnalyze()
        {
            // A set is used so that a solution shared by several changed files is analyzed only
            // once per changeset.
            HashSet<string> solutions = new HashSet<string>();

            foreach (string path in Changed.Keys) {
                IEnumerable<string> foundSolutions = DetermineSolution(path);
                solutions.UnionWith(foundSolutions);
            }

            return solutions.ToArray();
        }

        /// <summary>
        /// Find the solution this file is part of.
        /// </summary>
        protected IEnumerable<string> DetermineSolution(string path)
        {
            // The suffix check is case-sensitive, so only a lower-case ".sln" path counts as a
            // solution file itself.
            if (path.EndsWith(".sln"))
            {
                yield return path;
                yield break;
            }

            // File rows store repository paths, so the local path is converted back before the
            // lookup.
            string dbPath = RepositoryPathFromLocalPath(path);

            Models.Deps.File file = Database.Table<Models.Deps.File>().Where(f => f.Path == dbPath).FirstOrDefault();
            Models.Deps.Solution dbSolution = (file != null) ? Database.Find<Models.Deps.Solution>(file.Solution) : null;
            string solutionPath = (dbSolution != null) ? LocalPathFromRepositoryPath(dbSolution.Path) : null;

            // The solution recorded for the file is used only when its file exists locally;
            // otherwise the folders above the file are searched.
            if (solutionPath != null && Delimon.Win32.IO.File.Exists(solutionPath))
            {
                yield return solutionPath;
            }
            else
            {
                foreach (string solution in FindSolutionFile(path))
                {
                    yield return solution;
                }
            }
        }

        protected IEnumerable<string> FindSolutionFile(string path)
        {
            string directory = Delimon.Win32.IO.Path.GetDirectoryName(path);

            // The search climbs from the file's folder but never reaches the extra\TFS root
            // itself, which has no trailing backslash. For example, "...\extra\TFS\Proj\src\A.cs"
            // checks src, then Proj, and then stops.
            while (directory.StartsWith(Environment.CurrentDirectory + "\\extra\\TFS\\"))
            {
                string[] solutions = Delimon.Win32.IO.Directory.GetFiles(directory, "*.sln");

                foreach (string solution in solutions)
                {
                    yield return solution;
                }

                // The search stops at the nearest folder that holds any solution and returns every
                // solution found there; if none is found it returns nothing.
                if (solutions.Length > 0)
                    break;

                directory = Delimon.Win32.IO.Path.GetDirectoryName(directory);
            }
        }

        protected void MarkChangesetAnalyzed(int id)
        {
            Database.InsertOrUpdate(new State { ID = 1, Changelog = id });
            // Committing here makes each analyzed changeset durable on its own. A new transaction
            // is opened right away so that later writes and the final Commit in Execute still run
            // inside a transaction.
            Database.Commit();
            Database.BeginTransaction();
        }

        protected override void CreateTablesIfNecessary()
        {
            base.CreateTablesIfNecessary();

            // The metric row is inserted only when the State table is newly created, so later runs
            // do not add it again.
            if (Database.CreateTable<State>())
            {
                Database.Insert(new Models.Metric
                {
                    ID = "M_TFS_Deps_State",
                    Name = "Dependencies",
                    Type = Models.Metric.Types.Version,
                    Description = "C# code dependencies analyzer.<br />Only available for TFS repositories.",
                    Dependencies = "D_TFS_Deps_Solutions;D_TFS_Deps_Projects;D_TFS_Deps_Files;D_TFS_Deps_Members"
                                 + ":D_TFS_Deps_Relations:D_TFS_Deps_VersionedClasses:D_TFS_Deps_VersionedMethods"
                                 + ":D_TFS_Deps_ClassMetrics:D_TFS_Deps_MethodMetrics"
                });
            }

            Database.CreateTable<Models.Deps.Solution>();
            Database.CreateTable<Models.Deps.Project>();
            Database.CreateTable<Models.Deps.File>();
            Database.CreateTable<Models.Deps.VersionedFile>();
            Database.CreateTable<Models.Deps.Member>();
            Database.CreateTable<Models.Deps.Relation>();
            Database.CreateTable<Models.Deps.VersionedClass>();
            Database.CreateTable<Models.Deps.VersionedMethod>();
            Database.CreateTable<Models.Deps.ClassMetric>();
            Database.CreateTable<Models.Deps.MethodMetric>();
        }
    }
}
