/*
 * Maps D_TFS_Deps_VersionedClasses rows; ID is a primary key without auto-increment.
 */
using SQLite;

namespace PrineNix.TFSImporter.Models.Deps
{
  [Table("D_TFS_Deps_VersionedClasses")]
  class VersionedClass
  {
    [PrimaryKey]
    public int ID { get; set; }
  }
}
