/*
 * Computes a file's fan-out: each method reports the namespace-qualified classes it calls, each
 * class keeps its own set without itself, and the file pass totals how many classes depend on each
 * target and stores that sum in the file's FO. A fresh instance is needed per file because the
 * counts are never cleared.
 */
using System.Collections.Generic;
using System.Linq;

using CSharpMetrics.Scopes;

using PrineNix.TFSImporter.Models;
using PrineNix.TFSImporter.Models.Deps;

using File = PrineNix.TFSImporter.Models.Deps.File;
using Solution = PrineNix.TFSImporter.Models.Deps.Solution;

namespace PrineNix.TFSImporter.Commands.Deps
{
  class CouplingProcessor : Processor
  {
    protected Solution Solution;
    protected File File;

    /// <summary>
    /// Maps a target class name to the number of classes in this file that call it; e.g. two
    /// classes both calling Foo.Bar give Foo.Bar a count of 2, which adds 2 to FO.
    /// </summary>
    protected Dictionary<string, int> ExternalCounts = new Dictionary<string, int>();
    protected HashSet<string> External = new HashSet<string>();

    public CouplingProcessor(Solution solution, File file)
    {
      Solution = solution;
      File = file;
    }

    public override void Process(CSharpMetrics.Scopes.Solution solution, CSharpMetrics.Scopes.Project project, CSharpMetrics.Scopes.File file)
    {
      // Reset so the check below can tell whether the class pass already set FO directly.
      File.FO = 0;

      base.Process(solution, project, file);

      if(File.FO == 0)
      {
        File.FO = ExternalCounts.Values.Sum();
      }
    }

    public override void Process(CSharpMetrics.Scopes.File file, CSharpMetrics.Scopes.Namespace ns, CSharpMetrics.Scopes.Class klass)
    {
      // Each class collects into its own set, so neither an earlier nor a nested class's
      // dependencies count for it.
      HashSet<string> outer = External;
      External = new HashSet<string>();

      base.Process(file, ns, klass);

      External.Remove(klass.FullName);

      if(file.Namespaces.Values.SelectMany(n => n.Classes).Count() > 0)
      {
        foreach(string dependency in External)
        {
          if(ExternalCounts.ContainsKey(dependency))
          {
            ExternalCounts[dependency]++;
          }
          else
          {
            ExternalCounts[dependency] = 1;
          }
        }
      }
      else
      {
        File.FO = External.Count();
      }

      External = outer;
    }

    public override void Process(CSharpMetrics.Scopes.File file, CSharpMetrics.Scopes.Namespace ns, CSharpMetrics.Scopes.Class klass, CSharpMetrics.Scopes.Method method)
    {
      foreach(Callee callee in method.Callees.Values)
      {
        External.Add(string.Format("{0}.{1}", callee.Namespace, callee.Class));
      }
    }
  }
}
