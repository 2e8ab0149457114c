/*
 * Table row holding one version's fan-in, fan-out and cohesion, keyed by that version's ID and
 * deleted with it.
 */
using System;

using PrineNix.TFSImporter.Models;

using SQLite;

namespace PrineNix.TFSImporter.Models.Deps
{
  [Table("D_TFS_Deps_VersionedFile")]
  class VersionedFile
  {
    [PrimaryKey, ForeignKey(typeof(Version), OnDelete="cascade")]
    public int ID { get; set; }

    public int FI { get; set; }

    public int FO { get; set; }

    public int Cohesion { get; set; }
  }
}
