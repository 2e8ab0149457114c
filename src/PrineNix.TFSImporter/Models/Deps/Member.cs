/*
 * Maps D_TFS_Deps_Members rows; ID is a primary key without auto-increment.
 */
using SQLite;

namespace PrineNix.TFSImporter.Models.Deps
{
  [Table("D_TFS_Deps_Members")]
  class Member
  {
    [PrimaryKey]
    public int ID { get; set; }
  }
}
