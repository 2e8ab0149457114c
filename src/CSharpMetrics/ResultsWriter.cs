/*
 * Prints one analyzed file to the console as plain text. It starts with a banner holding the file
 * name and its LOC, CLOC and IDEP counts, then lists each namespace and its classes. Each class
 * goes through PrintClassResult, which writes one line per method with McCabe complexity,
 * invocation count and maximum nesting depth, then recurses into nested classes.
 */
using System;
using CSharpMetrics.Scopes;

namespace CSharpMetrics
{
	class ResultsWriter
	{
		public void Write(File file)
		{
			Console.WriteLine("#####################################");
			Console.WriteLine("  {0}", file.Name);
			Console.WriteLine("#####################################");
			Console.WriteLine();
			Console.WriteLine("  LOC: {0}", file.LOC);
			Console.WriteLine("  CLOC: {0}", file.CLOC);
			Console.WriteLine("  IDEP: {0}", file.NrImports);
			Console.WriteLine();

			foreach(var @namespace in file.Namespaces.Values)
			{
				Console.WriteLine("    Namespace: {0}", @namespace.FullName);
				Console.WriteLine("  ===================================");
				Console.WriteLine();

				foreach(var @class in @namespace.Classes.Values)
				{
					PrintClassResult(@class);
				}
				Console.WriteLine();
			}
			Console.WriteLine();
		}

		protected void PrintClassResult(Class klass, string prefix = null)
		{
			// Nested classes get their outer names joined by dots, so Inner inside Test prints as
			// Test.Inner, and each deeper level extends the prefix.
			string name = (prefix == null) ? klass.Name : prefix + "." + klass.Name;
			
			Console.WriteLine("      Class: {0}", name);
			Console.WriteLine("    ---------------------------------");
			Console.WriteLine();

			foreach(var method in klass.Methods)
			{
				Console.WriteLine("      Method: {0} => McCabe: {1}, Invocations: {2}, MaxDepth: {3}", method.Prototype, method.Complexity, method.Invocations, method.MaxDepth);
			}

			Console.WriteLine();

			Console.WriteLine();
			foreach(var innerClass in klass.Children.Values)
			{
				PrintClassResult(innerClass, name);
			}
		
		
		}
	}
}
