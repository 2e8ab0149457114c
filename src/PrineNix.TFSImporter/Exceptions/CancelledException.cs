using System;

namespace PrineNix.TFSImporter.Exceptions
{
    /// <summary>
    /// Thrown once the user has pressed Ctrl+C.
    /// </summary>
    class CancelledException : Exception
    {
    }
}
