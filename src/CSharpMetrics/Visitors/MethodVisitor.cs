/*
 * Gathers metrics while walking one method's syntax tree: McCabe complexity, invocation count,
 * resolved callees, parameter types and the deepest nesting of blocks. Each branch point (if, ?:,
 * loop, switch section, throw, goto, nested return) adds one to Method.Complexity. Block
 * statements visit their bodies inside CaptureDepth, which raises Depth and records the peak in
 * MaxDepth. The line counts from Visitor and the peak depth are copied into the Method after each
 * VisitChildren pass.
 */
using CSharpMetrics.Scopes;
using Method = CSharpMetrics.Scopes.Method;
using Type = System.Type;

using System;
using ICSharpCode.NRefactory.CSharp;
using ICSharpCode.NRefactory.Semantics;

namespace CSharpMetrics.Visitors
{

	class MethodVisitor : Visitor
	{
		protected Method Method { get; set; }
		protected int Depth { get; set; }
		protected int MaxDepth { get; set; }

		public MethodVisitor(Method method)
		{
			Method = method;
		}

		/// <summary>
		/// Runs after each VisitChildren pass, so Method holds the running totals, and the last
		/// pass leaves the whole method's counts.
		/// </summary>
		protected override void VisitedChildren(AstNode node)
		{
			Method.LOC = LOC;
			Method.CLOC = CLOC;
			Method.MaxDepth = MaxDepth;
		}

		public override void VisitParameterDeclaration (ParameterDeclaration parameterDeclaration)
		{
			Method.AddParam(parameterDeclaration.Type.ToString());
			base.VisitParameterDeclaration (parameterDeclaration);
		}

		public override void VisitInvocationExpression (InvocationExpression invocationExpression)
		{
			Method.Invocations += 1;
			AddCallee(invocationExpression);
			base.VisitInvocationExpression (invocationExpression);
		}

		public override void VisitObjectCreateExpression (ObjectCreateExpression objectCreateExpression)
		{
			Method.Invocations += 1;
			AddCallee(objectCreateExpression);
			base.VisitObjectCreateExpression (objectCreateExpression);
		}

		/// <summary>
		/// The condition is visited at the current depth. The true branch and a plain else each go
		/// one level deeper, but an else-if is visited unwrapped so a long chain does not pile up
		/// nesting.
		/// </summary>
		public override void VisitIfElseStatement (IfElseStatement ifElseStatement)
		{
			IncreaseComplexity();
			ifElseStatement.Condition.AcceptVisitor(this);
			CaptureDepth(() => ifElseStatement.TrueStatement.AcceptVisitor(this));

			if (ifElseStatement.FalseStatement is IfElseStatement)
				 ifElseStatement.FalseStatement.AcceptVisitor(this);
			else
				CaptureDepth(()  => ifElseStatement.FalseStatement.AcceptVisitor(this));
		}

		public override void VisitConditionalExpression (ConditionalExpression conditionalExpression)
		{
			IncreaseComplexity();
			base.VisitConditionalExpression (conditionalExpression);
		}

		public override void VisitForeachStatement (ForeachStatement foreachStatement)
		{
			IncreaseComplexity();
			CaptureDepth (() => base.VisitForeachStatement (foreachStatement));
		}

		public override void VisitForStatement (ForStatement forStatement)
		{
			IncreaseComplexity();
			CaptureDepth (() => base.VisitForStatement (forStatement));
		}

		public override void VisitWhileStatement (WhileStatement whileStatement)
		{
			IncreaseComplexity();
			CaptureDepth (() => base.VisitWhileStatement (whileStatement));
		}

		public override void VisitDoWhileStatement (DoWhileStatement doWhileStatement)
		{
			IncreaseComplexity();
			CaptureDepth (() => base.VisitDoWhileStatement (doWhileStatement));
		}

		/// <summary>
		/// Each case section counts once however many labels it has, so case 2: case 3: case 4:
		/// adds one, and a default section adds one too.
		/// </summary>
		public override void VisitSwitchSection (SwitchSection switchSection)
		{
			IncreaseComplexity();
			CaptureDepth (() => base.VisitSwitchSection (switchSection));
		}

		public override void VisitReturnStatement (ReturnStatement returnStatement)
		{
			// Ignore return points at the top level of a member body
			if(returnStatement.Parent.Parent.Role != Roles.TypeMemberRole)
			{
				IncreaseComplexity();
			}
			base.VisitReturnStatement (returnStatement);
		}

		public override void VisitThrowStatement (ThrowStatement throwStatement)
		{
			IncreaseComplexity();
			base.VisitThrowStatement (throwStatement);
		}

		public override void VisitGotoStatement (GotoStatement gotoStatement)
		{
			IncreaseComplexity();
			base.VisitGotoStatement (gotoStatement);
		}

		public override void VisitGotoCaseStatement (GotoCaseStatement gotoCaseStatement)
		{
			IncreaseComplexity();
			base.VisitGotoCaseStatement (gotoCaseStatement);
		}

		public override void VisitGotoDefaultStatement (GotoDefaultStatement gotoDefaultStatement)
		{
			IncreaseComplexity();
			base.VisitGotoDefaultStatement (gotoDefaultStatement);
		}

		public override void VisitCheckedStatement (CheckedStatement checkedStatement)
		{
			CaptureDepth(() =>  base.VisitCheckedStatement(checkedStatement));
		}

		public override void VisitUncheckedStatement (UncheckedStatement uncheckedStatement)
		{
			CaptureDepth(()  => base.VisitUncheckedStatement(uncheckedStatement));
		}

		public override void VisitUsingStatement (UsingStatement usingStatement)
		{
			CaptureDepth(()  => base.VisitUsingStatement(usingStatement));
		}

		/// <summary>
		/// The try block and each catch clause (through VisitCatchClause) go one level deeper. The
		/// finally block stays at the current depth, and no part of the try adds complexity.
		/// </summary>
		public override void VisitTryCatchStatement (TryCatchStatement tryCatchStatement)
		{
			CaptureDepth(() => tryCatchStatement.TryBlock.AcceptVisitor(this));
			
			foreach(var catchClause in tryCatchStatement.CatchClauses)
				catchClause.AcceptVisitor(this);
			tryCatchStatement.FinallyBlock.AcceptVisitor(this);
		}

		public override void VisitCatchClause (CatchClause catchClause)
		{
			CaptureDepth(()  => base.VisitCatchClause (catchClause));
		}
	
		/// <summary>
		/// Records the called member's class when the resolver finds it in the solution.
		/// </summary>
		protected void AddCallee(AstNode node)
		{
			// With no resolver, or when the node does not resolve to a member with a type
			// definition, nothing is recorded, though the caller still counts the invocation.
			var member = (Resolver?.Resolve(node) as MemberResolveResult)?.Member;
			var type = member?.DeclaringTypeDefinition;
			if (type != null)
			{
				// Keys join namespace, type and member name, so repeated calls and overloads of
				// one member share a single entry.
				string fullName = $"{type.Namespace}.{type.Name}.{member.Name}";
				Method.Callees[fullName] = new Callee(type.Namespace, type.Name, fullName);
			}
		}

		protected void IncreaseComplexity()
		{
			Method.Complexity += 1;
		}

		/// <summary>
		/// MaxDepth is updated just before a level is left, while Depth still equals that level.
		/// For if (x) if (y) f(); the peak is 2.
		/// </summary>
		protected void CaptureDepth(Action action)
		{
			IncreaseDepth();
			action();
			DecreaseDepth();
		}
		
		protected void IncreaseDepth()
		{
			Depth += 1;
		}
		
		protected void DecreaseDepth()
		{
			MaxDepth = Math.Max(MaxDepth, Depth);
			Depth -= 1;
		}
	}
}
