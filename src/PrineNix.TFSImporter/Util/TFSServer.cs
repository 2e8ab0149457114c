using System;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace PrineNix.TFSImporter.Util
{
    /// <summary>
    /// Connects to a team project collection and gives its version control.
    /// </summary>
    internal class TFSServer
    {
        public VersionControlServer Connect(string collectionUrl)
        {
            var collection = new TfsTeamProjectCollection(new Uri(collectionUrl, UriKind.RelativeOrAbsolute));
            return collection.GetService<VersionControlServer>();
        }
    }
}
