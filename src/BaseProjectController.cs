/*
 * Supplies the shared base for a project controller: it declares the abstract async operations
 * that a concrete controller implements against its store, and builds convenience members on top
 * of them. Helpers such as CreateArticle, GenerateArticleId, GetValidFilename, AddCategory and
 * AddTag work only through those abstract calls, so their results depend on how a subclass answers
 * lookups, with null meaning not found. The id-based file overloads resolve an id with GetFileById
 * and then forward to the File-based operation. Three memory caches hold articles, categories and
 * per-article category lists for ten minutes, and InitializeProject and CloseProject empty them.
 * Permission members default either to the negated read-only flag or to true, and one static event
 * broker is shared by every instance of every subclass in the process.
 */
using Appccelerate.EventBroker;
using log4net;
using lormeZo.Core.Interfaces;
using lormeZo.Service.Contracts.Data;
using lormeZo.Service.Contracts.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Threading.Tasks;
using File = lormeZo.Service.Contracts.Data.File;

namespace Lormezo.Core
{
    /// <summary>
    /// Implements IProjectController. Every member without a body is abstract, so a subclass
    /// supplies storage, outline, file, reference, tag and category behavior. The concrete members
    /// form a default policy, and the virtual ones let a subclass replace it.
    /// </summary>
    public abstract class BaseProjectController : IProjectController
    {
        /// <summary>
        /// Object used to provide random string in GenerateId
        /// </summary>
        private Random rnd = new Random((int)(DateTime.Now.Ticks / 1000));

        /// <summary>
        /// Static, so every instance writes through the same logger. Only CloseProject and
        /// CreateArticle log, both at Debug level.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(BaseProjectController));


        /// <summary>
        /// Created once when the type is first used and held for the life of the process. Being
        /// static, it is the same broker for every subclass and every instance, and closing a
        /// project does not reset it.
        /// </summary>
        private static readonly EventBroker eventBroker = new EventBroker();

        /// <summary>
        /// Read-only static access to the shared broker. There is no setter, so callers cannot swap
        /// in another instance.
        /// </summary>
        public static EventBroker EventBroker
        {
            get => eventBroker;
        }

        /// <summary>
        /// This refers to the one process-wide MemoryCache.Default instance; categoryCache and
        /// articleCategoriesCache are this controller's own, so an article, a category and an
        /// article's categories cached under the same id are kept apart. ClearCache empties all
        /// three, along with anything else in the process that uses MemoryCache.Default.
        /// </summary>
        private ObjectCache cache = MemoryCache.Default;

        /// <summary>
        /// Keys are category ids turned into strings by the category cache helpers, and values are
        /// Category objects. Each entry lives ten minutes from insertion.
        /// </summary>
        private ObjectCache categoryCache = new MemoryCache("categories");

        /// <summary>
        /// Keyed by article id. Each value is the List&lt;Category&gt; handed to
        /// AddArticleCategoriesToCache, and GetArticleCategoriesFromCache returns that stored list
        /// object.
        /// </summary>
        private ObjectCache articleCategoriesCache = new MemoryCache("articleCategories");

        protected object lockobject = "lock";

        /// <summary>
        /// Backs IsOutlineChanged and is protected, so subclasses can set it directly. The base
        /// class reaches it only through that property and never raises it on its own.
        /// </summary>
        protected bool isOutlineChanged = false;

        /// <summary>
        /// Backs IsReadOnly. When true, every UserCan property that returns !IsReadOnly becomes
        /// false. Through them, the base CanEditArticle, CanDeleteArticle and CanEditArticles also
        /// return false.
        /// </summary>
        private bool readOnly = false;

        /// <summary>
        /// Null until a subclass assigns it, and reset to null by CloseProject. Project,
        /// CreateArticle and HasValidHomeArticle read it without a null check, so the last two need
        /// a loaded project.
        /// </summary>
        protected Project project;

        /// <summary>
        /// Starts empty. The public setter replaces the whole dictionary, so references obtained
        /// earlier from Properties keep pointing at the old one.
        /// </summary>
        private Dictionary<string, object> properties = new Dictionary<string, object>();

        /// <summary>
        /// Protected, so only subclasses construct it. All state comes from field initializers: no
        /// project is loaded and read-only is off.
        /// </summary>
        protected BaseProjectController()
        {
        }

        /// <summary>
        /// Adds an article to the cache.
        /// </summary>
        /// <param name="article"></param>
        protected void AddArticleToCache(ArticleEntry article)
        {
            // A null article is ignored without error. A non-null article with a null Id makes
            // MemoryCache.Add throw ArgumentNullException.
            if (article != null)
            {
                // The expiry is absolute: the entry is dropped ten minutes after this call,
                // however often it is read in between.
                CacheItemPolicy cacheItemPolicy = new CacheItemPolicy { AbsoluteExpiration = DateTimeOffset.Now.AddMinutes(10) };
                // Add does not overwrite. If an entry with this id is already cached, it stays,
                // and the new object is not stored until that entry expires or is removed. To
                // replace a cached article, call RemoveArticleFromCache first. Because this is
                // MemoryCache.Default, the key space is shared with any other code using that
                // instance.
                cache.Add(article.Id, article, cacheItemPolicy);
            }
        }

        /// <summary>
        /// Clears the entry from the cache.
        /// </summary>
        /// <param name="articleId"></param>
        protected void RemoveArticleFromCache(string articleId)
        {
            // Removing an id that is not cached does nothing. A null id makes MemoryCache.Remove
            // throw ArgumentNullException.
            cache.Remove(articleId);
        }

        /// <summary>
        /// Returns the entry from the cache.
        /// If it does not exist, null is returned.
        /// </summary>
        /// <param name="articleId"></param>
        /// <returns></returns>
        protected ArticleEntry GetArticleFromCache(string articleId)
        {
            // Contains and the indexer are two separate lookups, so an entry that expires in
            // between makes the indexer yield null. The as cast also yields null when the shared
            // default cache holds a non-ArticleEntry value under this key.
            if (cache.Contains(articleId))
                return cache[articleId] as ArticleEntry;
            else
                return null;
        }

        /// <summary>
        /// Clears the cache entirely.
        /// </summary>
        protected void ClearCache()
        {
            // The cast only works because each field holds a MemoryCache; any other ObjectCache
            // assigned here would throw InvalidCastException.
            foreach (ObjectCache c in new ObjectCache[] { cache, categoryCache, articleCategoriesCache })
                foreach (KeyValuePair<string, object> o in (MemoryCache)c)
                    c.Remove(o.Key);
        }

        public abstract void RenameProject(string title);

        public abstract void SaveProject();

        public abstract string Name
        {
            get;
        }

        public abstract string Version
        {
            get;
        }

        public abstract Task<EntityContext> GetEntityContext(Entity entity);
        /// <summary>
        /// Every include flag defaults to false, so a bare call asks the implementation for
        /// articles without categories, tags or references.
        /// </summary>
        public abstract Task<IEnumerable<ArticleEntry>> GetArticles(bool includeCategories = false, bool includeTags = false, bool includeReferences = false, LoadOptions loadOptions = null);
        public abstract Task<IEnumerable<ArticleEntry>> GetDraftArticles(string modifyUser = null, bool includeCategories = false, bool includeTags = false, bool includeReferences = false, LoadOptions loadOptions = null);
        public abstract Task<ArticleEntry> GetBasesUponDraftArticle(string baseArticleId);
        public abstract Task<long> GetArticlesCount();
        public abstract Task<ArticleEntry> PublishArticle(string articleId, string notes, bool deleteDraftVersionHistory, string userId, string clientId = null);
        /// <summary>
        /// The base class relies on this returning null for an unknown id. GenerateArticleId loops
        /// until it gets null, and GetArticleTitleById and HasValidHomeArticle treat null as
        /// absent. All three call it with the default useDraft of false.
        /// </summary>
        public abstract Task<ArticleEntry> GetArticleById(string id, bool useDraft = false);
        public abstract Task<List<ArticleNode>> GetRootArticles(bool includeChildren = false, bool includeCategories = false, bool includeTags = false, bool includeReferences = false);
        public abstract Task<List<ArticleNode>> GetChildArticles(string parentArticleId, bool includeChildren = false, bool includeCategories = false, bool includeTags = false, bool includeReferences = false, List<string> parentIds = null);
        public abstract Task<List<List<string>>> GetPathsToArticle(string articleId);
        public abstract Task<List<List<string>>> GetPathsFromArticle(string articleId);
        public abstract Task<ArticleEntry> CreateDraftFromArticle(string articleId, string userId, string clientId = null);
        public abstract Task<List<ArticleEntry>> GetRelatedArticles(string articleId);
        public abstract Task UpdateArticleLinks(string articleId, List<string> linkedArticleIds);
        public abstract Task<List<ArticleEntry>> GetOutgoingArticleLinks(string sourceArticleId);
        public abstract Task<List<ArticleEntry>> GetIncomingArticleLinks(string sourceArticleId);
        public abstract Task DeleteArticle(string articleId, bool moveChildrenToParent, string newParentId, bool cascadeDeleteChildren, bool deleteArticlesWithOtherParents = false, bool deleteFiles = false, string userId = null, string clientId = null);
        public abstract Task RenameArticle(string articleId, string newTitle, string userId, bool supressEvent = false);
        public abstract bool CanMoveToChild(ArticleNode node);
        public abstract bool CanMoveToParent(ArticleNode node);
        public abstract bool CanMoveToPrevious(ArticleNode node);
        public abstract bool CanMoveToNext(ArticleNode node);
        public abstract Task MoveArticleToChild(ArticleNode node, string newParentId, int? index = null, bool silentMode = false, string clientId = null);
        public abstract Task MoveArticleToChild(string articleId, string currentParentId, string newParentId, int? index = null, bool silentMode = false, string clientId = null);
        public abstract Task MoveNode(ArticleNode node, bool next, string clientId = null);
        public abstract Task MoveNode(ArticleNode node, int index, string clientId = null);
        public abstract Task SortChildrenByName(ArticleNode parent, SortOrder sortOrder, string clientId = null);
        public abstract Task SortChildrenByModifiedDate(ArticleNode parent, SortOrder sortOrder, string clientId = null);
        public abstract Task<ArticleNode> GetArticleNode(string articleId, string parentId);
        public abstract Task<bool> CanAddParent(string articleId, string parentId, bool isDraft = false);
        public abstract Task AddParent(string articleId, string parentId, bool isDraft = false, string clientId = null);
        public abstract Task RemoveParent(string articleId, string parentId, bool isDraft = false, string clientId = null);
        public abstract Task UpdateParent(string articleId, string currentParentId, string newParentId, bool isDraft = false, string clientId = null);
        public abstract Task RemoveArticleFromParents(string articleId, bool saveData, string clientId = null);
        public abstract Task MoveNode(string articleId, string parentArticleId, bool next, string clientId = null);
        public abstract Task MoveNode(string articleId, string parentArticleId, int index, string clientId = null);
        public abstract Task RemoveArticleFromOutline(string articleId, string clientId = null);
        public abstract Task SaveArticleContent(ArticleEntry article, byte[] content);
        public abstract Task<bool> IsLegalArticleTitle(string title, string ignoreArticleId);
        /// <summary>
        /// CreateArticle calls this with a null ignoreArticleId and uses the returned string as the
        /// new title, so the stored title may differ from the one requested.
        /// </summary>
        public abstract Task<string> GetLegalArticleTitle(string title, string ignoreArticleId);
        public abstract Task<string> GetLegalTagTitle(string title, long? ignoreTagId);
        /// <summary>
        /// The one-argument GetArticleIdByName overload forwards here with ignoreCase set to false.
        /// </summary>
        public abstract Task<string> GetArticleIdByName(string name, bool ignoreCase);
        /// <summary>
        /// The AddArticle overload without a parentId forwards here with a null parent.
        /// </summary>
        public abstract Task<ArticleEntry> AddArticle(ArticleEntry term, string parentId, bool openEditMode, string clientId = null, bool skipEventPublication = false);
        public abstract Task<ArticleEntry> AddNewArticle(ArticleEntry article, string parentId = null, int? index = null, bool silentMode = false, bool isQuickAdd = false, string clientId = null);
        public abstract Task UpdateArticle(ArticleEntry term, bool checkTitle = true, string clientId = null);
        public abstract Task SaveArticlePreview(string articleId, byte[] previewImage);
        public abstract Task<string> DuplicateArticle(string articleId, bool copyFiles, bool copyReferences, bool copyTags, string userId, string clientId = null);
        public abstract Task<byte[]> GetTemplateContent();
        public abstract Task SaveTemplateContent(byte[] content);
        /// <summary>
        /// The two-argument GetArticleContent overload passes a null version here.
        /// </summary>
        public abstract Task<byte[]> GetArticleContent(string articleId, ArticleFormat format, Version version);
        public abstract Task<byte[]> GetArticlePreviewImage(string articleId, int width, int height);
        public abstract Task<byte[]> GetImage(string articleId, string filename);
        public abstract Task<IEnumerable<File>> GetFiles();
        public abstract Task<List<ArticleEntry>> GetArticlesWithFile(string fileId);
        public abstract Task<List<Reference>> GetReferencesWithFile(string fileId);
        public abstract Task<List<File>> GetReferenceFiles(string referenceId);
        public abstract Task<List<File>> GetArticleFiles(string articleId);
        /// <summary>
        /// FilenameExists treats a null result as no such file, and GetValidFilename keeps trying
        /// names until this returns null.
        /// </summary>
        public abstract Task<File> GetFileByName(string filename);
        public abstract Task<File> GetFileByUrl(string fullPath);
        /// <summary>
        /// Every id-based file wrapper starts here. A null result makes FileExists(string) return
        /// false, and the other wrappers throw FileNotFoundException.
        /// </summary>
        public abstract Task<File> GetFileById(string id);
        public abstract Task<File> AddFile(string sourcePath, bool isReference = false, bool isTemporary = false, bool overrideExisting = false, bool openDetails = false);
        public abstract Task<List<File>> AddFiles(List<string> sourcePaths, bool isReference = false, bool isTemporary = false, bool overrideExisting = false);
        public abstract Task<File> AddFile(File file, string userId, bool openDetails = false);
        public abstract Task<List<File>> AddFiles(List<File> files, string userId);
        public abstract Task SaveTemporaryFile(File file);
        public abstract Task SaveTemporaryFiles(List<File> files);
        public abstract Task AddArticleFile(string fileId, string articleId, bool autoSave = true);
        public abstract Task AddReferenceFile(string fileId, string referenceId, bool autoSave = true);
        public abstract Task RemoveReferenceFile(string fileId, string referenceId, bool autoSave = true);
        public abstract Task UpdateFile(string fileId, File newFile);
        public abstract Task FillFileFromDisk(File file, string sourcePath, bool isReference = false, bool isTemporary = false);
        public abstract Task RenameFile(string fileId, string newName);
        /// <summary>
        /// Reached from FileExists(string) only after GetFileById has found a record, so on that
        /// path it receives a non-null File.
        /// </summary>
        public abstract Task<bool> FileExists(File file);
        public abstract Task CopyFile(File file, string targetPath);
        /// <summary>
        /// Target of OpenFile(string). The same pattern links OpenFileWith, PrintFile,
        /// CanPrintFile, FileProperties, SaveFileAs and DeleteFile to their id-taking wrappers.
        /// </summary>
        public abstract Task OpenFile(File file);
        public abstract Task OpenFileWith(File file);
        public abstract Task PrintFile(File file);
        public abstract Task<bool> CanPrintFile(File file);
        public abstract Task FileProperties(File file);
        public abstract Task SaveFileAs(File file);
        public abstract Task CopyFileToClipboard(File file);
        public abstract Task DeleteFile(File file, string userId);
        public abstract Task<byte[]> GetFilePreview(string fileId);
        public abstract Task SetHomeArticleId(string articleId);
        public abstract Task<SearchResult> GetSearchResults(SearchQuery searchQuery);
        public abstract Task<IEnumerable<ArticleVersion>> GetArticleVersions(string articleId);
        public abstract Task DeleteArticleVersion(ArticleVersion articleVersion);
        public abstract Task DeleteArticleVersions(List<ArticleVersion> articleVersions);
        public abstract Task DeleteAllArticleVersions(string articleId);
        public abstract Task<ArticleVersion> GetArticleVersionForArticle(string articleId, Version version);
        public abstract Task RestoreVersion(ArticleEntry article, ArticleVersion articleVersion, string userId, string clientId = null);
        public abstract Task<bool> HasChildren(string articleId);
        public abstract Task<bool> HasParents(string articleId);
        public abstract Task<List<ArticleEntry>> GetChildren(string articleId, bool isDraft = false);
        public abstract Task<List<ArticleEntry>> GetParents(string articleId, bool isDraft = false);
        public abstract Task<RecycleBinItem> AddToRecycleBin(ArticleEntry article, string userId);
        public abstract Task<RecycleBinItem> AddToRecycleBin(Reference reference, string userId);
        public abstract Task<RecycleBinItem> AddToRecycleBin(File file, string userId);
        public abstract Task RemoveFromRecycleBin(RecycleBinItem item);
        public abstract Task RestoreFromRecycleBin(RecycleBinItem item);
        public abstract Task<List<RecycleBinItem>> GetRecycleBin();
        public abstract Task<IEnumerable<Reference>> GetReferences(EntityType entityType, string entityId);
        public abstract Task<IEnumerable<Reference>> GetReferences();
        public abstract Task<IEnumerable<Reference>> GetReferences(List<string> referenceIds);
        public abstract Task<long> GetReferencesCount();
        public abstract Task<Reference> GetReferenceById(string id);
        public abstract Task<Reference> GetReferenceByTag(string tag);
        public abstract Task<Reference> GetReferenceByUrl(string url);
        public abstract Task AddArticleReference(string referenceId, string articleId);
        public abstract Task RemoveArticleReference(string referenceId, string articleid);
        public abstract Task AddFileReference(string referenceId, string fileId);
        public abstract Task RemoveFileReference(string referenceId, string fileId);
        public abstract Task<string> GenerateReferenceTag(Reference reference);
        public abstract Task UpdateReference(Reference reference, string userId);
        public abstract Task DeleteReferences(string userId, params string[] referenceIds);
        public abstract Task<List<string>> AddReferences(string userId, params Reference[] references);
        public abstract Task<List<ArticleEntry>> GetArticlesWithReference(string referenceId);
        public abstract Task SaveReferenceCover(string referenceId, byte[] cover);
        public abstract Task<byte[]> GetReferenceCover(string referenceId);
        public abstract Task DeleteReferenceCover(string referenceId);
        public abstract Task<Creator> AddCreator(Creator creator);
        public abstract Task RemoveCreator(long id);
        public abstract Task UpdateCreator(Creator creator);
        public abstract Task AddCreatorToReference(Creator creator, string referenceId, string fieldName);
        public abstract Task AddCreatorToReference(long creatorId, string referenceId, string fieldName);
        public abstract Task RemoveCreatorFromReference(long creatorId, string referenceId);
        public abstract Task UpdateCreatorsForReference(List<Creator> creators, string referenceId, string fieldName);
        public abstract Task<IEnumerable<Creator>> GetCreatorsForReference(string referenceId, string fieldName);
        public abstract Task<IEnumerable<Creator>> GetCreators();
        public abstract Task<IEnumerable<Note>> GetNotes(Entity entity);
        public abstract Task<Note> GetNote(long noteId);
        public abstract Task<Note> AddNote(Note note);
        public abstract Task UpdateNote(Note note);
        public abstract Task DeleteNotes(Entity entity);
        public abstract Task DeleteNote(long noteId);
        public abstract Task<IEnumerable<Category>> GetCategories();
        public abstract Task<IEnumerable<Category>> GetCategories(params long[] categoryIds);
        public abstract Task<Category> GetCategory(long categoryId);
        /// <summary>
        /// AddCategory wraps a single category in an array for this overload and returns the first
        /// element of the list it yields.
        /// </summary>
        public abstract Task<List<Category>> AddCategories(params Category[] categories);
        public abstract Task DeleteCategory(long categoryId);
        public abstract Task UpdateCategory(Category category);
        public abstract Task CategoryMoveUp(long categoryId);
        public abstract Task CategoryMoveDown(long categoryId);
        public abstract Task<IEnumerable<Category>> GetCategories(Entity entity);
        public abstract Task<int> GetCategoriesCount(Entity entity);
        public abstract Task<List<Entity>> GetEntitiesForCategory(long categoryId);
        public abstract Task UpdateCategory(Entity entity, long oldCategoryId, long newCategoryId);
        public abstract Task RemoveCategories(Entity entity, params long[] categoryIds);
        public abstract Task AddCategories(Entity entity, params Category[] categories);
        public abstract Task AddCategories(Category category, params Entity[] entities);
        public abstract Task RemoveCategories(Entity entity);
        public abstract Task<IEnumerable<CategoryGroup>> GetCategoryGroups();
        public abstract Task<CategoryGroup> GetCategoryGroup(long id);
        public abstract Task<CategoryGroup> AddCategoryGroup(CategoryGroup categoryGroup);
        public abstract Task DeleteCategoryGroup(long id, bool deleteCategories = false);
        public abstract Task UpdateCategoryGroup(CategoryGroup categoryGroup);
        public abstract Task AddCategoryToGroup(long categoryId, long categoryGroupId);
        public abstract Task RemoveCategoryFromGroup(long categoryId, long categoryGroupId);
        public abstract Task<IEnumerable<Category>> GetCategoriesForGroup(long categoryGroupId);
        public abstract Task<List<FeatureEntity>> GetEntitiesForCategoryGroup(long categoryGroupId);
        public abstract Task<IEnumerable<Alias>> GetAliases(string articleId);
        public abstract Task<Alias> AddAlias(string articleId, string title);
        public abstract Task DeleteAlias(long id);
        public abstract Task DeleteAllAliases(string articleId);
        public abstract Task UpdateAlias(long id, string title);
        public abstract Task<IEnumerable<History>> GetHistories();
        public abstract Task<IEnumerable<History>> GetHistoriesForItem(HistoryItem item, string itemId);
        public abstract Task<History> AddHistory(History history);
        public abstract Task DeleteHistory(long id);
        public abstract Task UpdateTag(Tag tag);
        public abstract Task MergeTags(Tag tag, Tag targetTag);
        public abstract Task<List<Tag>> GetTags();
        public abstract Task<List<Tag>> GetTags(params long[] tagIds);
        public abstract Task DeleteTags(params long[] tagIds);
        /// <summary>
        /// AddTag calls this overload with a one-element array and keeps only the first returned
        /// tag.
        /// </summary>
        public abstract Task<List<Tag>> AddTags(params Tag[] tags);
        public abstract Task<Tag> GetTag(long tagId);
        public abstract Task<Tag> GetTagByName(string name);
        public abstract Task<long> GetTagsCount();
        public abstract Task<List<Tuple<Tag, long>>> GetTagsWithCount();
        public abstract Task<Tuple<Tag, long>> GetTagWithCount(long tagId);
        public abstract Task<long> GetFilesCount();
        public abstract Task<long> GetRecycleBinCount();
        public abstract Task RemoveArticleReferences(string articleid);
        public abstract Task RemoveArticleFile(string fileId, string articleId);
        public abstract Task RemoveArticleFiles(string articleId);
        public abstract Task<bool> IsTagInEntity(Tag tag, Entity entity);
        public abstract Task<List<Tag>> GetTagsForEntity(Entity entity);
        public abstract Task RemoveTags(Entity entity, params long[] tagIds);
        public abstract Task RemoveTags(Entity entity);
        public abstract Task<int> GeEntityTagsCount(Entity entity);
        public abstract Task AddTags(Entity entity, params Tag[] tags);
        public abstract Task AddTags(Tag tag, params Entity[] entities);
        public abstract Task<List<Entity>> GetEntitiesForTag(long tagId);
        public abstract Task<int> GetChildrenCount(string articleId, bool isDraft = false);
        public abstract Task<int> GetParentsCount(string articleId, bool isDraft = false);
        public abstract Task<int> GetEntityReferencesCount(EntityType entityType, string entityId);
        public abstract Task<int> GetArticleFilesCount(string articleId);
        public abstract Task<int> GetArticleVersionsCount(string articleId);
        public abstract Task<int> GetArticleTagsCount(string articleId);
        public abstract Task<int> GetReferenceTagsCount(string articleId);
        public abstract Task<int> GetFileTagsCount(string articleId);
        public abstract Task<int> GetNotesCount(Entity entity);
        public abstract Task<int> GetAliasesCount(string articleId);
        public abstract Task<IEnumerable<Citation>> GetCitations(Entity entity);
        public abstract Task<IEnumerable<Citation>> GetCitations();
        public abstract Task<int> GetCitationsCount(Entity entity);
        public abstract Task<Citation> GetCitation(long citationId);
        public abstract Task<Citation> AddCitation(Citation citation);
        public abstract Task UpdateCitation(Citation citation);
        public abstract Task DeleteCitations(Entity entity);
        public abstract Task DeleteCitation(long citationId);

        /// <summary>
        /// Empties all three caches, including every other entry in the process-wide
        /// MemoryCache.Default. It does not touch the project field, the properties dictionary or
        /// the read-only flag. Being protected, only subclasses can call it.
        /// </summary>
        protected void InitializeProject()
        {
            ClearCache();
        }

        /// <summary>
        /// The base value is false. There is no setter, so overriding is the only way to change it.
        /// </summary>
        public virtual bool DisableControlsWhileLoading
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Runs synchronously despite returning a Task. It logs, and if a project is loaded it
        /// drops the project and empties the caches. With no project loaded, the caches are left as
        /// they are, so a second call only logs.
        /// </summary>
        public virtual Task CloseProject()
        {
            log.Debug("CloseProject");
            if (project != null)
            {
                // The project is nulled before the caches are cleared. From here on, CreateArticle
                // and HasValidHomeArticle throw NullReferenceException until a subclass assigns a
                // new project.
                project = null;

                ClearCache();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The current project.
        /// </summary>
        public Project Project
        {
            // There is no setter; subclasses change the current project through the protected
            // project field.
            get
            {
                return project;
            }
        }

        /// <summary>
        /// Collection of controller specific properties.
        /// </summary>
        public Dictionary<string, object> Properties
        {
            get { return properties; }
            // Accepts any dictionary, including null, in which case readers of Properties get
            // null.
            set { properties = value; }
        }

        #region Methods


        /// <summary>
        /// Whether a connection to the backend is available, and whether
        /// an operation that addresses the backend can be done.
        /// </summary>
        public virtual bool IsConnectionAvailable
        {
            // The base value is true and can only be changed by overriding.
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Readonly? 
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                // No event or cache change follows. The effect shows only the next time a
                // permission property is read.
                readOnly = value;
            }
        }


        /// <summary>
        /// Whether or not there is a current user (even if it is a guest).
        /// </summary>
        /// <returns>True if there is a current user, false if not.</returns>
        public virtual bool HasCurrentUser
        {
            // The base value is false, even though CurrentUsername returns the operating-system
            // user name; the two are not linked here.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The base value is an empty string, not null.
        /// </summary>
        public virtual string UserSummary
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// In the base class, this property and the add, delete, delete-version, outline,
        /// references, style-sheet and files permissions below all equal !IsReadOnly. Setting
        /// IsReadOnly to true turns them all to false at once.
        /// </summary>
        public virtual bool UserCanEditArticle
        {
            get
            {
                return !IsReadOnly;
            }
        }

        public virtual bool UserCanReadArticle
        {
            get
            {
                return true;
            }
        }
        public virtual bool UserCanAddArticle
        {
            get
            {
                return !IsReadOnly;
            }
        }

        public virtual bool UserCanDeleteArticle
        {
            get
            {
                return !IsReadOnly;
            }
        }

        public virtual bool UserCanDeleteArticleVersion
        {
            get
            {
                return !IsReadOnly;
            }
        }

        public virtual bool UserCanEditOutline
        {
            get
            {
                return !IsReadOnly;
            }
        }

        public virtual bool UserCanEditReferences
        {
            get
            {
                return !IsReadOnly;
            }
        }

        public virtual bool UserCanEditStyleSheet
        {
            get
            {
                return !IsReadOnly;
            }
        }

        public virtual bool UserCanEditFiles
        {
            get
            {
                return !IsReadOnly;
            }
        }

        /// <summary>
        /// From here through UserCanDeleteNote, the base values are true and ignore IsReadOnly.
        /// With IsReadOnly true, UserCanEditArticle is false, while UserCanPublishDraftVersion,
        /// UserCanRestoreVersion and UserCanEditTags stay true.
        /// </summary>
        public virtual bool UserCanViewDraftVersion
        {
            get
            {
                return true;
            }
        }

        public virtual bool UserCanPublishDraftVersion
        {
            get
            {
                return true;
            }
        }

        public virtual bool UserCanRestoreVersion
        {
            get
            {
                return true;
            }
        }

        public virtual bool UserCanExport
        {
            get
            {
                return true;
            }
        }

        public virtual bool UserCanImport
        {
            get
            {
                return true;
            }
        }

        public virtual bool UserCanPrint
        {
            get
            {
                return true;
            }
        }

        public virtual bool UserCanManageRecycleBin
        {
            get
            {
                return true;
            }
        }

        public virtual bool UserCanManageCategories
        {
            get
            {
                return true;
            }
        }

        public virtual bool UserCanEditTags
        {
            get
            {
                return true;
            }
        }

        public virtual bool UserCanEditNote => true;

        public virtual bool UserCanDeleteNote => true;

        /// <summary>
        /// Not virtual, and true for every id, including null; the id plays no part in the result.
        /// </summary>
        public bool UserCanViewArticle(string id)
        {
            return true;
        }

        /// <summary>
        /// Returns whether or not the current user may view this article or not.
        /// </summary>
        /// <param name="article"></param>
        /// <returns></returns>
        public bool UserCanViewArticle(ArticleEntry article)
        {
            // Also not virtual. The argument is not read, so null gives true as well.
            return true;
        }

        /// <summary>
        /// Separate from UserCanAddArticle. This base value is true even when IsReadOnly makes
        /// UserCanAddArticle false.
        /// </summary>
        public virtual bool CanAddArticles
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns whether or not the current user may delete this article or not.
        /// </summary>
        /// <param name="articleId"></param>
        /// <returns></returns>
        public virtual bool CanDeleteArticle(string articleId)
        {
            // The id plays no part in the base result, which equals UserCanDeleteArticle. An
            // override can add per-article checks after this gate.
            if (!UserCanDeleteArticle)
                return false;

            return true;
        }

        /// <summary>
        /// Returns true if the user may edit this article.
        /// </summary>
        /// <param name="articleId"></param>
        /// <returns></returns>
        public virtual bool CanEditArticle(string articleId)
        {
            // Follows UserCanEditArticle in the same way CanDeleteArticle follows its property.
            // With IsReadOnly true, this returns false for any id.
            if (!UserCanEditArticle)
                return false;

            return true;
        }

        public bool CanEditArticles(string article1, string article2)
        {
            // Calls the virtual CanEditArticle, so a subclass override applies to each id. The &&
            // stops at the first false: if article1 fails, article2 is never checked.
            return CanEditArticle(article1) && CanEditArticle(article2);
        }

        public bool CanEditArticles(string article1, string article2, string article3)
        {
            // Works like the two-id form, evaluating left to right and stopping at the first id
            // that cannot be edited.
            return CanEditArticle(article1) && CanEditArticle(article2) && CanEditArticle(article3);
        }

        /// <summary>
        /// For this current controller.
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        public async Task<ArticleEntry> CreateArticle(string title, string id = null)
        {
            // Only builds the entry. Nothing here passes it to AddArticle or any save method, so
            // the caller must store it.
            ArticleEntry article = new ArticleEntry();
            // DateTime.Now is read once and assigned to both, so the creation and modification
            // times are identical local times.
            article.CreateDate = article.ModifyDate = DateTime.Now;
            // All three user fields take CurrentUserId, which in the base class resolves to
            // Environment.UserName through CurrentUsername.
            article.Author = article.ModifyUser = article.CreateUser = CurrentUserId;
            // The title is made legal before the id exists, so with a null ignoreArticleId every
            // existing article counts against it.
            article.Title = await GetLegalArticleTitle(title, null);

            // A supplied non-empty id is used as given, with no collision lookup. Only a null or
            // empty id goes through GenerateArticleId, which costs one or more GetArticleById
            // calls.
            if (!string.IsNullOrEmpty(id))
                article.Id = id;
            else
                article.Id = await GenerateArticleId();

            // This is the first read of Project. With no project loaded, it throws
            // NullReferenceException here, after the title and id lookups have already run.
            log.Debug($"CreateArticle title: {title}, IsDraftVersioningEnabled: {Project.IsDraftVersioningEnabled}");
            if (Project.IsDraftVersioningEnabled)
            {
                // With draft versioning on, the entry starts as a draft at version 0.1; otherwise
                // it starts at 1.0 and is not marked as a draft.
                article.IsDraft = true;
                article.Version = new Version(0, 1);
            }
            else
            {
                article.Version = new Version(1, 0);
            }

            return article;
        }

        /// <summary>
        /// Returns the title of the article with the specified id.
        /// If it does not exist, null is returned.
        /// </summary>
        /// <param name="articleId"></param>
        /// <returns></returns>
        public async Task<string> GetArticleTitleById(string articleId)
        {
            // Uses the default useDraft of false. A null result from GetArticleById gives a null
            // title.
            ArticleEntry entry = await GetArticleById(articleId);
            if (entry != null)
                return entry.Title;
            else
                return null;
        }

        public Task<ArticleEntry> AddArticle(ArticleEntry term, bool openEditMode, string clientId = null, bool skipEventPublication = false)
        {
            // Arguments go in the abstract overload's order: term, a null parentId, openEditMode,
            // clientId and skipEventPublication.
            return AddArticle(term, null, openEditMode, clientId, skipEventPublication);
        }

        public virtual string CurrentUserId
        {
            get
            {
                // Overriding only CurrentUsername also changes CurrentUserId, and with it the user
                // fields that CreateArticle sets.
                return CurrentUsername;
            }
        }

        /// <summary>
        /// Gets the current user name.
        /// </summary>
        public virtual string CurrentUsername
        {
            get
            {
                // This is the operating-system account running the process, not a project user.
                return Environment.UserName;
            }
        }

        /// <summary>
        /// Returns the name of the user with the specified id.
        /// If no user could be found, that id is returned.
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public virtual Task<string> GetUsernameById(string userId)
        {
            // Null or empty becomes "-"; anything else comes back unchanged, so "u7" gives "u7".
            // The base class makes no lookup.
            if (string.IsNullOrEmpty(userId))
                return Task.FromResult("-");
            else
                return Task.FromResult(userId);
        }

        public bool IsOutlineChanged
        {
            get
            {
                return isOutlineChanged;
            }
            set
            {
                // A plain store into the protected field; nothing is notified.
                isOutlineChanged = value;
            }
        }

        public virtual bool OutlineNeedsRefresh
        {
            get
            {
                // The base getter always returns false and the setter discards its value.
                // Assigning true and reading back still gives false unless a subclass overrides
                // both.
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// This wrapper function should be called before editing an article. 
        /// If the base implementation returns false, editing should be disallowed.
        /// If true it should proceed. Remember to call EndEditingArticle when done.
        /// </summary>
        /// <param name="article"></param>
        /// <param name="isCreate"></param>
        /// <returns></returns>
        public virtual Task<bool> BeginEditingArticle(ArticleEntry article, bool isCreate)
        {
            // The base result is true for any article and either value of isCreate; nothing is
            // locked or recorded.
            return Task.FromResult(true);
        }

        /// <summary>
        /// This wrapper function should be called after editing an article, also if it 
        /// failed. The base implementation takes no actions.
        /// </summary>
        /// <param name="article"></param>
        /// <param name="notes"></param>
        /// <param name="cancel"></param>
        /// <param name="createVersion"></param>
        /// <returns></returns>
        public virtual Task<Version> EndEditingArticle(ArticleEntry article, string notes, bool cancel, bool createVersion)
        {
            // new Version() is 0.0. The notes, cancel and createVersion arguments are ignored, so
            // no version is created here whatever createVersion says.
            return Task.FromResult(new Version());
        }

        /// <summary>
        /// Returns the name of the user that has locked the article.
        /// The base implementation always returns null.
        /// </summary>
        /// <param name="articleId"></param>
        /// <returns></returns>
        public string GetLockedUserName(string articleId)
        {
            // Not virtual; the base class returns null for every id.
            return null;
        }

        /// <summary>
        /// Returns whether or not tags can be edited.
        /// </summary>
        public virtual bool CanEditTags
        {
            get
            {
                // The base value is true. It is separate from UserCanEditTags, which is also true
                // in the base class.
                return true;
            }
        }

        /// <summary>
        /// Returns whether a home article has been defined
        /// and it exists.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> HasValidHomeArticle()
        {
            // A null or empty HomeArticleId returns false without any lookup. Otherwise one
            // GetArticleById call with useDraft false decides. A project must be loaded.
            if (string.IsNullOrEmpty(Project.HomeArticleId))
                return false;

            ArticleEntry entry = await GetArticleById(Project.HomeArticleId);
            return entry != null;
        }

        /// <summary>
        /// Generates a random project id.
        /// </summary>
        /// <returns></returns>
        public static string GenerateProjectId()
        {
            // Static and independent of rnd. It returns a GUID in its 36-character hyphenated
            // form: groups of 8, 4, 4, 4 and 12 hex digits.
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Generates a random string (id) of lowercase and uppercase letters.
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public string GenerateId(int length)
        {
            // The string is built by repeated concatenation, one new string per letter, which
            // stays cheap at lengths such as the 16 used for article ids.
            string s = "";
            // Random.Next(min, max) excludes max, so max is one past 'z' and 'Z': all 52 letters
            // are produced. Each position picks the case first with Next(2), which gives 0 or 1.
            // The 'x' start value is always overwritten. A length of zero or less returns an
            // empty string.
            for (int i = 0; i < length; i++)
            {
                // Picking the case first gives each of the 52 letters a chance of 1/52: 1/2 for
                // the case times 1/26 for the letter within it.
                int r = rnd.Next(2);
                char c = 'x';
                if (r == 0) // use lowercase
                    c = (char)rnd.Next('a', 'z' + 1);
                else
                    // use uppercase
                    c = (char)rnd.Next('A', 'Z' + 1);

                s += c.ToString();
            }

            return s;
        }

        /// <summary>
        /// Generates a new, unused article id.
        /// </summary>
        /// <returns></returns>
        public async Task<string> GenerateArticleId()
        {
            string id;
            ArticleEntry existing;

            // Ids are drawn until GetArticleById finds no article with that id. The lookup uses
            // the default useDraft of false. Each attempt costs one back-end lookup; with 16
            // letters from a 52-letter set, repeats are rare.
            do
            {
                id = GenerateId(16);
                existing = await GetArticleById(id);
            }
            while (existing != null);

            return id;
        }


        /// <summary>
        /// Returns the id of the article with the corresponding name.
        /// If it cannot be found null is returned.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Task<string> GetArticleIdByName(string name)
        {
            // Forwards with ignoreCase false, so this overload asks for a case-sensitive match.
            return GetArticleIdByName(name, false);
        }


        public Task<byte[]> GetArticleContent(string articleId, ArticleFormat format)
        {
            // The null version is passed straight through; what null selects is left to the
            // implementation.
            return GetArticleContent(articleId, format, null);
        }

        /// <summary>
        /// Returns a filename that does not exist yet.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public virtual async Task<string> GetValidFilename(string filename)
        {
            // The name and extension come from the original input once, so numbered candidates do
            // not pile up as "a (1) (2)". Any directory part is dropped from the candidates.
            string plainname = Path.GetFileNameWithoutExtension(filename);
            string extension = Path.GetExtension(filename);
            int count = 1;
            // Each pass asks FilenameExists, and through it GetFileByName, so uniqueness is
            // checked against the project's file records, not the disk. For "report.pdf" with
            // "report.pdf" and "report (1).pdf" taken, the result is "report (2).pdf". A name
            // without an extension, such as "notes", becomes "notes (1)".
            while (await FilenameExists(filename))
                filename = string.Format("{0} ({1}){2}", plainname, count++, extension);

            return filename;
        }

        /// <summary>
        /// Returns whether a certain filename exists.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public virtual async Task<bool> FilenameExists(string filename)
        {
            File found = await GetFileByName(filename);

            // Any non-null File counts as taken; null means the name is free.
            return found != null;
        }

        public virtual async Task<bool> FileExists(string fileId)
        {
            // A missing record returns false here instead of throwing, unlike the other id-based
            // file wrappers.
            File file = await GetFileById(fileId);
            if (file == null)
                return false;

            // A record exists, so the answer comes from the File-based overload.
            return await FileExists(file);
        }

        public virtual async Task OpenFile(string fileId)
        {
            File file = await GetFileById(fileId);
            // The exception carries its default message, and the id is not attached to it.
            if (file == null)
                throw new FileNotFoundException();

            await OpenFile(file);
        }

        public virtual async Task<bool> CanPrintFile(string fileId)
        {
            // Unlike FileExists(string), a missing record throws here rather than answering false.
            File file = await GetFileById(fileId);
            if (file == null)
                throw new FileNotFoundException();

            return await CanPrintFile(file);
        }

        public virtual async Task OpenFileWith(string fileId)
        {
            // Follows the same lookup-then-forward pattern as OpenFile(string).
            File file = await GetFileById(fileId);
            if (file == null)
                throw new FileNotFoundException();

            await OpenFileWith(file);
        }

        public virtual async Task FileProperties(string fileId)
        {
            // Follows the same lookup-then-forward pattern, throwing before any File-based call
            // when the id is unknown.
            File file = await GetFileById(fileId);
            if (file == null)
                throw new FileNotFoundException();

            await FileProperties(file);
        }

        public virtual async Task SaveFileAs(string fileId)
        {
            // Follows the same lookup-then-forward pattern as the other id-based file wrappers.
            File file = await GetFileById(fileId);
            if (file == null)
                throw new FileNotFoundException();

            await SaveFileAs(file);
        }

        public virtual async Task PrintFile(string fileId)
        {
            // Follows the same lookup-then-forward pattern as the other id-based file wrappers.
            File file = await GetFileById(fileId);
            if (file == null)
                throw new FileNotFoundException();

            await PrintFile(file);
        }

        public virtual async Task DeleteFile(string fileId, string userId)
        {
            // After the lookup succeeds, userId passes unchanged to the File-based DeleteFile.
            File file = await GetFileById(fileId);
            if (file == null)
                throw new FileNotFoundException();

            await DeleteFile(file, userId);
        }

        public virtual Task ChangePassword(string newPasswordHash)
        {
            // The base class ignores the hash and completes at once.
            return Task.CompletedTask;
        }

        /// <summary>
        /// This wrapper function should be called to check if a reference can be edited.
        ///  the base implementation returns true. Remember to also call EndEditingReference when done.
        /// </summary>
        /// <param name="referenceId"></param>
        /// <returns></returns>
        public virtual Task<bool> CanEditReference(string referenceId)
        {
            // The base answer is true for any reference id, including ones that do not exist,
            // since no lookup is made.
            return Task.FromResult(true);
        }

        /// <summary>
        /// This wrapper function should be called before editing a reference. 
        ///  the base implementation takes no actions. Remember to also call EndEditingReference when done.
        /// </summary>
        /// <param name="referenceId"></param>
        /// <returns></returns>
        public virtual Task BeginEditingReference(string referenceId)
        {
            // A no-op in the base class; the returned task is already complete.
            return Task.CompletedTask;
        }

        /// <summary>
        /// This wrapper function should be called after editing a reference, also if it 
        /// failed. The base implementation takes no actions.
        /// </summary>
        /// <param name="referenceId"></param>
        /// <returns></returns>
        public virtual Task EndEditingReference(string referenceId)
        {
            // A no-op in the base class, so calling it after a failed edit costs nothing.
            return Task.CompletedTask;
        }

        public async Task<Category> AddCategory(Category category)
        {
            // The explicit array matches the params Category[] overload, not the overloads that
            // take an Entity or a Category first.
            List<Category> categories = await AddCategories(new Category[] { category });
            // The ?. guards a null list: null?.Any() is null, and null == true is false. Both a
            // null and an empty list therefore fall through to return null.
            if (categories?.Any() == true)
            {
                // Only the first element is returned; any further entries from AddCategories are
                // dropped.
                return categories.First();
            }
            return null;
        }

        protected void AddCategoryToCache(Category category)
        {
            // A null category is ignored, as a null article is in AddArticleToCache.
            if (category != null)
            {
                CacheItemPolicy cacheItemPolicy = new CacheItemPolicy { AbsoluteExpiration = DateTimeOffset.Now.AddMinutes(10) };
                // The long id becomes the string key, e.g. 42 becomes "42". As with articles, Add
                // keeps any existing entry rather than replacing it.
                categoryCache.Add(category.Id.ToString(), category, cacheItemPolicy);
            }
        }

        protected void RemoveCategoryFromCache(long categoryId)
        {
            // Uses the same ToString key as AddCategoryToCache, so id 42 removes key "42". A key
            // that is not cached is left alone.
            categoryCache.Remove(categoryId.ToString());
        }

        protected Category GetCategoryFromCache(long categoryId)
        {
            // Returns null on a miss, or when the entry expires between the check and the read.
            if (categoryCache.Contains(categoryId.ToString()))
                return categoryCache[categoryId.ToString()] as Category;
            else
                return null;
        }

        protected void AddArticleCategoriesToCache(string articleId, List<Category> categories)
        {
            // Uses the same ten-minute absolute expiry as the other two caches.
            CacheItemPolicy cacheItemPolicy = new CacheItemPolicy { AbsoluteExpiration = DateTimeOffset.Now.AddMinutes(10) };
            // MemoryCache.Add throws ArgumentNullException for a null key or value, so articleId
            // and categories must both be non-null. Unlike the article and category adders, there
            // is no null guard here. An existing list for the same article is kept, not replaced.
            articleCategoriesCache.Add(articleId, categories, cacheItemPolicy);
        }

        protected void RemoveArticleCategoriesFromCache(string articleId)
        {
            // Drops the cached list so the next read misses; an id that is not cached changes
            // nothing.
            articleCategoriesCache.Remove(articleId);
        }

        protected List<Category> GetArticleCategoriesFromCache(string articleId)
        {
            // A cached empty list comes back as an empty list, which callers can tell apart from
            // the null returned on a miss or on expiry between the two lookups.
            if (articleCategoriesCache.Contains(articleId))
                return articleCategoriesCache[articleId] as List<Category>;
            else
                return null;
        }

        public async Task<Tag> AddTag(Tag tag)
        {
            // The one-element array binds to the params Tag[] overload. AddTags(Tag, params
            // Entity[]) needs a Tag as its first argument, and a Tag[] is not one.
            List<Tag> tags = await AddTags(new Tag[] { tag });
            // Uses the same null-or-empty handling as AddCategory: either case yields null.
            if (tags?.Any() == true)
            {
                return tags.First();
            }
            return null;
        }

        #endregion
    }
}
