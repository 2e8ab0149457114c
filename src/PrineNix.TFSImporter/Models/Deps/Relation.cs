/*
 * Maps D_TFS_Deps_Relations rows; ID is a primary key without auto-increment.
 */
using SQLite;

namespace PrineNix.TFSImporter.Models.Deps
{
  [Table("D_TFS_Deps_Relations")]
  class Relation
  {
    [PrimaryKey]
    public int ID { get; set; }
  }
}
