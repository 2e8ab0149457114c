using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ICSharpCode.NRefactory.CSharp;
using ICSharpCode.NRefactory.CSharp.Resolver;
using ICSharpCode.NRefactory.CSharp.TypeSystem;
using ICSharpCode.NRefactory.TypeSystem;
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
		/// The path is only used as the file's name. The tree is not reread from disk. With a
		/// resolver, each method also records the callees it resolves.
		/// </summary>
		public File Analyze(string path, SyntaxTree syntaxTree, CSharpAstResolver resolver = null)
		{
			var file = new File(path);
			var fileVisitor = new FileVisitor(file) { Resolver = resolver };
			syntaxTree.AcceptVisitor(fileVisitor);
			return file;
		}

		/// <summary>
		/// Analyzes every source file of the solution's C# projects with one type system, so calls
		/// between its classes and projects resolve. Returns null when the solution file is missing.
		/// </summary>
		public Solution AnalyzeSolution(string path)
		{
			string solutionPath = LocalPath(path);
			if (!System.IO.File.Exists(solutionPath))
				return null;

			var solution = new Solution(path);
			var parsed = new List<(Project Project, SyntaxTree Tree, CSharpUnresolvedFile File)>();
			IProjectContent content = new CSharpProjectContent();

			// Project("{type}") = "Name", "relative\path.csproj", "{guid}"
			string solutionText = System.IO.File.ReadAllText(solutionPath);
			foreach (Match match in Regex.Matches(solutionText, @"^Project\(.*?\)\s*=\s*""[^""]*""\s*,\s*""([^""]*\.csproj)""", RegexOptions.Multiline))
			{
				string projectPath = Path.Combine(Path.GetDirectoryName(solutionPath), LocalPath(match.Groups[1].Value));
				if (!System.IO.File.Exists(projectPath))
					continue;

				var project = new Project(projectPath);
				solution.Projects.Add(project);

				foreach (XElement compile in XDocument.Load(projectPath).Descendants().Where(e => e.Name.LocalName == "Compile"))
				{
					string filePath = Path.Combine(Path.GetDirectoryName(projectPath), LocalPath((string)compile.Attribute("Include")));
					if (!System.IO.File.Exists(filePath))
						continue;

					SyntaxTree tree = Parser.Parse(System.IO.File.ReadAllText(filePath), filePath);
					CSharpUnresolvedFile unresolved = tree.ToTypeSystem();
					content = content.AddOrUpdateFiles(unresolved);
					parsed.Add((project, tree, unresolved));
				}
			}

			ICompilation compilation = content.CreateCompilation();
			foreach (var file in parsed)
			{
				var resolver = new CSharpAstResolver(compilation, file.Tree, file.File);
				file.Project.Files.Add(Analyze(file.File.FileName, file.Tree, resolver));
			}

			return solution;
		}

		/// <summary>
		/// Solution and project files name their parts with '\'.
		/// </summary>
		static string LocalPath(string path)
		{
			return path.Replace('\\', Path.DirectorySeparatorChar);
		}
	}
}
