using System;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace PrineNix.TFSImporter.Util
{
    /// <summary>
    /// A connection to a team project collection and its version control.
    /// </summary>
    internal class TFSServer
    {
        public VersionControlServer VersionControlServer { get; private set; }

        public VersionControlServer Connect(string collectionUrl)
        {
            var collection = new TfsTeamProjectCollection(new Uri(collectionUrl, UriKind.RelativeOrAbsolute));
            return VersionControlServer = collection.GetService<VersionControlServer>();
        }
    }
}
