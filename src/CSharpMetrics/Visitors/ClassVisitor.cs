/*
 * Collects metrics for one class or interface: the methods, fields and properties it declares,
 * plus line counts copied in once its children are visited. Each nested class or interface gets
 * its own Class scope and ClassVisitor, linked to this class as parent and added as its child.
 * Structs and enums are handed to the base visitor and get no scope of their own.
 */
using ICSharpCode.NRefactory.CSharp;
using System;

namespace CSharpMetrics.Visitors
{
    class ClassVisitor : Visitor
    {
        protected Scopes.Class Class { get; set; }

        public ClassVisitor(Scopes.Class klass)
        {
            Class = klass;
        }

        protected override void VisitedChildren(AstNode node)
        {
            Class.LOC = LOC;
            Class.CLOC = CLOC;
        }

        public override void VisitTypeDeclaration(TypeDeclaration typeDeclaration)
        {
            switch (typeDeclaration.ClassType)
            {
                case ClassType.Class:
                case ClassType.Interface:
                    {
                        Scopes.Class klass = new Scopes.Class(Class.Namespace, this.Class, typeDeclaration.Name);
                        // A fresh visitor sharing this Resolver measures the nested type, so its
                        // metrics land in klass rather than in this class.
                        VisitChildren(typeDeclaration, new ClassVisitor(klass) { Resolver = Resolver });
                        Class.AddChild(klass);
                    } break;
                case ClassType.Struct:
                case ClassType.Enum:
                    {
                        base.VisitTypeDeclaration(typeDeclaration);
                    } break;
            }
        }

        public override void VisitMethodDeclaration(MethodDeclaration methodDeclaration)
        {
            Scopes.Method m = new Scopes.Method(Class, methodDeclaration.Name);
            // A MethodVisitor fills in m's metrics before m is added to the class.
            methodDeclaration.AcceptVisitor(new MethodVisitor(m) { Resolver = Resolver });
            Class.AddMethod(m);

            base.VisitMethodDeclaration(methodDeclaration);
        }

        public override void VisitPropertyDeclaration(PropertyDeclaration propertyDeclaration)
        {
            // Properties are counted in NrFields together with fields.
            Class.NrFields++;
            base.VisitPropertyDeclaration(propertyDeclaration);
        }

        public override void VisitFieldDeclaration(FieldDeclaration fieldDeclaration)
        {
            Class.NrFields++;
            base.VisitFieldDeclaration(fieldDeclaration);
        }

    }
}
