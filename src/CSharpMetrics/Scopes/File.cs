/*
 * Holds the totals for one source file: its namespaces are keyed by full name, and class, method,
 * complexity and invocation totals are summed on demand from each namespace's classes. Namespaces
 * with the same full name are merged rather than replaced, so repeated blocks of one namespace
 * count once.
 */
using System.Collections.Generic;
using System.Linq;

namespace CSharpMetrics.Scopes
{
    public class File
    {
        private string name;
        private int loc;
        private int cloc;
        private int nrImports;

        /// <summary>
        /// LOC starts at 1, so an empty file still reports one line.
        /// </summary>
        public File(string name)
        {
            this.Name = name;
            this.LOC = 1;
            this.CLOC = 0;
            this.NrImports = 0;
        }

        public string Name
        {
            get => name;

            set => name = value;
        }

        public int LOC
        {
            get => loc;

            set => loc = value;
        }

        public int CLOC
        {
            get => cloc;

            set => cloc = value;
        }

        public int NrImports
        {
            get => nrImports;

            set => nrImports = value;
        }

        protected Dictionary<string, Namespace> namespaces = new Dictionary<string, Namespace>();

        public Dictionary<string, Namespace> Namespaces
        {
            get
            {
                return this.namespaces;
            }
        }

        /// <summary>
        /// A second namespace with the same FullName is merged into the stored one, so two blocks
        /// of namespace A.B in one file give a single key A.B.
        /// </summary>
        public void AddNamespace(Namespace ns)
        {

            if (this.Namespaces.ContainsKey(ns.FullName))
            {
                this.Namespaces[ns.FullName].MergeNamespace(ns);
            }
            else
            {
                this.Namespaces[ns.FullName] = ns;
            }
        }

        public int NrClasses
        {
            get
            {
                return this.Namespaces.Values.Sum(ns => ns.NrClasses);
            }
        }

        public int NrMethods
        {
            get
            {
                // Sums only what each namespace's Classes dictionary holds; Children stored under
                // a class are not walked here.
                return this.Namespaces.Values.Sum(ns => ns.Classes.Values.Sum(c => c.NrMethods));
            }
        }

        public int Complexity
        {
            get
            {
                // Each class's Complexity is itself a sum over its methods, so a file with no
                // classes gives 0.
                return this.Namespaces.Values.Sum(ns => ns.Classes.Values.Sum(c => c.Complexity));
            }
        }

        public int Invocations
        {
            get
            {
                return this.Namespaces.Values.Sum(ns => ns.Classes.Values.Sum(c => c.Invocations));
            }
        }
    }
}
