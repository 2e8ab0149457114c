using System;

namespace PrineNix.TFSImporter.Exceptions
{
    /// <summary>
    /// Ends the run early with the given exit code.
    /// </summary>
    class AbortException : Exception
    {
        public AbortException(ExitCode exitCode)
            : base(string.Format("Aborted ({0}).", exitCode))
        {
            ExitCode = exitCode;
        }

        public ExitCode ExitCode { get; private set; }
    }
}
