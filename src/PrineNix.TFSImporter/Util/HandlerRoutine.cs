namespace PrineNix.TFSImporter.Util
{
    /// <summary>
    /// The Windows console control handler of Program.SetConsoleCtrlHandler.
    /// </summary>
    delegate bool HandlerRoutine(int ctrlType);
}
