/*
 * Defines SQLite row types: DataFile rows keyed by Name, and DatabaseVersion rows in the Version
 * table.
 */
using System;

namespace PridaRio
{
    public class DataFile
    {
        [SQLite.PrimaryKey]
        public string Name { get; set; }
        public string Data { get; set; }
        public string DataType { get; set; }
    }

    [SQLite.Table("Version")]
    public class DatabaseVersion
    {
        public int Major { get; set; }
        public int Minor { get; set; }
        public string PublishDate { get; set; }
        public string UpdateDate { get; set; }
        /// <summary>
        /// Kept out of the table; Major 3 and Minor 1 give "3.1".
        /// </summary>
        [SQLite.Ignore]
        public string Version => $"{Major}.{Minor}";
    }
}
