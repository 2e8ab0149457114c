/*
 * Maps a work item to a table row. The ID is its primary key, the creation date is stored as a
 * date, and the other fields are stored as text columns.
 */
using System;
using SQLite;

namespace PrineNix.TFSImporter.Models.Metrics
{
    // Represents a WorkItem.
    [Table("D_JK2013051501")]
    class WorkItem
    {
        [PrimaryKey]
        public int ID { get; set; }

        [Text]
        public string Author { get; set; }

        public DateTime CreationDate { get; set; }

        [Text]
        public string Title { get; set; }

        [Text]
        public string Description { get; set; }

        [Text]
        public string State { get; set; }

        [Text]
        public string Reason { get; set; }

        [Text]
        public string Type { get; set; }
    }
}
