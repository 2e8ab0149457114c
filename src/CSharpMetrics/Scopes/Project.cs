/*
 * Holds a project file's path, set once by the constructor, and exposes its list of analyzed files
 * directly for callers to fill.
 */
using System.Collections.Generic;

namespace CSharpMetrics.Scopes
{
    /// <summary>
    /// A project file and its analyzed source files.
    /// </summary>
    public class Project
    {
        private string path;

        public Project(string path)
        {
            this.Path = path;
        }

        public string Path
        {
            get => path;
            private set => path = value;
        }

        protected List<File> files = new List<File>();

        public List<File> Files
        {
            get
            {
                return this.files;
            }
        }
    }
}
