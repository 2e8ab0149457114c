using System.Collections.Generic;

namespace CSharpMetrics.Scopes
{
    /// <summary>
    /// A solution file and the projects it names that exist on disk.
    /// </summary>
    public class Solution
    {
        private string path;

        public Solution(string path)
        {
            this.Path = path;
        }

        public string Path
        {
            get => path;
            private set => path = value;
        }

        protected List<Project> projects = new List<Project>();

        public List<Project> Projects
        {
            get
            {
                return this.projects;
            }
        }
    }
}
