/*
 * Walks a solution into the dependency tables: the solution, each project and each file get a row,
 * found by repository path or inserted. Each file is then run through a new coupling processor and
 * through a version metrics processor shared by the project. The solution must be handled before
 * its projects and projects before their files, since later rows copy the earlier IDs. Once a
 * project's files are done, the version processor writes its totals.
 */
using System;
using System.Collections;
using System.Linq;

using PrineNix.TFSImporter.Models.Deps;

namespace PrineNix.TFSImporter.Commands.Deps
{
  class SolutionProcessor : Processor
  {
    protected Solution Solution;
    protected Project Project;
    protected VersionMetricsProcessor VersionMetricProcessor;

    public override void Process(CSharpMetrics.Scopes.Solution solution)
    {
      string repoPath = RepositoryPathFromLocalPath(solution.Path);
      
      Solution = Database.Table<Solution>().Where(s => s.Path == repoPath).FirstOrDefault();
      
      if(Solution == null)
      {
        Solution = new Solution() { Path = repoPath };
        
        Database.Insert(Solution);
      }

      base.Process(solution);
    }

    public override void Process(CSharpMetrics.Scopes.Solution solution, CSharpMetrics.Scopes.Project project)
    {
      string repoPath = RepositoryPathFromLocalPath(project.Path);

      // Looked up by path alone, so an existing project keeps the solution ID it was first saved
      // with.
      Project = Database.Table<Project>().Where(s => s.Path == repoPath).FirstOrDefault();

      if(Project == null)
      {
        Project = new Project() { Solution = Solution.ID, Path = repoPath };

        Database.Insert(Project);
      }

      // Initialize our version metric processor, and run it
      Init(VersionMetricProcessor = new VersionMetricsProcessor());

	  base.Process(solution, project);
      
      // Runs after base.Process so it sees every file of the project; a new processor per project
      // keeps its class and method maps to that project.
      VersionMetricProcessor.Process(solution, project);
    }

    public override void Process(CSharpMetrics.Scopes.Solution solution, CSharpMetrics.Scopes.Project project, CSharpMetrics.Scopes.File file)
    {
      string path = ZetaLongPaths.ZlpPathHelper.GetFullPath(file.Name);
      string repoPath = RepositoryPathFromLocalPath(path);

      Models.Deps.File dbFile = Database.Table<Models.Deps.File>().Where(f => f.Path == repoPath).FirstOrDefault();

      if(dbFile == null)
      {
        Models.File tfsFile = Database.Table<Models.File>().Where(f => f.Path == repoPath).FirstOrDefault();

        if(tfsFile == null)
        {
          // Asks TFS for at most one changeset, newest first, at the latest version; it only
          // supplies a time for the placeholder row below.
          IEnumerable history = VersionControlServer.QueryHistory(
            repoPath,
            Microsoft.TeamFoundation.VersionControl.Client.VersionSpec.Latest,
            0,
            Microsoft.TeamFoundation.VersionControl.Client.RecursionType.None,
            null,
            null,
            Microsoft.TeamFoundation.VersionControl.Client.VersionSpec.Latest,
            1,
            false,
            true,
            false,
            false
          );

          Microsoft.TeamFoundation.VersionControl.Client.Changeset revision = history.Cast<Microsoft.TeamFoundation.VersionControl.Client.Changeset>().FirstOrDefault();
            
          if(revision == null)
          {
            Console.WriteLine("Could not find file in TFS for `{0}`", repoPath);
            
            // A skipped file gets no Deps row, no coupling and no version metrics.
            return;
          }

          tfsFile = new Models.File() { Path = repoPath, Type = Models.File.Types.Obsolete, Time = revision.CreationDate };

          Database.Insert(tfsFile);
        }

        dbFile = new Models.Deps.File() { TFSFile = tfsFile.ID, Solution = Solution.ID, Project = Project.ID, Path = repoPath };

        Database.Insert(dbFile);
      }

      ProcessDependencies(solution, project, file, dbFile);
    }

    protected void ProcessDependencies(CSharpMetrics.Scopes.Solution solution, CSharpMetrics.Scopes.Project project, CSharpMetrics.Scopes.File file, Models.Deps.File dbFile)
    {
      // A new coupling processor per file keeps its counts to this file; Update saves the FO it
      // wrote.
      Init(new CouplingProcessor(Solution, dbFile)).Process(solution, project, file);
      Database.Update(dbFile);

      // Must be set before the call below, whose file overload reads File.TFSFile to pick the
      // version.
      VersionMetricProcessor.File = dbFile;

      VersionMetricProcessor.Process(solution, project, file);
    }
  }
}
