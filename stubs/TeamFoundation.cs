// Stand-in for the Team Foundation version-control client. The "server" is a local folder whose
// subfolders named by a number N are changeset N, each holding the whole tree of $/ after N.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace Microsoft.TeamFoundation.Client
{
    public class TfsTeamProjectCollection
    {
        private readonly VersionControlServer server;

        // The URI is a folder path or a file:// URI.
        public TfsTeamProjectCollection(Uri uri)
        {
            server = new VersionControlServer(uri.IsAbsoluteUri && uri.IsFile ? uri.LocalPath : uri.OriginalString);
        }

        public T GetService<T>() where T : class
        {
            return server as T;
        }
    }
}

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    public enum RecursionType { None, Full }

    public enum DeletedState { NonDeleted }

    public enum ItemType { Any, Folder, File }

    /// <summary>
    /// Only these flags exist in this stub; the real ChangeType has more kinds of change, such as
    /// Rename and Branch.
    /// </summary>
    [Flags]
    public enum ChangeType { None = 0, Add = 1, Edit = 2, Delete = 4 }

    public class VersionSpec
    {
        public static readonly VersionSpec Latest = new VersionSpec();
    }

    public class ChangesetVersionSpec : VersionSpec
    {
        public ChangesetVersionSpec(int changesetId)
        {
            ChangesetId = changesetId;
        }

        public int ChangesetId { get; private set; }
    }

    public class ChangesetNotFoundException : Exception
    {
        public ChangesetNotFoundException(string message) : base(message)
        {
        }
    }

    public class Item
    {
        // The file on disk; for a deleted item, its copy in the tree before.
        internal string LocalFile;

        public string ServerItem { get; internal set; }
        /// <summary>
        /// Always File in this stub, so no item is ever a folder; the real server also returns
        /// folder items, with ItemType Folder, for a full recursion that the type filter allows.
        /// </summary>
        public ItemType ItemType { get { return ItemType.File; } }

        public Stream DownloadFile()
        {
            return System.IO.File.OpenRead(LocalFile);
        }
    }

    public class ItemSet
    {
        public Item[] Items { get; internal set; }
    }

    public class Change
    {
        public ChangeType ChangeType { get; internal set; }
        public Item Item { get; internal set; }
    }

    public class Changeset
    {
        public int ChangesetId { get; internal set; }
        public DateTime CreationDate { get; internal set; }
        public Change[] Changes { get; internal set; }
    }

    public class VersionControlServer
    {
        private readonly string root;
        // Changes by changeset; the folder is not expected to change while in use.
        private readonly Dictionary<int, Change[]> changes = new Dictionary<int, Change[]>();

        internal VersionControlServer(string root)
        {
            this.root = root;
        }

        public int GetLatestChangesetId()
        {
            return ChangesetFolders().Keys.LastOrDefault();
        }

        /// <summary>
        /// The user, deletion ID, version, slot mode and download-info arguments are ignored in
        /// this stub, unlike the real QueryHistory, which for instance keeps only that user's
        /// changesets when user is not null.
        /// </summary>
        public IEnumerable QueryHistory(string path, VersionSpec version, int deletionId, RecursionType recursion, string user, VersionSpec versionFrom, VersionSpec versionTo, int maxCount, bool includeChanges, bool slotMode, bool includeDownloadInfo, bool sortAscending)
        {
            var folders = ChangesetFolders();
            int from = versionFrom == null ? 0 : IdOf(versionFrom, folders);
            int to = IdOf(versionTo, folders);
            var ids = folders.Keys.Where(id => id >= from && id <= to);
            var result = new List<Changeset>();

            foreach (int id in sortAscending ? ids : ids.Reverse())
            {
                if (result.Count >= maxCount)
                    break;

                Change[] matching = ChangesOf(id, folders).Where(c => Matches(c.Item.ServerItem, path, recursion)).ToArray();
                if (matching.Length > 0)
                {
                    // CreationDate is the folder's last write time in this stub; the real server
                    // gives the time the changeset was checked in.
                    DateTime date = System.IO.Directory.GetLastWriteTime(folders[id]);
                    result.Add(new Changeset { ChangesetId = id, CreationDate = date, Changes = includeChanges ? matching : new Change[0] });
                }
            }

            return result;
        }

        public ItemSet GetItems(string path, VersionSpec version, RecursionType recursion, DeletedState deletedState, ItemType itemType, bool includeDownloadInfo)
        {
            var folders = ChangesetFolders();
            int id = IdOf(version, folders);
            int tree = folders.Keys.LastOrDefault(k => k <= id);
            if (tree == 0)
                throw new ChangesetNotFoundException("Changeset " + id + " does not exist.");

            return new ItemSet { Items = ReadTree(folders[tree]).Where(f => Matches(f.Key, path, recursion)).Select(NewItem).ToArray() };
        }

        private SortedDictionary<int, string> ChangesetFolders()
        {
            var folders = new SortedDictionary<int, string>();
            foreach (string folder in System.IO.Directory.GetDirectories(root))
            {
                int id;
                if (int.TryParse(System.IO.Path.GetFileName(folder), NumberStyles.None, CultureInfo.InvariantCulture, out id) && id > 0)
                    folders[id] = folder;
            }
            return folders;
        }

        private static int IdOf(VersionSpec version, SortedDictionary<int, string> folders)
        {
            var changeset = version as ChangesetVersionSpec;
            return changeset != null ? changeset.ChangesetId : folders.Keys.LastOrDefault();
        }

        // Maps the server path of every file in a changeset's tree to the file on disk.
        private static SortedDictionary<string, string> ReadTree(string folder)
        {
            var tree = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (string file in System.IO.Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                tree["$/" + System.IO.Path.GetRelativePath(folder, file).Replace(System.IO.Path.DirectorySeparatorChar, '/')] = file;
            return tree;
        }

        private static Item NewItem(KeyValuePair<string, string> file)
        {
            return new Item { ServerItem = file.Key, LocalFile = file.Value };
        }

        private static bool Matches(string item, string path, RecursionType recursion)
        {
            if (item == path)
                return true;
            return recursion == RecursionType.Full && item.StartsWith(path.EndsWith("/", StringComparison.Ordinal) ? path : path + "/", StringComparison.Ordinal);
        }

        // Compares the changeset's tree with that of the next lower changeset.
        private Change[] ChangesOf(int id, SortedDictionary<int, string> folders)
        {
            Change[] result;
            if (changes.TryGetValue(id, out result))
                return result;

            int previous = folders.Keys.LastOrDefault(k => k < id);
            var before = previous > 0 ? ReadTree(folders[previous]) : new SortedDictionary<string, string>();
            var after = ReadTree(folders[id]);
            var list = new List<Change>();

            foreach (var file in after)
            {
                string old;
                if (!before.TryGetValue(file.Key, out old))
                    list.Add(new Change { ChangeType = ChangeType.Add, Item = NewItem(file) });
                else if (!System.IO.File.ReadAllBytes(old).AsSpan().SequenceEqual(System.IO.File.ReadAllBytes(file.Value)))
                    list.Add(new Change { ChangeType = ChangeType.Edit, Item = NewItem(file) });
            }
            foreach (var file in before.Where(f => !after.ContainsKey(f.Key)))
                list.Add(new Change { ChangeType = ChangeType.Delete, Item = NewItem(file) });

            result = list.OrderBy(c => c.Item.ServerItem, StringComparer.Ordinal).ToArray();
            changes[id] = result;
            return result;
        }
    }
}
