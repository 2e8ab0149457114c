/*
 * Describes one method: its owning class, name, ordered parameter strings, the counters filled in
 * elsewhere (complexity, invocations, depth, line counts) and a map of its callees. FullName and
 * Prototype are built from these on each read, so they reflect any later AddParam.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CSharpMetrics.Scopes
{
    public class Method
    {
        private Class owner;

        /// <summary>
        /// Complexity starts at 1, so a method with no branches reports 1 and a class's Complexity
        /// is at least its method count.
        /// </summary>
        public Method(Class klass, string name)
        {
            this.Class = klass;
            this.Name = name;
            this.Invocations = 0;
            this.Complexity = 1;
        }

        public Class Class
        {
            get => owner;
            private set => owner = value;
        }
        private string name;
        private int complexity;
        private int invocations;
        private int maxDepth;
        private int loc;
        private int cloc;

        public string Name
        {
            get => name;

            private set => name = value;
        }

        protected List<string> parameters = new List<string>();

        public List<string> Params
        {
            get
            {
                return this.parameters;
            }
        }

        /// <summary>
        /// Counts the stored parameter strings, so Run(int a, string b) gives 2.
        /// </summary>
        public int NrParams
        {
            get
            {
                return this.Params.Count;
            }

        }

        public int Complexity
        {
            get => complexity;

            set => complexity = value;
        }

        public int Invocations
        {
            get => invocations;

            set => invocations = value;
        }


        public int MaxDepth
        {
            get => maxDepth;

            set => maxDepth = value;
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

        /// <summary>
        /// Class C in A.B with method Run gives A.B.C.Run; overloads share this name, unlike
        /// Prototype.
        /// </summary>
        public string FullName
        {
            get
            {
                return $"{this.Class.FullName}.{this.Name}";
            }
        }

        /// <summary>
        /// Resolved callees keyed by FullName, so a member called twice is one entry.
        /// </summary>
        protected Dictionary<string, Callee> callees = new Dictionary<string, Callee>();

        public Dictionary<string, Callee> Callees
        {
            get
            {
                return this.callees;
            }
        }

        /// <summary>
        /// Joins the parameters in insertion order: Run with int a and string b gives Run(int a,
        /// string b), and no parameters gives Run().
        /// </summary>
        public string Prototype
        {
            get
            {
                return $"{this.Name}({String.Join(", ", this.Params)})";
            }

        }

        /// <summary>
        /// The order of calls sets the order in Prototype.
        /// </summary>
        public void AddParam(string param)
        {
            this.Params.Add(param);
        }
    }
}
