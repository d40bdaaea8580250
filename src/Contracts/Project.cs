/*
 * Settings and stamps of one project, which Serializer stores as JSON and the controller holds
 * while a project is open. The controller tests show two fields steering behaviour:
 * IsDraftVersioningEnabled makes new articles start as drafts at version 0.1, and HomeArticleId
 * must name an article that GetArticleById finds before HasValidHomeArticle returns true.
 */
using System;

namespace lormeZo.Service.Contracts.Data
{
    public class Project
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Version { get; set; }
        public string CreateUser { get; set; }
        public DateTime? CreateDate { get; set; }
        public string ModifyUser { get; set; }
        public DateTime? ModifyDate { get; set; }
        public string DictionaryLanguage { get; set; }
        public string HomeArticleId { get; set; }
        public string BackgroundColor { get; set; }
        public string Theme { get; set; }
        public string FormatStyleTitle { get; set; }
        public bool SpellAsYouType { get; set; }
        public bool EnableLocking { get; set; }
        public bool IsVersioningEnabled { get; set; }
        public bool IsDraftVersioningEnabled { get; set; }
        public int KeepNumberOfMajorVersions { get; set; }
        public bool AllowDuplicateTitles { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsSystem { get; set; }
        public bool HideSystemWarning { get; set; }
    }
}
