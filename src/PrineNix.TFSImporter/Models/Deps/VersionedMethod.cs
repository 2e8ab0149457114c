/*
 * Maps D_TFS_Deps_VersionedMethods rows; ID is a primary key without auto-increment.
 */
using SQLite;

namespace PrineNix.TFSImporter.Models.Deps
{
  [Table("D_TFS_Deps_VersionedMethods")]
  class VersionedMethod
  {
    [PrimaryKey]
    public int ID { get; set; }
  }
}
