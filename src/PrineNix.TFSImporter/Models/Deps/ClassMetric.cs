/*
 * Maps D_TFS_Deps_ClassMetrics rows; ID is a primary key without auto-increment.
 */
using SQLite;

namespace PrineNix.TFSImporter.Models.Deps
{
  [Table("D_TFS_Deps_ClassMetrics")]
  class ClassMetric
  {
    [PrimaryKey]
    public int ID { get; set; }
  }
}
