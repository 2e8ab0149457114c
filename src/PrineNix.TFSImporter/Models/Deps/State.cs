using SQLite;

namespace PrineNix.TFSImporter.Models.Deps
{
  /// <summary>
  /// The last analyzed changeset, in the row with ID 1.
  /// </summary>
  [Table("M_TFS_Deps_State")]
  class State
  {
    [PrimaryKey]
    public int ID { get; set; }

    public int Changelog { get; set; }
  }
}
