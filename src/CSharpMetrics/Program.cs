/*
 * Analyzes each command-line path in turn and writes that file's results. A missing file prints
 * its message, and the loop moves on to the next path.
 */
using CSharpMetrics.Visitors;
using System;

namespace CSharpMetrics
{
    class Program
    {
        static void Main(string[] args)
        {
            Analyzer analyzer = new Analyzer();
            ResultsWriter writer = new ResultsWriter();
            foreach (string filename in args)
            {
                // Only FileNotFoundException is caught. Any other exception leaves Main and ends
                // the run.
                try
                {
                    Scopes.File f = analyzer.Analyze(filename);
                    writer.Write(f);
                }
                catch (System.IO.FileNotFoundException fe)
                {
                    System.Console.WriteLine(fe.Message);
                }
            }
        }
    }
}
