/*
 * Data classes for published versions: Version holds an array of ProductVersion entries, each with
 * version numbers, publish date, file name and description.
 */
using System;
namespace PridaRio
{

    public class Version
    {
        public ProductVersion[] Versions { get; set; }
    }

    public class ProductVersion
    {
        public string AppVersion { get; set; }
        public int Major { get; set; }
        public int Minor { get; set; }
        public DateTime PublishDate { get; set; }
        public string Filename { get; set; }
        public string Description { get; set; }
    }

}
