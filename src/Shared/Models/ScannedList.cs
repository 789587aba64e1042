using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalneNex.Shared.Models
{
    /// <summary>
    /// A commission: a named list of scanned articles, kept on the device in the "lists" file.
    /// </summary>
    public class ScannedList
    {
        public string ID { get; set; } = Guid.NewGuid().ToString();

        public string Title { get; set; }

        public DateTime Created { get; set; } = DateTime.Now;

        public List<ScannedArticle> Articles { get; set; } = new List<ScannedArticle>();

        public ScannedList()
        {
        }

        public ScannedList(string title)
        {
            Title = title;
        }

        /// <summary>
        /// A header line, then one line "number;title;amount" per article.
        /// </summary>
        public string ToCSV()
        {
            return string.Join("\r\n", new[] { "Artikelnummer;Bezeichnung;Menge" }.Concat(Articles.Select(a => $"{a.ID};{a.Title};{a.Amount}"))) + "\r\n";
        }

        /// <summary>
        /// The order upload form: one line "number;amount" per article, no header.
        /// </summary>
        public string ToUGS()
        {
            return string.Concat(Articles.Select(a => $"{a.ID};{a.Amount}\r\n"));
        }
    }

    public class ScannedArticle
    {
        /// <summary>
        /// The article number; the scanned code until the backend gives the real number.
        /// </summary>
        public string ID { get; set; }

        public string OriginalID { get; set; }

        public string Title { get; set; }

        public int Amount { get; set; }

        public DateTime Added { get; set; }
    }
}
