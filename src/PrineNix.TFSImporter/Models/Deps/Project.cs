/*
 * Maps D_TFS_Deps_Projects rows: an auto-incremented ID, an integer Solution column and a text
 * Path.
 */
using SQLite;

namespace PrineNix.TFSImporter.Models.Deps
{
  [Table("D_TFS_Deps_Projects")]
  class Project
  {
    [PrimaryKey, AutoIncrement]
    public int ID { get; set; }

    public int Solution { get; set; }

    [Text]
    public string Path { get; set; }
  }
}
