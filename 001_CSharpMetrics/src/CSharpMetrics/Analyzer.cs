using System.IO;
using ICSharpCode.NRefactory.CSharp;
using CSharpMetrics.Scopes;
using CSharpMetrics.Visitors;
using File = CSharpMetrics.Scopes.File;

namespace CSharpMetrics
{
	public class Analyzer
	{
		/// <summary>
		/// Builds a new parser on every access, so no parser state carries over between files.
		/// </summary>
		CSharpParser Parser { get { return new CSharpParser(); } }
		
		public File Analyze(string path)
		{
			// The stream stays open until parsing and analysis both finish inside the using block.
			using(FileStream fs = new FileStream(path, System.IO.FileMode.Open, FileAccess.Read))
			{
				return Analyze(path, fs);
			}
		}

		public File Analyze(string name, Stream source)
		{
			SyntaxTree tree = Parser.Parse(source);
			return Analyze(name, tree);
		}
		
		/// <summary>
		/// The path is only used as the file's name. The tree is not reread from disk.
		/// </summary>
		public File Analyze(string path, SyntaxTree syntaxTree)
		{
			var file = new File(path);
			var fileVisitor = new FileVisitor(file);
			syntaxTree.AcceptVisitor(fileVisitor);
			return file;
		}
	}
}
