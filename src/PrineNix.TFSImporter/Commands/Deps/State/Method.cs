using System.Collections.Generic;

namespace PrineNix.TFSImporter.Commands.Deps.State
{
  /// <summary>
  /// A method by full name, with the names of the classes that call it (In) and that it calls (Out).
  /// </summary>
  class Method
  {
    public string ClassName;

    public string Name;

    public HashSet<string> In = new HashSet<string>();

    public HashSet<string> Out = new HashSet<string>();
  }
}
