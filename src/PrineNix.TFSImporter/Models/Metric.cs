using SQLite;

namespace PrineNix.TFSImporter.Models
{
    /// <summary>
    /// A metric of the platform: its ID names its table, Dependencies the data tables it uses.
    /// </summary>
    [Table("Metrics")]
    class Metric
    {
        public enum Types
        {
            Version
        }

        [PrimaryKey, Text]
        public string ID { get; set; }

        [Text]
        public string Name { get; set; }

        public Types Type { get; set; }

        [Text]
        public string Description { get; set; }

        [Text]
        public string Dependencies { get; set; }
    }
}
