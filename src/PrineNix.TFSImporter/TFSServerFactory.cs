/*
 * Hands out a fresh TFSServer on every Create call, with no caching.
 */
using PrineNix.TFSImporter.Util;

namespace PrineNix.TFSImporter
{
    internal class TFSServerFactory {
        
        public static TFSServer Create() {
            return new TFSServer();
        }
    }
}
