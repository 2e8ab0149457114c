using System;
using SQLite;

namespace PrineNix.TFSImporter.Models
{
    /// <summary>
    /// A file of the repository, by its server path.
    /// </summary>
    [Table("Files")]
    class File
    {
        public enum Types
        {
            Obsolete
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        [Text]
        public string Path { get; set; }

        public Types Type { get; set; }

        public DateTime Time { get; set; }
    }
}
