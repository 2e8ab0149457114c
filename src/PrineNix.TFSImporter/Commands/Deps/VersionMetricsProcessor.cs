/*
 * Tracks calls between classes and methods across a project and stores per-version fan-in and
 * fan-out. Init loads the versions recorded for the current changeset, keyed by TFS file ID. Each
 * file pass picks its version, if any, and each method pass records outgoing calls on the caller
 * and incoming ones on the callee. The project pass drops self-references and inserts one
 * VersionedFile row per version seen. The File property must be set before each file pass.
 */
using System.Collections.Generic;

using CSharpMetrics.Scopes;

using PrineNix.TFSImporter.Commands.Deps.State;
using PrineNix.TFSImporter.Models.Deps;

using Class = PrineNix.TFSImporter.Commands.Deps.State.Class;
using File = PrineNix.TFSImporter.Models.Deps.File;
using Method = PrineNix.TFSImporter.Commands.Deps.State.Method;

namespace PrineNix.TFSImporter.Commands.Deps
{
  class VersionMetricsProcessor : Processor
  {
    public File File { get; set; }

    protected Version Version;
    protected Dictionary<string, Class> Classes = new Dictionary<string, Class>();
    protected Dictionary<string, Method> Methods = new Dictionary<string, Method>();
    protected Dictionary<int, Version> Versions = new Dictionary<int, Version>();
    protected HashSet<Version> Seen = new HashSet<Version>();

    public override Processor Init(SQLite.SQLiteConnectionWithLock database, Microsoft.TeamFoundation.VersionControl.Client.VersionControlServer versionControlServer, Microsoft.TeamFoundation.VersionControl.Client.Changeset changeset)
    {
      base.Init(database, versionControlServer, changeset);

      string name = Changeset.ChangesetId.ToString();
      foreach (Models.Version version in Database.Table<Models.Version>().Where(v => v.Name == name))
      {
        // Keyed by TFS file ID; a second row with the same name and file replaces the first.
        Versions[version.File] = new Version() { ID = version.ID };
      }

      return this;
    }

    /// <summary>
    /// Runs after every file of the project was processed.
    /// </summary>
    public override void Process(CSharpMetrics.Scopes.Solution solution, CSharpMetrics.Scopes.Project project)
	{
      foreach (Class klass in Classes.Values)
      {
        // Removes calls a class makes to itself, e.g. one A.X method calling another A.X method,
        // so they count as neither fan-in nor fan-out.
        klass.In.Remove(klass.Name);

        klass.Out.Remove(klass.Name);
      }

      foreach (Method method in Methods.Values)
      {
        method.In.Remove(method.ClassName);

        method.Out.Remove(method.ClassName);
      }

      // Inserts one row per version of the files processed here, so running this again for the same
      // changeset hits the primary key again.
      foreach (Version v in Seen)
      {
        Database.Insert(new VersionedFile() { ID = v.ID, FI = v.FanIn, FO = v.FanOut, Cohesion = v.Cohesion });
      }
	}

    public override void Process(CSharpMetrics.Scopes.Solution solution, CSharpMetrics.Scopes.Project project, CSharpMetrics.Scopes.File file)
	{
      // A file that the changeset did not touch has no version, but its calls still count.
      if (Versions.TryGetValue(File.TFSFile, out Version))
      {
        Seen.Add(Version);
      }

	  // A miss above leaves Version null, so the method pass skips adding to any version instead
	  // of reusing the previous file's.
	  base.Process(solution, project, file);
	}

    public override void Process(CSharpMetrics.Scopes.File file, CSharpMetrics.Scopes.Namespace ns, CSharpMetrics.Scopes.Class klass, CSharpMetrics.Scopes.Method method)
    {
      Class c = GetClass(klass.FullName);
      Method m = GetMethod(klass.FullName, method.FullName);

      Version?.Classes.Add(c);
      Version?.Methods.Add(m);

      foreach(Callee callee in method.Callees.Values)
      {
        string full = string.Format("{0}.{1}", callee.Namespace, callee.Class);

        c.Out.Add(full);
        m.Out.Add(full);

        // Callee entries are created on demand, even for classes never processed here, and the
        // caller's class name is recorded against them.
        GetClass(full).In.Add(klass.FullName);
        GetMethod(full, callee.FullName).In.Add(klass.FullName);
      }
    }
    
    protected Class GetClass(string name)
    {
      Class klass;

      if(Classes.TryGetValue(name, out klass))
      {
        return klass;
      }

      return Classes[name] = new Class() { Name = name };
    }

    protected Method GetMethod(string klass, string name)
    {
      Method method;

      // Keyed by the method's full name only; the class name is kept from whichever call created
      // the entry.
      if(Methods.TryGetValue(name, out method))
      {
        return method;
      }

      return Methods[name] = new Method() { ClassName = klass, Name = name };
    }
  }
}
