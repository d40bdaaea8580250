/*
 * Index record for one article: its Id, title, user stamps, nullable dates and version. The
 * controller tests expect new articles to be drafts at version 0.1 or released at 1.0.
 */
using System;

namespace lormeZo.Service.Contracts.Data
{
    public class ArticleEntry
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Author { get; set; }
        public string CreateUser { get; set; }
        public DateTime? CreateDate { get; set; }
        public string ModifyUser { get; set; }
        public DateTime? ModifyDate { get; set; }
        public Version Version { get; set; }
        public bool IsDraft { get; set; }
    }
}
