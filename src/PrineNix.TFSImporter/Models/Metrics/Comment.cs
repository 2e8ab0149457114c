/*
 * Maps one text Name per version, stored under the version's key, with deletes cascading.
 */
using System;
using SQLite;

namespace PrineNix.TFSImporter.Models.Metrics
{
	[Table("M_SS2007010102")]
	class Comment
	{
		[PrimaryKey]
		[ForeignKey(typeof(PrineNix.TFSImporter.Models.Version), OnDelete = "cascade")]
		public int ID { get; set; }

		[Text]
		public string Name { get; set; }
	}
}
