/*
 * Collects the classes and methods touched by one file version and derives its fan-in and fan-out
 * by summing their incoming and outgoing entries; cohesion is always zero.
 */
using System.Collections.Generic;
using System.Linq;

namespace PrineNix.TFSImporter.Commands.Deps.State
{
  class Version
  {
    public int ID;

    public HashSet<Class> Classes = new HashSet<Class>();

    public HashSet<Method> Methods = new HashSet<Method>();

    public int FanIn
    {
      get { return Classes.Select(c => c.In.Count()).Sum(); }
    }

    public int FanOut
    {
      get { return Classes.Select(c => c.Out.Count()).Sum(); }
    }

    public int Cohesion
    {
      get { return 0; }
    }
  }

}
