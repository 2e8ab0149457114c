/*
 * Base walker for the metric visitors. It counts source and comment lines as newline and comment
 * nodes go by, holds the optional resolver, and calls the VisitedChildren hook after a node's
 * children are walked.
 */
using ICSharpCode.NRefactory.CSharp;
using ICSharpCode.NRefactory.CSharp.Resolver;

namespace CSharpMetrics.Visitors
{
	abstract class Visitor : DepthFirstAstVisitor
	{
		protected int LOC { get; set; }
		protected int CLOC { get; set; }

		/// <summary>
		/// Resolves calls to their members; null when the file is analyzed on its own.
		/// </summary>
		public CSharpAstResolver Resolver { get; set; }
		
		protected void VisitChildren(AstNode node, Visitor visitor)
		{
			foreach(var child in node.Children)
			{
				child.AcceptVisitor(visitor);
			}

			visitor.VisitedChildren(node);
		}

		protected override void VisitChildren (AstNode node)
		{
			base.VisitChildren (node);
			VisitedChildren(node);
		}

		protected virtual void VisitedChildren(AstNode node)
		{
		}

		public override void VisitComment (Comment comment)
		{
			switch(comment.CommentType)
			{
				case CommentType.SingleLine:
				case CommentType.Documentation:
				{
					if(comment.StartsLine)
					{
						CLOC += 1;
					}
					break;
				}
				case CommentType.MultiLine:
				case CommentType.MultiLineDocumentation:
				{
					if(comment.StartsLine 
					   && (comment.NextSibling == null || comment.NextSibling.Role == Roles.NewLine))
					{
						// A block comment spanning three lines splits into three pieces, adding 3
						// to CLOC and 2 to LOC, because the newline before it counts its first
						// line.
						var lines = comment.Content.Split('\n').Length;
						LOC += lines-1;
						CLOC += lines;
					}
					break;
				}
				case CommentType.InactiveCode:
				default:
					break;
			}
			base.VisitComment (comment);
		}

		public override void VisitNewLine (NewLineNode newLineNode)
		{
			// Only a newline followed by a non-newline counts, so blank lines and a final newline
			// add nothing.
			if(newLineNode.NextSibling != null && newLineNode.NextSibling.Role != Roles.NewLine)
			{
				LOC += 1;
			}
			base.VisitNewLine (newLineNode);
		}
	}
}
