using SQLite;

namespace PrineNix.TFSImporter.Models.Deps
{
  /// <summary>
  /// A source file of a project, with its fan-out FO.
  /// </summary>
  [Table("D_TFS_Deps_Files")]
  class File
  {
    [PrimaryKey, AutoIncrement]
    public int ID { get; set; }

    public int TFSFile { get; set; }

    public int Solution { get; set; }

    public int Project { get; set; }

    [Text]
    public string Path { get; set; }

    public int FO { get; set; }
  }
}
