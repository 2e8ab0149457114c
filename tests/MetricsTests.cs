/*
 * Tests the metrics analyzer through its program entry point, on in-memory sources and on a
 * temporary solution on disk. Helpers wrap source text in a class C and pick one method out of the
 * result, so each assertion fixes one rule for nesting, complexity, line counts, merging or callee
 * resolution. Parallel runs are disabled because RunMain swaps the process-wide Console.Out.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using CSharpMetrics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class MetricsTests
    {
        /// <summary>
        /// Walks up parent directories from the test binary's folder until it reaches the one
        /// holding All.slnx.
        /// </summary>
        public static string RepoRoot()
        {
            string dir = AppContext.BaseDirectory;
            while (!System.IO.File.Exists(Path.Combine(dir, "All.slnx")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        /// <summary>
        /// Runs the entry point with Console.Out redirected and returns the captured text, followed
        /// by "exit N" when Main returns a value. The original writer is restored even if Main
        /// throws.
        /// </summary>
        public static string RunMain(Type program, params string[] args)
        {
            TextWriter stdout = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                object code = program.Assembly.EntryPoint.Invoke(null, new object[] { args });
                return output + (code == null ? "" : "exit " + code);
            }
            finally
            {
                Console.SetOut(stdout);
            }
        }

        [Fact]
        public void ReportsEachFileAndGoesOnAfterAMissingOne()
        {
            string src = Path.Combine(RepoRoot(), "src");
            // The middle file does not exist, so its error must appear after the first file's
            // report and before Global.cs's global namespace, which shows that analysis went on
            // past it.
            string output = RunMain(typeof(Analyzer), Path.Combine(src, "CSharpMetrics", "Test.cs"), "nothere.cs", Path.Combine(src, "Global.cs"));

            Assert.Contains("Method: Logic(int, int, int) => McCabe: 9, Invocations: 6, MaxDepth: 4", output);
            Assert.Contains("Class: Test.Inner", output);
            int missing = output.IndexOf("Could not find file");
            Assert.True(missing > 0 && missing < output.IndexOf("Namespace: $global"), output);
            Assert.Contains("Class: Global", output);
        }

        static CSharpMetrics.Scopes.File Analyze(string source)
        {
            return new Analyzer().Analyze("t.cs", new MemoryStream(Encoding.UTF8.GetBytes(source)));
        }

        static CSharpMetrics.Scopes.Method Method(string body, string name = "M")
        {
            var file = Analyze("class C { " + body + " }");
            // Source without a namespace is stored under the $global key; Single throws unless
            // exactly one method has the given name.
            return file.Namespaces["$global"].Classes["C"].Methods.Single(m => m.Name == name);
        }

        [Fact]
        public void NestingDepthRules()
        {
            // An else-if chain counts as one level, so four branches still give depth 1, while
            // three truly nested ifs give 3.
            Assert.Equal(1, Method("void M(int a) { if (a == 1) {} else if (a == 2) {} else if (a == 3) {} else {} }").MaxDepth);
            Assert.Equal(3, Method("void M(int a) { if (a == 1) { if (a == 2) { if (a == 3) {} } } }").MaxDepth);

            const string twoDeep = "if (a) { if (b) {} }";
            // Two nested ifs inside try or catch give 3, one level more than their own depth, but
            // inside finally they give 2.
            Assert.Equal(3, Method("void M(bool a, bool b) { try { " + twoDeep + " } finally {} }").MaxDepth);
            Assert.Equal(3, Method("void M(bool a, bool b) { try {} catch { " + twoDeep + " } }").MaxDepth);
            Assert.Equal(2, Method("void M(bool a, bool b) { try {} finally { " + twoDeep + " } }").MaxDepth);
        }

        [Fact]
        public void ComplexityRules()
        {
            // Expected values are 1 for a plain return and 3 for one if with an early return. The
            // last method's if and conditional expression each add one to the base 1, giving 3,
            // and its call to N counts as one invocation.
            Assert.Equal(1, Method("int M() { return 0; }").Complexity);
            Assert.Equal(3, Method("int M(int a) { if (a > 0) { return 1; } return 0; }").Complexity);
            Assert.Equal(4, Method("void M(int a) { switch (a) { case 1: case 2: break; case 3: break; default: break; } }").Complexity);
            var method = Method("void M(int a) { if (N(a) > 0 ? a > 1 : a > 2) {} } int N(int a) { return a; }");
            Assert.Equal(3, method.Complexity);
            Assert.Equal(1, method.Invocations);
        }

        [Fact]
        public void CountsLinesAndCommentLines()
        {
            // Only the comment-only lines, "// one" and the two-line block, make CLOC 3; the
            // comment trailing "int x;" is not counted.
            var file = Analyze("// one\n/* two\n   three */\nclass C\n{\n    int x; // trailing\n}\n");
            Assert.Equal(3, file.CLOC);
            // Adding blank lines leaves LOC unchanged, and removing the three comment-only lines
            // lowers it by exactly 3, so LOC counts non-blank lines, comment lines included.
            Assert.Equal(file.LOC, Analyze("// one\n/* two\n   three */\nclass C\n{\n\n    int x; // trailing\n\n}\n").LOC);
            Assert.Equal(file.LOC - 3, Analyze("class C\n{\n    int x;\n}\n").LOC);
        }

        [Fact]
        public void MergesRepeatedNamespacesAndPartialClasses()
        {
            // Two blocks for N give one namespace, and P's partial halves merge with A before B in
            // declaration order.
            var file = Analyze("namespace N { partial class P { void A() {} } }\nnamespace N { partial class P { void B() {} } class Q {} }");
            var ns = Assert.Single(file.Namespaces.Values);
            Assert.Equal(new[] { "P", "Q" }, ns.Classes.Keys.OrderBy(k => k));
            Assert.Equal(new[] { "A", "B" }, ns.Classes["P"].Methods.Select(m => m.Name));
        }

        [Fact]
        public void AnalyzesASolutionWithCalleesResolvedAcrossProjects()
        {
            // The solution lists Core, App and a Gone project whose file is never written; App's
            // project lists Missing.cs, which is also never written.
            string dir = Directory.CreateTempSubdirectory().FullName;
            void Write(string path, string text)
            {
                path = Path.Combine(dir, path.Replace('\\', Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                System.IO.File.WriteAllText(path, text);
            }
            string Project(params string[] files) =>
                "<Project ToolsVersion=\"4.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><ItemGroup>"
                + string.Concat(files.Select(f => $"<Compile Include=\"{f}\" />")) + "</ItemGroup></Project>";

            Write("App.sln", "Project(\"{FAE04EC0}\") = \"Core\", \"Core\\Core.csproj\", \"{1}\"\nEndProject\n"
                + "Project(\"{FAE04EC0}\") = \"App\", \"App\\App.csproj\", \"{2}\"\nEndProject\n"
                + "Project(\"{FAE04EC0}\") = \"Gone\", \"Gone\\Gone.csproj\", \"{3}\"\nEndProject\n");
            Write("Core\\Core.csproj", Project("Lib\\Calc.cs"));
            Write("Core\\Lib\\Calc.cs", "namespace Core { public class Calc { public static int Add(int a, int b) { return a + b; } } public class Box {} }");
            Write("App\\App.csproj", Project("Program.cs", "Missing.cs"));
            // Two calls to Add, one constructor and one Console call make 4 invocations, but
            // Callees holds only the methods declared in the solution, each listed once.
            Write("App\\Program.cs", "namespace App { class Runner { void Run() { Core.Calc.Add(1, 2); Core.Calc.Add(3, 4); new Core.Box(); System.Console.WriteLine(); } } }");

            var solution = new Analyzer().AnalyzeSolution(dir + "\\App.sln");

            // Projects keep their solution order, and Gone.csproj is absent.
            Assert.Equal(new[] { "Core.csproj", "App.csproj" }, solution.Projects.Select(p => Path.GetFileName(p.Path)));
            var file = Assert.Single(solution.Projects[1].Files);
            Assert.Equal(Path.Combine(dir, "App", "Program.cs"), file.Name);
            var run = file.Namespaces["App"].Classes["Runner"].Methods.Single();
            Assert.Equal("App.Runner.Run", run.FullName);
            Assert.Equal(4, run.Invocations);
            // An ordinal sort puts "Core.Box..ctor" first because "B" precedes "C".
            Assert.Equal(new[] { "Core.Box..ctor", "Core.Calc.Add" }, run.Callees.Keys.OrderBy(k => k, StringComparer.Ordinal));
            var add = run.Callees["Core.Calc.Add"];
            Assert.Equal(("Core", "Calc"), (add.Namespace, add.Class));

            // A missing solution file yields null instead of an exception.
            Assert.Null(new Analyzer().AnalyzeSolution(Path.Combine(dir, "Nothere.sln")));
        }
    }
}
