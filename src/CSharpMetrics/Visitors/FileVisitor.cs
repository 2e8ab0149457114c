/*
 * Builds the File scope for one syntax tree. Plain using directives and aliases both count as
 * imports, and line counts are recorded. Namespace and type declarations go to a NamespaceVisitor
 * rooted in a global namespace.
 */
using ICSharpCode.NRefactory;
using ICSharpCode.NRefactory.CSharp;

namespace CSharpMetrics.Visitors
{
    class FileVisitor : Visitor
    {
        public Scopes.File File { get; private set; }

        public FileVisitor(Scopes.File file)
            : base()
        {
            this.File = file;
        }

        public override void VisitSyntaxTree(SyntaxTree syntaxTree)
        {
            Scopes.GlobalNamespace ns = new Scopes.GlobalNamespace();
            syntaxTree.AcceptVisitor(new NamespaceVisitor(File, ns) { Resolver = Resolver });
            
            base.VisitSyntaxTree(syntaxTree);
            File.LOC = LOC; 
            File.CLOC = CLOC;

            // The global namespace is added only when its NrClasses is above zero. A file whose
            // types all sit in named namespaces therefore reports no empty global one.
            if (ns.NrClasses > 0)
                File.AddNamespace(ns);
        }

        public override void VisitUsingDeclaration(UsingDeclaration usingDeclaration)
        {
            File.NrImports++;
            base.VisitUsingDeclaration(usingDeclaration);
        }

        public override void VisitUsingAliasDeclaration(UsingAliasDeclaration usingDeclaration)
        {
            File.NrImports++;
            base.VisitUsingAliasDeclaration(usingDeclaration);
        }
    }
}
