/*
 * Maps D_TFS_Deps_Solutions rows: an auto-incremented ID and a text Path.
 */
using SQLite;

namespace PrineNix.TFSImporter.Models.Deps
{
  [Table("D_TFS_Deps_Solutions")]
  class Solution
  {
    [PrimaryKey, AutoIncrement]
    public int ID { get; set; }

    [Text]
    public string Path { get; set; }
  }
}
