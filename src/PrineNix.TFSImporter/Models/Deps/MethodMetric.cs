/*
 * Maps D_TFS_Deps_MethodMetrics rows; ID is a primary key without auto-increment.
 */
using SQLite;

namespace PrineNix.TFSImporter.Models.Deps
{
  [Table("D_TFS_Deps_MethodMetrics")]
  class MethodMetric
  {
    [PrimaryKey]
    public int ID { get; set; }
  }
}
