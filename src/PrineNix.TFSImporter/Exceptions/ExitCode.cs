namespace PrineNix.TFSImporter.Exceptions
{
    /// <summary>
    /// The program's exit codes.
    /// </summary>
    enum ExitCode
    {
        Success = 0
    }
}
