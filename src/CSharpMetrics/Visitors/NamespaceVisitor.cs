/*
 * Gathers the classes and interfaces declared directly in one namespace scope into that Namespace.
 * Each namespace declaration it meets is registered with the File as a separate, flat entry.
 * Because every namespace block gets its own visitor, each class goes to its innermost namespace.
 * Each class is measured by a ClassVisitor that starts with no parent class.
 */
using ICSharpCode.NRefactory.CSharp;
using System;
using System.Collections.Generic;

namespace CSharpMetrics.Visitors
{
    class NamespaceVisitor : Visitor
    {
        protected Stack<Scopes.Class> Classes = new Stack<Scopes.Class>();
        
        public Scopes.File File { get; private set; }
        public Scopes.Namespace Namespace { get; private set; }

        public NamespaceVisitor(Scopes.File file, Scopes.Namespace ns)
            :base()
        {
            this.File = file;
            Namespace = ns;
        }

        public override void VisitNamespaceDeclaration(NamespaceDeclaration namespaceDeclaration)
        {
            // FullName gives the dotted name, so nested namespace blocks are stored under their
            // complete names.
            Scopes.Namespace ns = new Scopes.Namespace(namespaceDeclaration.FullName);
            VisitChildren(namespaceDeclaration, new NamespaceVisitor(File, ns) { Resolver = Resolver });
            File.AddNamespace(ns);
        }

        public override void VisitTypeDeclaration(TypeDeclaration typeDeclaration)
        {
            switch (typeDeclaration.ClassType)
            {
                case ClassType.Class:
                case ClassType.Interface:
                    {
                        Scopes.Class klass = new Scopes.Class(Namespace, null, typeDeclaration.Name);
                        VisitChildren(typeDeclaration, new ClassVisitor(klass) { Resolver = Resolver });
                        Namespace.AddClass(klass);
                    } break;
                case ClassType.Struct:
                case ClassType.Enum:
                    {
                        base.VisitTypeDeclaration(typeDeclaration);
                    } break;
            }
        }
    }
}
