/*
 * Models one class scope for the metrics: it holds its nested classes by name, its methods, a
 * field count and line counts, and totals complexity and invocations from its methods. When two
 * classes with the same name are added to one parent, MergeClass folds the second into the first
 * recursively through AddChild, so the tree keeps one node per name.
 */
using System.Collections.Generic;
using System.Linq;

namespace CSharpMetrics.Scopes
{
    public class Class
    {
        private Namespace containingNamespace;
        private int loc;
        private int cloc;

        public Class(Namespace ns, Class parent, string name)
        {
            this.Namespace = ns;
            this.Parent = parent;
            this.Name = name;
        }

        public Namespace Namespace
        {
            get => containingNamespace;
            private set => containingNamespace = value;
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

        protected Dictionary<string, Class> children = new Dictionary<string, Class>();
        private Class parent;
        private string name;
        private int nrFields;

        public Dictionary<string, Class> Children
        {
            get
            {
                return this.children;
            }
        }

        /// <summary>
        /// A name already present is merged into the existing child rather than replaced, so adding
        /// two children named Inner, with 2 and 3 fields, leaves one entry with 5 fields and both
        /// method lists.
        /// </summary>
        public void AddChild(Class child)
        {
            if (this.Children.ContainsKey(child.Name))
            {
                this.Children[child.Name].MergeClass(child);
            }
            else
            {
                this.Children[child.Name] = child;
            }
        }

        /// <summary>
        /// Each of the other class's children goes back through AddChild, so nested classes with
        /// matching names merge at every depth; fields are summed and methods appended, while LOC
        /// and CLOC of the other class are not combined here.
        /// </summary>
        public void MergeClass(Class other)
        {
            foreach (Class child in other.Children.Values)
            {
                this.AddChild(child);
            }

            this.NrFields += other.NrFields;
            this.Methods.AddRange(other.Methods);
        }

        protected List<Method> methods = new List<Method>();

        public List<Method> Methods
        {
            get
            {
                return this.methods;
            }
        }

        public Class Parent
        {
            get => parent;
            private set => parent = value;
        }

        public string Name
        {
            get => name;
            private set => name = value;
        }

        /// <summary>
        /// For namespace A.B and class C this gives A.B.C, and a global namespace gives just C; the
        /// Parent chain is not part of the name.
        /// </summary>
        public string FullName
        {
            get
            {
                return
                    this.Namespace.IsGlobal() ?
                    this.Name :
                    $"{this.Namespace.FullName}.{this.Name}";
            }
        }

        public int NrFields
        {
            get => nrFields;

            set => nrFields = value;
        }
 
        /// <summary>
        /// Counts list entries, so overloads count separately and methods gained by merging are
        /// included.
        /// </summary>
        public int NrMethods
        {
            get
            {
                return this.Methods.Count;
            }
        }

        public void AddMethod(Method method)
        {
            this.Methods.Add(method);
        }

        /// <summary>
        /// Reads the same list as Methods; a class with no methods gives 0.
        /// </summary>
        public int Complexity
        {
            get
            {
                return methods.Sum(m => m.Complexity);
            }
        }

        public int Invocations
        {
            get
            {
                return methods.Sum(m => m.Invocations);
            }
        }
    }
}
