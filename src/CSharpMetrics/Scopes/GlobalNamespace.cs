/*
 * A namespace scope for types declared outside any namespace block. It reports itself as global.
 */
namespace CSharpMetrics.Scopes
{
    class GlobalNamespace : Namespace
    {
        public GlobalNamespace()
            : base("$global")
        {
        }

        public override bool IsGlobal()
        {
            return true;
        }
    }
}
