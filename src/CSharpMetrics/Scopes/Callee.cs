namespace CSharpMetrics.Scopes
{
    /// <summary>
    /// A member called from a method, resolved to its declaring class. FullName has the form of
    /// Method.FullName, so a caller and its callee match.
    /// </summary>
    public class Callee
    {
        private string ns;
        private string klass;
        private string fullName;

        public Callee(string ns, string klass, string fullName)
        {
            this.Namespace = ns;
            this.Class = klass;
            this.FullName = fullName;
        }

        public string Namespace
        {
            get => ns;
            private set => ns = value;
        }

        public string Class
        {
            get => klass;
            private set => klass = value;
        }

        public string FullName
        {
            get => fullName;
            private set => fullName = value;
        }
    }
}
