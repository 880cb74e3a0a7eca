/*
 * SQLite row for a stored web item with HTML and URL; the database assigns Id on insert.
 */
using SQLite;

namespace PridaRio
{
    public class WebItem
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int Id { get; set; }
        public string Name { get; set; }
        public string ItemType { get; set; }
        public string Html { get; set; }
        public string Url { get; set; }
    }
}
