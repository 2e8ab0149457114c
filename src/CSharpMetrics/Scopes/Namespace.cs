/*
 * Groups classes under one namespace name, keyed by class name. A class whose name is already
 * present is merged into the existing entry instead of replacing it. MergeNamespace re-adds each
 * of the other namespace's classes in the same way, so repeated blocks of one namespace collapse
 * into a single set of classes.
 */
using System.Collections.Generic;

namespace CSharpMetrics.Scopes
{
    /// <summary>
    /// Per-namespace classes, keyed by Name, so a class declared twice ends up as a single entry.
    /// </summary>
    public class Namespace
    {
        private string fullName;

        public Namespace(string fullName)
        {
            this.FullName = fullName;
        }

        public string FullName
        {
            get => fullName;
            private set => fullName = value;
        }

        /// <summary>
        /// Returns false here; a subclass can override it to mark the global namespace.
        /// </summary>
        public virtual bool IsGlobal()
        {
            return false;
        }

        protected Dictionary<string, Class> classes = new Dictionary<string, Class>();

        public Dictionary<string, Class> Classes
        {
            get
            {
                return this.classes;
            }
        }

        public void AddClass(Class klass)
        {
            // A second declaration with the same name, such as the other half of a partial class,
            // is merged into the instance already stored, which stays the dictionary's entry.
            if (this.Classes.ContainsKey(klass.Name))
            {
                this.Classes[klass.Name].MergeClass(klass);
            }
            else
            {
                this.Classes[klass.Name] = klass;
            }
        }

        public void MergeNamespace(Namespace other)
        {
            foreach (Class klass in other.Classes.Values)
            {
                this.AddClass(klass);
            }
        }

        public int NrClasses
        {
            get
            {
                return this.Classes.Count;
            }
        }
    }
}
