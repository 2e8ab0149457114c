using SQLite;

namespace PrineNix.TFSImporter.Models
{
    /// <summary>
    /// A version of a file: Name is the changeset number as text, File the file's ID.
    /// </summary>
    [Table("Versions")]
    class Version
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        [Text]
        public string Name { get; set; }

        public int File { get; set; }
    }
}
