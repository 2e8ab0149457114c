using System;

namespace SQLite
{
    /// <summary>
    /// Marks a column that refers to another table's row; only a note, the table is created without
    /// a constraint.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    class ForeignKeyAttribute : Attribute
    {
        public ForeignKeyAttribute(Type table)
        {
            Table = table;
        }

        public Type Table { get; private set; }

        public string OnDelete { get; set; }
    }

    /// <summary>
    /// Marks a text column; strings are stored as text already.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    class TextAttribute : Attribute
    {
    }
}
