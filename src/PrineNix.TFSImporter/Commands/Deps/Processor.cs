using System.Text.RegularExpressions;

using Microsoft.TeamFoundation.VersionControl.Client;

using SQLite;

namespace PrineNix.TFSImporter.Commands.Deps
{
  /// <summary>
  /// Walks an analyzed solution down to its methods; subclasses override the levels they need.
  /// </summary>
  abstract class Processor
  {
    public SQLiteConnectionWithLock Database { get; protected set; }
    public VersionControlServer VersionControlServer { get; protected set; }
    public Changeset Changeset { get; protected set; }

    public virtual Processor Init(SQLiteConnectionWithLock database, VersionControlServer versionControlServer, Changeset changeset)
    {
      Database = database;
      VersionControlServer = versionControlServer;
      Changeset = changeset;

      return this;
    }

    /// <summary>
    /// Hands this processor's database, server and changeset on to another.
    /// </summary>
    protected Processor Init(Processor processor)
    {
      return processor.Init(Database, VersionControlServer, Changeset);
    }

    public virtual void PreProcess()
    {
    }

    public virtual void PostProcess()
    {
    }

    public virtual void Process(CSharpMetrics.Scopes.Solution solution)
    {
      foreach(var project in solution.Projects)
      {
        Process(solution, project);
      }
    }

    public virtual void Process(CSharpMetrics.Scopes.Solution solution, CSharpMetrics.Scopes.Project project)
    {
      foreach(var file in project.Files)
      {
        Process(solution, project, file);
      }
    }

    public virtual void Process(CSharpMetrics.Scopes.Solution solution, CSharpMetrics.Scopes.Project project, CSharpMetrics.Scopes.File file)
    {
      foreach(var ns in file.Namespaces.Values)
      {
        foreach(var klass in ns.Classes.Values)
        {
          Process(file, ns, klass);
        }
      }
    }

    /// <summary>
    /// Processes the class's methods, then its nested classes.
    /// </summary>
    public virtual void Process(CSharpMetrics.Scopes.File file, CSharpMetrics.Scopes.Namespace ns, CSharpMetrics.Scopes.Class klass)
    {
      foreach(var method in klass.Methods)
      {
        Process(file, ns, klass, method);
      }

      foreach(var child in klass.Children.Values)
      {
        Process(file, ns, child);
      }
    }

    public virtual void Process(CSharpMetrics.Scopes.File file, CSharpMetrics.Scopes.Namespace ns, CSharpMetrics.Scopes.Class klass, CSharpMetrics.Scopes.Method method)
    {
    }

    /// <summary>
    /// For example, "C:\w\extra\TFS\Proj\A.cs" becomes "$/Proj/A.cs", the form stored in the
    /// database.
    /// </summary>
    protected string RepositoryPathFromLocalPath(string path)
    {
      return Regex.Replace(path.Replace("\\", "/"), ".*/extra/TFS/", "$/", RegexOptions.Compiled);
    }
  }
}
