/*
 * Runs the program's dependencies command end to end on a temporary folder of changeset trees,
 * then checks what it stores in the SQLite database, what it prints and which files it mirrors.
 * MakeChangesets builds the trees that the Team Foundation stub serves as changesets 1, 2 and 4.
 * Run executes the command from inside that folder, and Open reads the database that Run leaves
 * there. The first test seeds Files and Versions rows between two runs and checks every stored
 * table, the mirror and a resumed run; the second checks which changesets the -v and -e options
 * select.
 */
using System;
using System.IO;
using System.Linq;
using PrineNix.TFSImporter.Models.Deps;
using SQLite;
using Xunit;

namespace Tests
{
    public class ImporterTests
    {
        /// <summary>
        /// The {0} slot takes the Compile items, so each project file lists exactly the sources a
        /// changeset should analyze.
        /// </summary>
        const string Project = "<Project ToolsVersion=\"4.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><ItemGroup>{0}</ItemGroup></Project>";
        /// <summary>
        /// Braces are doubled because the text goes through string.Format; {0} is empty in
        /// changeset 1, and changeset 2 fills it to append a call on Core.Old.
        /// </summary>
        const string Page = "namespace Web {{ public class Page {{ public int Render() {{ return Core.Calc.Add(1, 2){0}; }} }} class Empty {{ }} }}";

        static void Write(string dir, string path, string text)
        {
            path = Path.Combine(dir, path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, text);
        }

        /// <summary>
        /// A working folder with changesets 1, 2 and 4 of a two-project solution: 2 edits Page.cs,
        /// 4 deletes Old.cs.
        /// </summary>
        static string MakeChangesets()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            string one = Path.Combine(dir, "changesets", "1", "App");
            Write(one, "App.sln", "Project(\"{FAE04EC0}\") = \"Core\", \"Core\\Core.csproj\", \"{1}\"\nEndProject\n"
                + "Project(\"{FAE04EC0}\") = \"Web\", \"Web\\Web.csproj\", \"{2}\"\nEndProject\n");
            Write(one, "Core/Core.csproj", string.Format(Project, "<Compile Include=\"Calc.cs\" /><Compile Include=\"Old.cs\" />"));
            Write(one, "Core/Calc.cs", "namespace Core { public class Calc { public static int Add(int a, int b) { return a + b; } } }");
            Write(one, "Core/Old.cs", "namespace Core { public class Old { public void Run() { Calc.Add(1, 2); } } }");
            Write(one, "Web/Web.csproj", string.Format(Project, "<Compile Include=\"Page.cs\" />"));
            Write(one, "Web/Page.cs", string.Format(Page, ""));
            // A file that is not source code; the first test asserts that it is not mirrored.
            Write(one, "logo.png", "PNG");

            string two = Path.Combine(dir, "changesets", "2", "App");
            // Every changeset folder must hold the whole tree, since the server stub compares each
            // tree with the next lower one; copying first means only the file rewritten below
            // counts as an Edit.
            CopyTree(one, two);
            Write(two, "Web/Page.cs", string.Format(Page, " + new Core.Old().GetHashCode()"));

            string four = Path.Combine(dir, "changesets", "4", "App");
            CopyTree(two, four);
            // Old.cs is deleted and also dropped from Core.csproj, so changeset 4 has both a
            // Delete change and a project that no longer names the file.
            System.IO.File.Delete(Path.Combine(four, "Core", "Old.cs"));
            Write(four, "Core/Core.csproj", string.Format(Project, "<Compile Include=\"Calc.cs\" />"));
            return dir;
        }

        static void CopyTree(string from, string to)
        {
            // Files are copied as text, which suffices here because every file, logo.png included,
            // was written as text.
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                Write(to, Path.GetRelativePath(from, file), System.IO.File.ReadAllText(file));
        }

        static string Run(string dir, params string[] options)
        {
            string cwd = Environment.CurrentDirectory;
            // The relative arguments "changesets" and "deps.sqlite" resolve against the current
            // directory; the finally block restores it even when the run throws.
            Environment.CurrentDirectory = dir;
            try
            {
                var args = new[] { "dependencies", "-s", "changesets", "-p", "$/App", "-d", "deps.sqlite" };
                return MetricsTests.RunMain(typeof(PrineNix.TFSImporter.Program), args.Concat(options).ToArray());
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        static SQLiteConnection Open(string dir)
        {
            return new SQLiteConnection(Path.Combine(dir, "deps.sqlite"));
        }

        [Fact]
        public void DependenciesStoresSolutionsFilesAndVersionMetrics()
        {
            string dir = MakeChangesets();
            // Creates the tables only: the start lies past the last changeset.
            Run(dir, "-v", "99");
            using (var db = Open(dir))
            {
                // IDs become 1, 2 and 3 in insert order, which is why the expected TFSFile values
                // below are 1, 2 and 3; Type 0 is File.Types.Obsolete, that enum's only member.
                db.Execute("insert into Files (Path, Type, Time) values ('$/App/Core/Calc.cs', 0, 0), ('$/App/Core/Old.cs', 0, 0), ('$/App/Web/Page.cs', 0, 0)");
                // These get Versions IDs 1 to 5 in order: 4 is Page.cs at changeset 2 and 5 is
                // Old.cs at changeset 4. Only IDs 1 to 4 are expected below, so the version of the
                // file that changeset 4 deletes gets no row.
                db.Execute("insert into Versions (Name, File) values ('1', 1), ('1', 2), ('1', 3), ('2', 3), ('4', 2)");
            }

            string output = Run(dir);

            Assert.EndsWith("exit 0", output);
            using (var db = Open(dir))
            {
                Assert.Equal("$/App/App.sln", db.Table<Solution>().Single().Path);
                Assert.Equal(new[] { "$/App/Core/Core.csproj", "$/App/Web/Web.csproj" }, db.Table<Project>().ToList().Select(p => p.Path));
                Assert.Equal(new[] { "$/App/Core/Calc.cs 1 0", "$/App/Core/Old.cs 2 1", "$/App/Web/Page.cs 3 1" },
                    db.Table<PrineNix.TFSImporter.Models.Deps.File>().ToList().Select(f => $"{f.Path} {f.TFSFile} {f.FO}"));
                // Calc is called by Old; Page calls Calc in changeset 1, Calc and Old in 2.
                Assert.Equal(new[] { "1 1 0", "2 0 1", "3 0 1", "4 0 2" },
                    db.Table<VersionedFile>().ToList().Select(v => $"{v.ID} {v.FI} {v.FO}"));
                Assert.Equal(4, db.Table<State>().Single().Changelog);
            }

            // The mirror lies under dir/extra/TFS, the part that
            // Processor.RepositoryPathFromLocalPath replaces with "$/", so mirrored paths map back
            // to server paths such as "$/App/Web/Page.cs".
            string mirror = Path.Combine(dir, "extra", "TFS", "App");
            Assert.True(System.IO.File.Exists(Path.Combine(mirror, "Web", "Page.cs")));
            Assert.False(System.IO.File.Exists(Path.Combine(mirror, "Core", "Old.cs")));
            Assert.False(System.IO.File.Exists(Path.Combine(mirror, "logo.png")));

            // A second run resumes after the stored changeset.
            output = Run(dir);
            // No changeset after 4 exists, so nothing is analyzed, and the unchanged row counts
            // show that no rows were duplicated.
            Assert.DoesNotContain("Analyzing", output);
            using (var db = Open(dir))
            {
                Assert.Equal(3, db.Table<PrineNix.TFSImporter.Models.Deps.File>().Count());
                Assert.Equal(4, db.Table<VersionedFile>().Count());
            }
        }

        [Fact]
        public void StartVersionAndEveryNthRules()
        {
            string dir = MakeChangesets();
            string output = Run(dir, "-v", "99");
            Assert.Contains("Specified version to start from is beyond any versions in the repository.", output);
            Assert.EndsWith("exit 0", output);

            // The -v 99 run just above left nothing that stops this run from starting at changeset
            // 1; with -e 2 it analyzes 1 and 4 but skips 2.
            output = Run(dir, "-e", "2");
            Assert.Contains("Analyzing solution 1:", output);
            Assert.DoesNotContain("Analyzing solution 2:", output);
            Assert.Contains("Analyzing solution 4:", output);

            // Changeset 3 is a gap: the baseline is changeset 4, analyzed once.
            output = Run(MakeChangesets(), "-v", "3");
            Assert.Single(output.Split('\n'), line => line.StartsWith("Analyzing solution"));
            Assert.Contains("Analyzing solution 4:", output);
        }
    }
}
