using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using lormeZo.Service.Contracts.Data;
using lormeZo.Service.Contracts.Enums;

namespace lormeZo.Core.Interfaces
{
  /// <summary>
  /// Controller for accessing project and items like article, category, tag ect..
  /// </summary>
  public interface IProjectController
  {
    #region - Properties -

    /// <summary>
    /// Indicates if controls that depend on the project controlle should be disabled when the project is loading.
    /// </summary>
    bool DisableControlsWhileLoading { get; }

    /// <summary>
    /// Indicates that the outline should refresh the next time it is selected.
    /// </summary>
    bool OutlineNeedsRefresh { get; set; }

    /// <summary>
    /// Indicates if the server is available.
    /// </summary>
    bool IsConnectionAvailable { get;}

    /// <summary>
    /// Gets the name of the currently logged in user.
    /// </summary>
    string CurrentUsername { get; }

    /// <summary>
    /// Gets a string with the full name and login account of the logged in user.
    /// </summary>
    string UserSummary { get; }

    /// <summary>
    /// Gets the id of the currently logged in user.
    /// </summary>
    string CurrentUserId { get; }

    /// <summary>
    /// Gets/Sets if the outline structure is being edited.
    /// </summary>
    bool IsOutlineChanged { get; set; }

    /// <summary>
    /// Gets the opend project.
    /// </summary>
    Project Project { get; }

    #endregion

    #region - User -

    /// <summary>
    /// Gets the username for a given user id.
    /// </summary>
    /// <param name="userId">Id of the user.</param>
    Task<string> GetUsernameById(string userId);

    #endregion

    #region - Outline -

    #region - Reading -

    /// <summary>
    /// Gets the root nodes in the outline.
    /// </summary>
    /// <param name="includeChildren">Indicates if child nodes should be included.</param>
    /// <param name="includeCategories">Indicates if categories for articles should be included.</param>
    /// <param name="includeTags">Indicates if tags for articles should be included.</param>
    /// <param name="includeReferences">Indidcates if references for articles should be included.</param>
    Task<List<ArticleNode>> GetRootArticles(
      bool includeChildren = false, bool includeCategories = false, bool includeTags = false,
      bool includeReferences = false);

    /// <summary>
    /// Gets the children nodes of a given parent node.
    /// </summary>
    /// <param name="parentArticleId">Id of the parent article.</param>
    /// <param name="includeChildren">Indicates if child nodes should be included.</param>
    /// <param name="includeCategories">Indicates if categories for articles should be included.</param>
    /// <param name="includeTags">Indicates if tags for articles should be included.</param>
    /// <param name="includeReferences">Indidcates if references for articles should be included.</param>
    /// <param name="parentIds">Ids of the parents of all previous ancestors in the outline,
    /// intended to prevent infinite recurison when article has multiple parents</param>
    Task<List<ArticleNode>> GetChildArticles(
      string parentArticleId, bool includeChildren = false, bool includeCategories = false,
      bool includeTags = false, bool includeReferences = false, List<string> parentIds = null);

    /// <summary>
    /// Gets the path from the top of the outline down to a given article.
    /// </summary>
    /// <param name="articleId">Id of an article.</param>
    /// <returns>A list of all leaf articles that are children of the article. Each leaf article
    /// is represented by path from a root article down to it. If there is no child articles
    /// an empty list is returned.</returns>
    Task<List<List<string>>> GetPathsToArticle(string articleId);

    /// <summary>
    /// Gets the path from an article up to the top of the outline.
    /// </summary>
    /// <param name="articleId">Id of an article.</param>
    /// <returns>A list of all parents of the article. Each parent is represented
    /// by path from the article up to a root article.
    /// If there is no parent an empty list is returned.</returns>
    Task<List<List<string>>> GetPathsFromArticle(string articleId);

    /// <summary>
    /// Indicates if an article needed for moving another article to one of its children.
    /// </summary>
    /// <param name="node">Node of the article that we want to move.</param>
    /// <returns>True if its possible (when the point to the article; no child is a root article),
    /// otherwise false.</returns>
    bool CanMoveToChild(ArticleNode node);

    /// <summary>
    /// Indicates if an article can be moved to its parents level.
    /// </summary>
    /// <param name="node">Node of the article that we want to move.</param>
    /// <returns>True if its possible (when its not a root article), otherwise false.</returns>
    bool CanMoveToParent(ArticleNode node);

    /// <summary>
    /// Indicates if an article can be moved to previous.
    /// </summary>
    /// <param name="node">Node of the article.</param>
    /// <returns>True if its possible, otherwise false.</returns>
    bool CanMoveToPrevious(ArticleNode node);

    /// <summary>
    /// Indicates if an article can be moved to next.
    /// </summary>
    /// <param name="node">Node of the article.</param>
    /// <returns>True if its possible, otherwise false.</returns>
    bool CanMoveToNext(ArticleNode node);

    /// <summary>
    /// Indicates if a given article has chlidren.
    /// </summary>
    /// <param name="articleId">Id of an article.</param>
    Task<bool> HasChildren(string articleId);

    /// <summary>
    /// Indicates if a given article has parants.
    /// </summary>
    /// <param name="articleId">Id of an article.</param>
    Task<bool> HasParents(string articleId);

    /// <summary>
    /// Gets the child articles of a given article.
    /// </summary>
    /// <param name="articleId">Id of an article.</param>
    /// <param name="isDraft">
    /// Indicates if child articles are taken from the current article or from the draft version of it</param>
    Task<List<ArticleEntry>> GetChildren(string articleId, bool isDraft = false);

    /// <summary>
    /// Gets the parent articles of a given article.
    /// </summary>
    /// <param name="articleId">Id of an article.</param>
    /// <param name="isDraft">
    /// Indicates if parent articles are taken from the current article or from the draft version of it</param>
    Task<List<ArticleEntry>> GetParents(string articleId, bool isDraft = false);

    /// <summary>
    /// Gets the number of child articles of a given article.
    /// </summary>
    /// <param name="articleId">Id of an article.</param>
    /// <param name="isDraft">
    /// Indicates if child articles are taken from the current article or from the draft version of it</param>
    Task<int> GetChildrenCount(string articleId, bool isDraft = false);

    /// <summary>
    /// Gets the number of parent articles of a given article.
    /// </summary>
    /// <param name="articleId">Id of an article.</param>
    /// <param name="isDraft">
    /// Indicates if parent articles are taken from the current article or from the draft version of it</param>
    Task<int> GetParentsCount(string articleId, bool isDraft = false);

    /// <summary>
    /// Gets an article node in the outline by a given article id and parent id.
    /// </summary>
    /// <param name="articleId">Id of a child article.</param>
    /// <param name="parentId">Id of a parent article.</param>
    Task<ArticleNode> GetArticleNode(string articleId, string parentId);


    #endregion

    #region - Publishing -

    /// <summary>
    /// Indicates if a parent can be set to an artilce.
    /// </summary>
    /// <param name="articleId">Id of an article.</param>
    /// <param name="parentId">Id of the intended parent article.</param>
    /// <param name="isDraft">
    /// Determines if the draft version of the article should be set or the current version.</param>
    Task<bool> CanAddParent(string articleId, string parentId, bool isDraft = false);

    /// <summary>
    /// Adds a child article to an article.
    /// </summary>
    /// <param name="articleId">Id of the child article.</param>
    /// <param name="parentId">Id of the parent article.</param>
    /// <param name="isDraft">
    /// Determines if the draft version of the article should be set or the current version.</param>
    /// <param name="clientId">Client id.</param>
    Task AddParent(string articleId, string parentId, bool isDraft = false, string clientId = null);

    /// <summary>
    /// Remove a childe article from a parent article.
    /// </summary>
    /// <param name="articleId">Id of the child article.</param>
    /// <param name="parentId">Id of the parent article.</param>
    /// <param name="isDraft">
    /// Determines if the draft version of the article should be set or the current version.</param>
    /// <param name="clientId">Client id.</param>
    Task RemoveParent(string articleId, string parentId, bool isDraft = false, string clientId = null);

    /// <summary>
    /// Updates a child article paren.
    /// </summary>
    /// <param name="articleId">Id of the child article.</param>
    /// <param name="currentParentId">Id of the current parent article.</param>
    /// <param name="newParentId">Id of the new parent article.</param>
    /// <param name="isDraft">
    /// Determines if the draft version of the article should be set or the current version.</param>
    /// <param name="clientId">Client id.</param>
    Task UpdateParent(string articleId, string currentParentId, string newParentId, bool isDraft = false,
      string clientId = null);

    /// <summary>
    /// Moves an article node in the outline to a child of its own.
    /// </summary>
    /// <param name="articleId">Id of the article to move.</param>
    /// <param name="currentParentId">Id of the article current parent.</param>
    /// <param name="newParentId">Id of the node to move the article to.</param>
    /// <param name="index">Index in the intended parent.</param>
    /// <param name="silentMode">Indicates if events should not be published.</param>
    Task MoveArticleToChild(string articleId, string currentParentId,
      string newParentId, int? index = null, bool silentMode = false, string clientId = null);

    /// <summary>
    /// Moves an article node in the outline to a child of its own.
    /// </summary>
    /// <param name="node">Node to move.</param>
    /// <param name="newParentId">Id of the node to move the article to.</param>
    /// <param name="index">Index in the intended parent.</param>
    /// <param name="silentMode">Indicates if events should not be published.</param>
    Task MoveArticleToChild(ArticleNode node, string newParentId, int? index = null, bool silentMode = false,
      string clientId = null);

    /// <summary>
    /// Removes an article from all its parents.
    /// </summary>
    /// <param name="articleId">Id of the article.</param>
    /// <param name="saveData">Determines if data should be saved.</param>
    Task RemoveArticleFromParents(string articleId,
      bool saveData, string clientId = null);

    /// <summary>
    /// Moves a node to next or previous sibling.
    /// </summary>
    /// <param name="articleId">Id of the article to move.</param>
    /// <param name="parentArticleId">Id of its current parent.</param>
    /// <param name="next">True to move node to next, false to move it to previous.</param>
    Task MoveNode(string articleId, string parentArticleId, bool next,
      string clientId = null);

    /// <summary>
    /// Moves a node to an index in its parent.
    /// </summary>
    /// <param name="articleId">Id of the article to move.</param>
    /// <param name="parentArticleId">Id of its current parent.</param>
    /// <param name="index">Index to move the node to.</param>
    Task MoveNode(string articleId, string parentArticleId, int index, string clientId = null);

    /// <summary>
    /// Moves an article node to the next or previous node in the outline.
    /// </summary>
    /// <param name="node">Node to move.</param>
    /// <param name="next">True to move node to next, false to move it to previous.</param>
    Task MoveNode(ArticleNode node, bool next, string clientId = null);

    /// <summary>
    /// Moves an article node to an index in the outline.
    /// </summary>
    /// <param name="node">Node to move.</param>
    /// <param name="index">Index to move the node to.</param>
    Task MoveNode(ArticleNode node, int index, string clientId = null);

    /// <summary>
    /// Removes an article from its parent and replace it with the parent in the outline.
    /// </summary>
    /// <param name="articleId">Id of the article to remove.</param>
    Task RemoveArticleFromOutline(string articleId, string clientId = null);

    /// <summary>
    /// Sorts an articles children by name.
    /// </summary>
    /// <param name="parent">The article node to sort.</param>
    /// <param name="sortOrder">One of the enumeration values that indicates the sort order.</param>
    Task SortChildrenByName(ArticleNode parent, SortOrder sortOrder, string clientId = null);

    /// <summary>
    /// Sorts an articles children by modifed date.
    /// </summary>
    /// <param name="parent">The article node to sort.</param>
    /// <param name="sortOrder">One of the enumeration values that indicates the sort order.</param>
    Task SortChildrenByModifiedDate(ArticleNode parent, SortOrder sortOrder, string clientId = null);

    #endregion

    #endregion

    #region - Articles -

    #region - Reading -

    /// <summary>
    /// Gets all articles.
    /// </summary>
    /// <param name="includeCategories">Indicates if categories should be included.</param>
    /// <param name="includeTags">Indicates if tags should be included.</param>
    /// <param name="includeReferences">Indicates if references should be included.</param>
    /// <param name="loadOptions">
    /// Forces the retrieval of data (based on object properties) that otherwise might not be required if using lazy load
    /// </param>
    /// <returns>A list with all articles.</returns>
    Task<IEnumerable<ArticleEntry>> GetArticles(bool includeCategories = false, bool includeTags = false,
      bool includeReferences = false, LoadOptions loadOptions = null);

    /// <summary>
    /// Gets all draft articles.
    /// </summary>
    /// <param name="includeCategories">Indicates if categories should be included.</param>
    /// <param name="includeTags">Indicates if tags should be included.</param>
    /// <param name="includeReferences">Indicates if references should be included.</param>
    /// <param name="modifyUser">If filled, only draft articles with this modify user are retrieved.</param>
    /// <returns>A list with all draft articles.</returns>
    Task<IEnumerable<ArticleEntry>> GetDraftArticles(string modifyUser = null, bool includeCategories = false,
      bool includeTags = false, bool includeReferences = false, LoadOptions loadOptions = null);

    /// <summary>
    /// Gets the article that draft version is based on.
    /// </summary>
    /// <param name="baseArticleId">The id of the base article.</param>
    Task<ArticleEntry> GetBasesUponDraftArticle(string baseArticleId);

    /// <summary>
    /// Publishes an article.
    /// </summary>
    /// <param name="articleId">Id of the article to publish.</param>
    /// <param name="notes">Version notes.</param>
    /// <param name="deleteDraftVersionHistory">Indicates if version history of the draft version should be deleted.</param>
    /// <param name="userId">The user publishing the draft article</param>
    /// <param name="clientId">Id of publishing client.</param>
    Task<ArticleEntry> PublishArticle(string articleId, string notes, bool deleteDraftVersionHistory,
      string userId, string clientId = null);

    /// <summary>
    /// Gets the number of articles.
    /// </summary>
    Task<long> GetArticlesCount();

    /// <summary>
    /// Prepares an article for editing. This will lock the article from being edited by anywhere else.
    /// </summary>
    /// <param name="article">Article to be edited.</param>
    /// <param name="isCreate">True if its a create operation, otherwise false.</param>
    Task<bool> BeginEditingArticle(ArticleEntry article, bool isCreate);

    /// <summary>
    /// Finished an article edit operation. This will unlock the article allowing it to be edited by other. It will
    /// also create a version history.
    /// </summary>
    /// <param name="article">Article that was edited.</param>
    /// <param name="notes">Note describing the edit that was made to an article.</param>
    /// <param name="cancel">True when the edit should be cancled, otherwise false.</param>
    /// <param name="createVersion">
    /// Determines if a version should be created, used mainly in restore version when no crate version is needed
    /// </param>
    Task<Version> EndEditingArticle(ArticleEntry article, string notes, bool cancel, bool createVersion);

    /// <summary>
    /// Indicates if an article can be edited i.e. is locked.
    /// </summary>
    /// <param name="articleId">Id of the article.</param>
    bool CanEditArticle(string articleId);

    /// <summary>
    /// Indicates if two articles has been locked by the current user
    /// </summary>
    bool CanEditArticles(string article1, string article2);

    /// <summary>
    /// Indicates if three articles has been locked by the current user
    /// </summary>
    bool CanEditArticles(string article1, string article2, string article3);


    #endregion

    #region - Create, Update, Delete -

    /// <summary>
    /// Creates a new article. The new article will be returned in edit mode.
    /// </summary>
    /// <param name="title">Title of the article.</param>
    /// <param name="id">Id of article</param>
    /// <returns>Newly created article.</returns>
    /// <remarks>This method does not add the article to the outline.</remarks>
    Task<ArticleEntry> CreateArticle(string title, string id = null);

    /// <summary>
    /// Creates a copy of an article
    /// </summary>
    /// <param name="articleId">Id of the article to duplicate.</param>
    /// <param name="userId">Id of the user creating the re-use, used in case of quick (re-use) history purposes</param>
    /// <param name="clientId">Client Id.</param>
    /// <returns>Newly created article.</returns>
    /// <remarks>This method does not add the article to the outline.</remarks>
    Task<ArticleEntry> CreateDraftFromArticle(string articleId, string userId, string clientId = null);

    /// <summary>
    /// Deletes an article. Returns the deleted article.
    /// </summary>
    /// <param name="articleId">Id of the article to delete.</param>
    /// <param name="moveChildrenToParent">
    /// True indicates that child articles should be moved to the parent article.
    /// </param>
    /// <param name="newParentId">Id of the article to move children articles to.</param>
    /// <param name="cascadeDeleteChildren">True to delete the children also.</param>
    /// <param name="deleteArticlesWithOtherParents">If parameter is true also articles with other
    /// parents than the given one will be deleted.</param>
    /// <param name="deleteFiles">Indicates if files that has no references to other entities should be deleted.</param>
    /// <param name="userId">Id of the user deleting the article.</param>
    /// <param name="clientId">Client id.</param>
    Task DeleteArticle(string articleId, bool moveChildrenToParent, string newParentId, bool cascadeDeleteChildren,
      bool deleteArticlesWithOtherParents = false, bool deleteFiles = false, string userId = null, string clientId = null);

    /// <summary>
    /// Renames an article.
    /// </summary>
    /// <param name="articleId">Id of an article.</param>
    /// <param name="newTitle">New title.</param>
    /// <param name="userId">Id of the user renaming the article.</param>
    /// <param name="supressEvent">Indicates if the event should be suppressed.</param>
    Task RenameArticle(string articleId, string newTitle, string userId, bool supressEvent = false);

    /// <summary>
    /// Saves content to an article.
    /// </summary>
    /// <param name="article">Article to save the content for.</param>
    /// <param name="content">Content of the article.</param>
    Task SaveArticleContent(ArticleEntry article, byte[] content);

    /// <summary>
    /// Saves a article preview image for an article.
    /// </summary>
    /// <param name="articleId">Id of the article to save the preview image for.</param>
    /// <param name="previewImage">Preview image in PNG format.</param>
    Task SaveArticlePreview(string articleId, byte[] previewImage);

    #endregion

    #region - File Handling -

    /// <summary>
    /// Generates a article id
    /// </summary>
    Task<string> GenerateArticleId();

    /// <summary>
    /// Gets the template content.
    /// </summary>
    Task<byte[]> GetTemplateContent();

    /// <summary>
    /// Gets the content of the current version of an article.
    /// </summary>
    /// <param name="articleId">Id of an article.</param>
    /// <param name="format">Format of the content</param>
    Task<byte[]> GetArticleContent(string articleId, ArticleFormat format);

    /// <summary>
    /// Gets the content of a given version of an article.
    /// </summary>
    /// <param name="articleId">Id of an article.</param>
    /// <param name="format">Format of the content</param>
    /// <param name="version">Version of the article.</param>
    Task<byte[]> GetArticleContent(string articleId, ArticleFormat format, Version version);

    /// <summary>
    /// Saves content to the template.
    /// </summary>
    /// <param name="content">Content to save.</param>
    Task SaveTemplateContent(byte[] content);

    #endregion

    /// <summary>
    /// Indicates if a article title is in use already.
    /// </summary>
    /// <param name="title">Title to check.</param>
    /// <param name="ignoreArticleId">
    /// Id of an article to ignore when checking. Can be used to indicate which artilce the check is run for.
    /// </param>
    Task<bool> IsLegalArticleTitle(string title, string ignoreArticleId);

    /// <summary>
    /// Gets a legal article title based on a title string. If the title already exists a number will
    /// be added to the end of the title in order to make it unique.
    /// </summary>
    /// <param name="title">Title to check.</param>
    /// <param name="ignoreArticleId">
    /// Id of an article to ignore when checking. Can be used to indicate which article the check is run for.
    /// </param>
    Task<string> GetLegalArticleTitle(string title, string ignoreArticleId);

    /// <summary>
    /// Gets an article by its id.
    /// </summary>
    /// <param name="id">Id of an article.</param>
    /// <param name="useDraft">Indicated if its a draft article.</param>
    Task<ArticleEntry> GetArticleById(string id, bool useDraft = false);

    /// <summary>
    /// Gets an article id by its name.
    /// If no matching article is found null is returned.
    /// </summary>
    /// <param name="name">Article name</param>
    Task<string> GetArticleIdByName(string name);

    /// <summary>
    /// Gets an article id by its name.
    /// If no matching article is found null is returned
    /// </summary>
    /// <param name="name">Article name</param>
    /// <param name="ignoreCase">Determines if case should be ignored for searching</param>
    Task<string> GetArticleIdByName(string name, bool ignoreCase);

    /// <summary>
    /// Gets an articles title by its id.
    /// </summary>
    /// <param name="articleId">Id of an article.</param>
    Task<string> GetArticleTitleById(string articleId);

    /// <summary>
    /// Add a article to the outline.
    /// </summary>
    /// <param name="article">Article to add to the outline.</param>
    /// <param name="openEditMode">Indicates if the article should be opened in edit mode.</param>
    /// <param name="clientId">Client Id.</param>
    /// <param name="skipEventPublication">Indicates if event publication should be skipped (for instance in sub-sequent articles).</param>
    /// <returns>The article that was added.</returns>
    Task<ArticleEntry> AddArticle(ArticleEntry article, bool openEditMode, string clientId = null, bool skipEventPublication = false);

    /// <summary>
    /// Add a article to a parent article in the outline.
    /// </summary>
    /// <param name="article">Article to add.</param>
    /// <param name="parentId">Id of the parent article for the new articke..</param>
    /// <param name="clientId">Client Id.</param>
    /// <param name="openEditMode">Indicates if the article should be opened in edit mode.</param>
    /// <param name="skipEventPublication">Indicates if event publication should be skipped (for instance in sub-sequent articles).</param>
    /// <returns>The article that was added.</returns>
    Task<ArticleEntry> AddArticle(ArticleEntry article, string parentId, bool openEditMode, string clientId = null, bool skipEventPublication = false);

    /// <summary>
    /// Add a article to a parent article in the outline.
    /// </summary>
    /// <param name="article">Article to add.</param>
    /// <param name="parentId">Id of the parent article for the new articke..</param>
    /// <param name="index">Index in the outline parent.</param>
    /// <param name="silentMode">Indicates if events should not be published.</param>
    /// <param name="isQuickAdd">Indicates it its a quick add operation.</param>
    /// <param name="clientId">Client Id.</param>
    /// <returns>The article that was added.</returns>
    Task<ArticleEntry> AddNewArticle(ArticleEntry article, string parentId = null,
      int? index = null, bool silentMode = false, bool isQuickAdd = false, string clientId = null);

    /// <summary>
    /// Updates a given article.
    /// </summary>
    /// <param name="article">Article to update.</param>
    /// <param name="clientId">Client Id.</param>
    /// <param name="checkTitle">Chech if title name exists</param>
    Task UpdateArticle(ArticleEntry article, bool checkTitle = true, string clientId = null);

    /// <summary>
    /// Duplicates an article.
    /// </summary>
    /// <param name="articleId">Id of the article to duplicate.</param>
    /// <param name="copyFiles">Indicates if files should be duplicated as well.</param>
    /// <param name="copyReferences">Indicates if the same references should be added to the new article.</param>
    /// <param name="copyTags">Indicates if tags should be added to the new article.</param>
    /// <param name="userId">Id of the user.</param>
    /// <param name="clientId">Client Id.</param>
    Task<string> DuplicateArticle(string articleId, bool copyFiles, bool copyReferences, bool copyTags, string userId, string clientId = null);

    /// <summary>
    /// Gets the preview image for an article.
    /// </summary>
    /// <param name="articleId">Id of the artilce.</param>
    /// <param name="width">Width of the image.</param>
    /// <param name="height">Height of the image.</param>
    /// <returns>Preview image as PNG.</returns>
    Task<byte[]> GetArticlePreviewImage(string articleId, int width, int height);

    /// <summary>
    /// Gets an image from the content of an article.
    /// </summary>
    /// <param name="articleId">Id of the article to get the image from.</param>
    /// <param name="filename">Filename of the image i.e. image.png</param>
    /// <returns>Image content.</returns>
    Task<byte[]> GetImage(string articleId, string filename);

    /// <summary>
    /// Gets the articles that are 'related' to a given article via links (outgoing or incoming or multiply)
    /// </summary>
    /// <param name="articleId">Id of the article</param>
    Task<List<ArticleEntry>> GetRelatedArticles(string articleId);

    /// <summary>
    /// De/Associates linked articles for a given article 
    /// Method is used to ensure that multi links are updated at once
    /// </summary>
    /// <param name="articleId">Id of the article</param>
    /// <param name="linkedArticleIds">List of ids of articles to link to</param>
    Task UpdateArticleLinks(string articleId, List<string> linkedArticleIds);

    /// <summary>
    /// Gets the articles that are linked to given article
    /// </summary>
    /// <param name="sourceArticleId">Id of the article</param>
    Task<List<ArticleEntry>> GetOutgoingArticleLinks(string sourceArticleId);

    /// <summary>
    /// Gets the articles that link the given article
    /// </summary>
    /// <param name="sourceArticleId">Id of the article</param>
    Task<List<ArticleEntry>> GetIncomingArticleLinks(string sourceArticleId);

    /// <summary>
    /// Gets the user the article is locked to.
    /// </summary>
    /// <param name="articleId">Id of the article to get the username for.</param>
    /// <returns>Username or null if article is not locked.</returns>
    string GetLockedUserName(string articleId);

    #endregion

    #region - General -

    /// <summary>
    /// Indicates if the project has a valid home article
    /// </summary>
    Task<bool> HasValidHomeArticle();

    /// <summary>
    /// Indicates if there is a current user.
    /// </summary>
    bool HasCurrentUser { get; }

    /// <summary>
    /// Gets/Set if the project is in read only mode.
    /// </summary>
    bool IsReadOnly { get; set; }

    /// <summary>
    /// Indicates if the current user can edit tags
    /// </summary>
    bool CanEditTags { get; }

    #endregion

    #region - Access -

    /// <summary>
    /// Indicates if the logged in user can edit an artilce.
    /// </summary>
    bool UserCanEditArticle { get; }

    /// <summary>
    /// Indicates if the logged in user can read (edit and view) an artilce.
    /// </summary>
    bool UserCanReadArticle { get; }

    /// <summary>
    /// Indicates if the logged in user can add an artilce.
    /// </summary>
    bool UserCanAddArticle { get; }

    /// <summary>
    /// Indicates if the logged in user can delete an artilce.
    /// </summary>
    bool UserCanDeleteArticle { get; }

    /// <summary>
    /// Indicates if the logged in user can edit the outline.
    /// </summary>
    bool UserCanEditOutline { get; }

    /// <summary>
    /// Indicates if the logged in user can edit references.
    /// </summary>
    bool UserCanEditReferences { get; }

    /// <summary>
    /// Indicates if the logged in user can edit the style sheet.
    /// </summary>
    bool UserCanEditStyleSheet { get; }

    /// <summary>
    /// Indicates if the logged in user can edit files.
    /// </summary>
    bool UserCanEditFiles { get; }

    /// <summary>
    /// Indicates if the logged in user can export.
    /// </summary>
    bool UserCanExport { get; }

    /// <summary>
    /// Indicates if the logged in user can import.
    /// </summary>
    bool UserCanImport { get; }

    /// <summary>
    /// Indicates if the logged in user can print.
    /// </summary>
    bool UserCanPrint { get; }

    /// <summary>
    /// Indicates if the logged in user can manage the recycle bin.
    /// </summary>
    bool UserCanManageRecycleBin { get; }

    /// <summary>
    /// Indicates if the logged in user can view draft version of an article.
    /// </summary>
    bool UserCanViewDraftVersion { get; }

    /// <summary>
    /// Indicates if the logged in user can publish draft version of an article.
    /// </summary>
    bool UserCanPublishDraftVersion { get; }

    /// <summary>
    /// Indicates if the logged in user can restore a version.
    /// </summary>
    bool UserCanRestoreVersion { get; }

    /// <summary>
    /// Indicates if the logged in user can manage categories in categories.
    /// </summary>
    bool UserCanManageCategories { get; }

    /// <summary>
    /// Indicates if the logged in user can edit tags for an article.
    /// </summary>
    bool UserCanEditTags { get; }

    /// <summary>
    /// Indicates if the logged in user can add or edit notes attached to articles
    /// </summary>
    bool UserCanEditNote { get; }

    /// <summary>
    /// Indicated of the logged in user can delete notes attached to articles
    /// </summary>
    bool UserCanDeleteNote { get; }

    /// <summary>
    /// Indicates if the version history can be managed for an artilce.
    /// </summary>
    bool UserCanDeleteArticleVersion { get; }

    /// <summary>
    /// Indicates if an artilce can be viewed.
    /// </summary>
    /// <param name="id">Id of an article.</param>
    bool UserCanViewArticle(string id);

    /// <summary>
    /// Indicates if an artilce can be viewed.
    /// </summary>
    /// <param name="article">Article to indicate if it can be viewed.</param>
    bool UserCanViewArticle(ArticleEntry article);

    /// <summary>
    /// Indicates if the currently logged in user can add articles.
    /// This is used as a global filter.
    /// </summary>
    bool CanAddArticles { get; }

    /// <summary>
    /// Indicates if an articles can be deleted.
    /// </summary>
    bool CanDeleteArticle(string articleId);

    #endregion

    #region - Project Management -

    /// <summary>
    /// Renames the project.
    /// The title of the project is identical with the file name on the disk (without the extension). Therefore this
    /// method is also used to rename the project on the disk.
    /// </summary>
    /// <param name="title">New title of the project.</param>
    void RenameProject(string title);

    /// <summary>
    /// Saves the project i.e. the database will be backed up to disk.
    /// </summary>
    void SaveProject();

    /// <summary>
    /// Closes the project. All operations will be closed and the database connection closed. 
    /// </summary>
    Task CloseProject();

    /// <summary>
    /// Sets the Home Article Id
    /// </summary>
    /// <param name="articleId">Article Id</param>
    Task SetHomeArticleId(string articleId);

    #endregion

    #region - Book Shelf (References) -

    /// <summary>
    /// Gets the context (defined as all other entities referring to this)
    /// </summary>
    Task<EntityContext> GetEntityContext(Entity entity);

    /// <summary>
    /// Updates a reference
    /// </summary>
    /// <param name="reference">Reference to update</param>
    /// <param name="userId">Id of the user that makes the update</param>
    Task UpdateReference(Reference reference, string userId);

    /// <summary>
    /// Deletes one or more references on id
    /// </summary>
    /// <param name="userId">Id of the user that updates it.</param>
    /// <param name="referenceIds">Ids of references to delete</param>
    Task DeleteReferences(string userId, params string[] referenceIds);

    /// <summary>
    /// Adds one or more references.
    /// </summary>
    /// <param name="userId">Id of the user that updates it.</param>
    /// <param name="references">References to add</param>
    Task<List<string>> AddReferences(string userId, params Reference[] references);

    /// <summary>
    /// Indicates if a reference can be edited i.e. is locked.
    /// </summary>
    /// <param name="referenceId">Id of the reference to check</param>
    Task<bool> CanEditReference(string referenceId);

    /// <summary>
    /// Prepares a reference for editing. This will lock the reference from being edited by anywhere else.
    /// </summary>
    /// <param name="referenceId">Id of the reference that will be edited.</param>
    Task BeginEditingReference(string referenceId);

    /// <summary>
    /// Finished a reference edit operation. This will unlock the reference so it can be edited again
    /// </summary>
    /// <param name="referenceId">Id of the reference that was edited.</param>
    Task EndEditingReference(string referenceId);

    /// <summary>
    /// Saves a reference cover.
    /// </summary>
    /// <param name="referenceId">Id of the referenceto save the cover for.</param>
    /// <param name="cover">Reference cover image.</param>
    Task SaveReferenceCover(string referenceId, byte[] cover);

    /// <summary>
    /// Gets the cover for a given reference.
    /// </summary>
    /// <param name="referenceId">Id of the reference.</param>
    Task<byte[]> GetReferenceCover(string referenceId);

    /// <summary>
    /// Deletes a reference cover.
    /// </summary>
    /// <param name="referenceId">Id of the reference with a cover to delete.</param>
    Task DeleteReferenceCover(string referenceId);

    /// <summary>
    /// Gets all references for a given entity. Entity can be Article, File or Reference.
    /// </summary>
    /// <param name="entityType">Type of entity</param>
    /// <param name="entityId">Id of the entity.</param>
    /// <returns>A list with all references for a given entity.</returns>
    Task<IEnumerable<Reference>> GetReferences(EntityType entityType, string entityId);

    /// <summary>
    /// Gets the number of references for a given entity. It takes the same entity type and id pair
    /// as GetReferences(EntityType, string) and returns only the count, as an int.
    /// GetReferencesCount() counts every reference in the project and returns a long.
    /// </summary>
    Task<int> GetEntityReferencesCount(EntityType entityType, string entityId);


    /// <summary>
    /// Gets all references.
    /// </summary>
    /// <returns>A list with all references.</returns>
    Task<IEnumerable<Reference>> GetReferences();

    /// <summary>
    /// Gets references
    /// </summary>
    /// <param name="referenceIds">Ids of the references to get.</param>
    /// <returns>A list with the requested references.</returns>
    Task<IEnumerable<Reference>> GetReferences(List<string> referenceIds);

    /// <summary>
    /// Gets the number of references.
    /// </summary>
    Task<long> GetReferencesCount();

    /// <summary>
    /// Gets a reference by its id.
    /// </summary>
    /// <param name="id">Id of the reference to get.</param>
    /// <returns>Requested reference or null if it does not exist.</returns>
    Task<Reference> GetReferenceById(string id);

    /// <summary>
    /// Gets a reference by its Url.
    /// </summary>
    /// <param name="url">Url of the reference to get.</param>
    /// <returns>Requested reference or null if it does not exist.</returns>
    Task<Reference> GetReferenceByUrl(string url);

    /// <summary>
    /// Gets all articles that has a given reference.
    /// </summary>
    /// <param name="referenceId">Id of the reference.</param>
    /// <returns>A list with all articles that has the given reference.</returns>
    Task<List<ArticleEntry>> GetArticlesWithReference(string referenceId);

    /// <summary>
    /// Adds a reference to an article.
    /// </summary>
    /// <param name="referenceId">Id of the reference to add.</param>
    /// <param name="articleId">Id of the article to add the reference to.</param>
    Task AddArticleReference(string referenceId, string articleId);

    /// <summary>
    /// Removes a reference from an article.
    /// </summary>
    /// <param name="referenceId">Id of the reference to remove.</param>
    /// <param name="articleid">Id of the article to remove the reference from.</param>
    Task RemoveArticleReference(string referenceId, string articleid);

    /// <summary>
    /// Removes all references from an article.
    /// </summary>
    /// <param name="articleid">Id of the article to remove the reference from.</param>
    Task RemoveArticleReferences(string articleid);

    /// <summary>
    /// Adds a reference to a file.
    /// </summary>
    /// <param name="referenceId">Id of the reference to add.</param>
    /// <param name="fileId">Id of the file to add the reference to.</param>
    Task AddFileReference(string referenceId, string fileId);

    /// <summary>
    /// Removes a reference from a file.
    /// </summary>
    /// <param name="referenceId">Id of the reference to remove.</param>
    /// <param name="fileId">Id of the file to remove the reference from.</param>
    Task RemoveFileReference(string referenceId, string fileId);

    /// <summary>
    /// Adds a new creator
    /// </summary>
    /// <param name="creator">Creator to add</param>
    Task<Creator> AddCreator(Creator creator);

    /// <summary>
    /// Updates a creator
    /// </summary>
    /// <param name="creator">Creator to update</param>
    Task UpdateCreator(Creator creator);

    /// <summary>
    /// Removes a creators
    /// </summary>
    /// <param name="id">Id of the creator to remove</param>
    Task RemoveCreator(long id);

    /// <summary>
    /// Add a creator to a reference with a given type
    /// </summary>
    /// <param name="creator">Creator to add</param>
    /// <param name="referenceId">Id of the reference to add the creator to</param>
    /// <param name="fieldName">Name of the creator field</param>
    Task AddCreatorToReference(Creator creator, string referenceId, string fieldName);
    
    /// <summary>
    /// Add an existing creator to a reference with a given type
    /// </summary>
    /// <param name="creatorId">Id of the creator to add</param>
    /// <param name="referenceId">Id of the reference to add the creator to</param>
    /// <param name="fieldName">Name of the creator field</param>
    Task AddCreatorToReference(long creatorId, string referenceId, string fieldName);

    /// <summary>
    /// Removes a creator from a reference
    /// </summary>
    /// <param name="creatorId">Id of the creator to remove from the reference</param>
    /// <param name="referenceId">Id of the reference to remove the creator from</param>
    Task RemoveCreatorFromReference(long creatorId, string referenceId);

    /// <summary>
    /// Updates the creators for a reference
    /// </summary>
    /// <param name="creators">Creators to associate with a reference</param>
    /// <param name="referenceId">Reference Id</param>
    /// <param name="fieldName">Name of the creator field that the creators are for</param>
    Task UpdateCreatorsForReference(List<Creator> creators, string referenceId, string fieldName);

    /// <summary>
    /// Gets the creators for a given reference
    /// </summary>
    /// <param name="referenceId">Id of the reference</param>
    /// <param name="fieldName">name of the field of interest</param>
    /// <returns>List of creators</returns>
    Task<IEnumerable<Creator>> GetCreatorsForReference(string referenceId, string fieldName);

    /// <summary>
    /// Gets all creators.
    /// </summary>
    /// <returns>A list with all creators.</returns>
    Task<IEnumerable<Creator>> GetCreators();

    #region - Book Shelf/Files -

    /// <summary>
    /// Gets all files.
    /// </summary>
    /// <returns>A list with all files.</returns>
    Task<IEnumerable<File>> GetFiles();

    /// <summary>
    /// Gets the number of files.
    /// </summary>
    Task<long> GetFilesCount();

    /// <summary>
    /// Gets the preview image for a file.
    /// </summary>
    /// <param name="fileId">Id of the file to get the preview image for.</param>
    /// <returns>Preview image for the file.</returns>
    Task<byte[]> GetFilePreview(string fileId);

    /// <summary>
    /// Gets all articles that has a given file attached.
    /// </summary>
    /// <param name="fileId">Id of the file.</param>
    /// <returns>A list with all articles that has the given file.</returns>
    Task<List<ArticleEntry>> GetArticlesWithFile(string fileId);

    /// <summary>
    /// Gets all reference that has a given file attached.
    /// </summary>
    /// <param name="fileId">Id of the file.</param>
    /// <returns>A list with all references that has the given file.</returns>
    Task<List<Reference>> GetReferencesWithFile(string fileId);

    /// <summary>
    /// Gets all files for a given article.
    /// </summary>
    /// <param name="articleId">Id of an article.</param>
    /// <returns>A list with all files for the given article.</returns>
    Task<List<File>> GetArticleFiles(string articleId);

    /// <summary>
    /// Gets the number of files for a given article.
    /// </summary>
    /// <param name="articleId">Id of an article.</param>
    /// <returns>Number of files for the given article.</returns>
    Task<int> GetArticleFilesCount(string articleId);

    /// <summary>
    /// Gets all files for a given reference.
    /// </summary>
    /// <param name="referenceId">Id of a reference.</param>
    /// <returns>A list with all files for the given reference.</returns>
    Task<List<File>> GetReferenceFiles(string referenceId);

    /// <summary>
    /// Gets a file by its filename.
    /// </summary>
    /// <param name="filename">Name of the file.</param>
    /// <returns>Requested file or null if it does not exist.</returns>
    Task<File> GetFileByName(string filename);

    /// <summary>
    /// Gets a file by its url.
    /// </summary>
    /// <param name="fullPath">Full path to the file.</param>
    /// <returns>Requested file or null if it does not exist.</returns>
    Task<File> GetFileByUrl(string fullPath);

    /// <summary>
    /// Gets a file by its id.
    /// </summary>
    /// <param name="id">Id of the file to get.</param>
    /// <returns>Requested file or null if it does not exist.</returns>
    Task<File> GetFileById(string id);

    /// <summary>
    /// Gets a legal filename based on the given filename. If no file with given filename exist, filename is passed
    /// otherwise a number will be added to the filename until it is unique.
    /// </summary>
    /// <param name="filename">Filename to check.</param>
    /// <returns>Legal filename.</returns>
    Task<string> GetValidFilename(string filename);

    /// <summary>
    /// Moves a file from disk to file storage.
    /// </summary>
    /// <param name="sourcePath">Absolut path to the source file.</param>
    /// <param name="isReference">Indicates if the file is a reference.</param>
    /// <param name="isTemporary">If the file should be saved as a temporary file.</param>
    /// <param name="overrideExisting">Indicates if a file with the same name should be overridden.</param>
    /// <returns>The added file.</returns>
    /// <remarks>
    /// isTemporary is used when importing and file does not belong to an article or reference
    /// and is removed in a 'CleanUpDatabase'
    /// </remarks>
    Task<lormeZo.Service.Contracts.Data.File> AddFile(string sourcePath, bool isReference = false, bool isTemporary = false,
      bool overrideExisting = false, bool openDetails = false);

    /// <summary>
    /// Moves a file from disk to file storage.
    /// </summary>
    /// <param name="sourcePaths">Absolut path to the source file.</param>
    /// <param name="isReference">Indicates if the file is a reference.</param>
    /// <param name="isTemporary">If the files should be saved as temporary.</param>
    /// <param name="overrideExisting">Indicates if a file with the same name should be overridden.</param>
    /// <returns>The added files.</returns>
    /// <remarks>
    /// isTemporary is used when importing and file does not belong to an article or reference
    /// and is removed in a 'CleanUpDatabase'
    /// </remarks>
    Task<List<lormeZo.Service.Contracts.Data.File>> AddFiles(List<string> sourcePaths, bool isReference = false, bool isTemporary = false,
      bool overrideExisting = false);

    /// <summary>
    /// Adds a file to the project.
    /// </summary>
    /// <param name="file">File to add.</param>
    /// <param name="userId">Id of the user.</param>
    /// <param name="openDetails">Indicates if the file details dialog should be opened.</param>
    /// <returns>The file that was added.</returns>
    Task<File> AddFile(File file, string userId, bool openDetails = false);

    /// <summary>
    /// Adds files to the project.
    /// </summary>
    /// <param name="files">Files to add.</param>
    /// <param name="userId">Id of the user.</param>
    /// <returns>The files that was added.</returns>
    Task<List<File>> AddFiles(List<File> files, string userId);

    /// <summary>
    /// Saves a temporary file.
    /// </summary>
    /// <param name="file">File to add.</param>
    /// <remarks>Use only when importing.</remarks>
    Task SaveTemporaryFile(File file);

    /// <summary>
    /// Saves temporary files.
    /// </summary>
    /// <param name="files">Files to add.</param>
    /// <remarks>Use only when importing.</remarks>
    Task SaveTemporaryFiles(List<File> files);

    /// <summary>
    /// Indicates if a given filename already exist.
    /// </summary>
    /// <param name="filename">Filename to check.</param>
    Task<bool> FilenameExists(string filename);

    /// <summary>
    /// Opens a given file i a external application.
    /// </summary>
    /// <param name="fileId">Id of the file to open.</param>
    Task OpenFile(string fileId);

    /// <summary>
    /// Opens a given file i a external application using Open File With.
    /// </summary>
    /// <param name="fileId">Id of the file to open.</param>
    Task OpenFileWith(string fileId);

    /// <summary>
    /// Shows the file properties dialog.
    /// </summary>
    /// <param name="fileId">Id of the file the show its properties.</param>
    Task FileProperties(string fileId);

    /// <summary>
    /// SaveFileAs dialog.
    /// </summary>
    /// <param name="fileId">Id of the file.</param>
    Task SaveFileAs(string fileId);

    /// <summary>
    /// Prints a given file.
    /// </summary>
    /// <param name="fileId">Id of the file to print.</param>
    Task PrintFile(string fileId);

    /// <summary>
    /// Indicates if a given file can be printed. It is the check that goes with PrintFile(string)
    /// and takes the same file id.
    /// </summary>
    Task<bool> CanPrintFile(string fileId);

    /// <summary>
    /// Deletes a file.
    /// </summary>
    /// <param name="fileId">Id of the file to delete.</param>
    /// <param name="userId">Id of the user.</param>
    Task DeleteFile(string fileId, string userId);

    /// <summary>
    /// Indicates if a file exist.
    /// </summary>
    /// <param name="fileId">Id of the file to check.</param>
    /// <returns>True if it exist, otherwise false.</returns>
    Task<bool> FileExists(string fileId);

    /// <summary>
    /// Opens a given file i a external application.
    /// </summary>
    /// <param name="file">File to open.</param>
    Task OpenFile(File file);

    /// <summary>
    /// Prints a given file.
    /// </summary>
    /// <param name="file">File to print.</param>
    Task PrintFile(File file);

    /// <summary>
    /// Indicates if a given file can be printed. This overload takes the File object rather than
    /// its id and goes with PrintFile(File).
    /// </summary>
    Task<bool> CanPrintFile(File file);

    /// <summary>
    /// Opens a given file i a external application with the Open File With dialog.
    /// </summary>
    /// <param name="file">File to open.</param>
    Task OpenFileWith(File file);

    /// <summary>
    /// Shows the file properties dialog.
    /// </summary>
    /// <param name="file">File to show properties for.</param>
    Task FileProperties(File file);

    /// <summary>
    /// SaveFileAs dialog.
    /// </summary>
    /// <param name="file">File.</param>
    Task SaveFileAs(File file);

    /// <summary>
    /// Copies a given file to the clipboard.
    /// </summary>
    /// <param name="file">File to copy to the clipboard.</param>
    Task CopyFileToClipboard(File file);

    /// <summary>
    /// Deletes a file.
    /// </summary>
    /// <param name="file">File to delete.</param>
    /// <param name="userId">Id of the user.</param>
    Task DeleteFile(File file, string userId);

    /// <summary>
    /// Attach a file to an article.
    /// </summary>
    /// <param name="fileId">Id of the file to add.</param>
    /// <param name="articleId">Id of the article to attach the file to/</param>
    Task AddArticleFile(string fileId, string articleId, bool autoSave = true);

    /// <summary>
    /// Attach a file to a reference.
    /// </summary>
    /// <param name="fileId">Id of the file to add.</param>
    /// <param name="referenceId">Id of the reference to attach the file to/</param>
    Task AddReferenceFile(string fileId, string referenceId, bool autoSave = true);

    /// <summary>
    /// Removes a file to an article.
    /// </summary>
    /// <param name="fileId">Id of the file to remove.</param>
    /// <param name="articleId">Id of the article to remove the file from/</param>
    Task RemoveArticleFile(string fileId, string articleId);

    /// <summary>
    /// Removes all files from an article.
    /// </summary>
    /// <param name="articleId">Id of the article to remove files from.</param>
    Task RemoveArticleFiles(string articleId);

    /// <summary>
    /// Removes a file to a reference.
    /// </summary>
    /// <param name="fileId">Id of the file to remove.</param>
    /// <param name="referenceId">Id of the reference to remove the file from/</param>
    Task RemoveReferenceFile(string fileId, string referenceId, bool autoSave = true);

    /// <summary>
    /// Updates a file.
    /// </summary>
    /// <param name="fileId">Id of the file to update.</param>
    /// <param name="newFile">File with new parameters.</param>
    Task UpdateFile(string fileId, File newFile);

    /// <summary>
    /// Fils a file form disk.
    /// </summary>
    /// <param name="file">File to fill.</param>
    /// <param name="sourcePath">Absolute path to the source file.</param>
    /// <param name="isReference">Indicates if the file is a reference.</param>
    /// <param name="isTemporary">Indicates if the file is temporary</param>
    /// <remarks>
    /// isTemporary is used when importing and file does not belong to an article or reference
    /// and is removed in a 'CleanUpDatabase'
    /// </remarks>
    Task FillFileFromDisk(File file, string sourcePath, bool isReference = false, bool isTemporary = false);

    /// <summary>
    /// Renames a file.
    /// </summary>
    /// <param name="fileId">Id of the file to rename.</param>
    /// <param name="newName">New name of the file.</param>
    Task RenameFile(string fileId, string newName);

    /// <summary>
    /// Indicates if a file exist.
    /// </summary>
    /// <param name="file">File to check.</param>
    /// <returns>True if it exist, otherwise false.</returns>
    Task<bool> FileExists(File file);

    /// <summary>
    /// Copies a file to another path.
    /// </summary>
    /// <param name="file">File to copy.</param>
    /// <param name="targetPath">Absolute path to the file where the file should be copies to.</param>
    /// <remarks>
    /// Useing this method to copy a file is recommended when overriding the file with writing
    /// and there is a chance to 'fail' in the copy i.e. app crashes in the middle of a copy operation.
    /// The file is copied to the target path, the overriden with writing this allows to just overriden
    /// the file again if something goes wrong.
    /// </remarks>
    Task CopyFile(File file, string targetPath);

    #endregion

    /// <summary>
    /// Gets the name of the project.
    /// The title can contain a relative or absolute path and also the file extension.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets the version of the project.
    /// The version will indicate if the connection to the database is valid.
    /// </summary>
    string Version { get; }

    /// <summary>
    /// Gets the properties for the project.
    /// </summary>
    Dictionary<string, object> Properties { get; }

    /// <summary>
    /// Changes the currently logged in users password
    /// </summary>
    /// <param name="newPasswordHash">New pasword hash</param>
    Task ChangePassword(string newPasswordHash);

    #endregion

    #region - Search -

    /// <summary>
    /// Finds articles corresponding to the search query
    /// </summary>
    /// <param name="searchQuery">The query to use for the search</param>
    Task<SearchResult> GetSearchResults(SearchQuery searchQuery);

    #endregion

    #region - Version History -

    /// <summary>
    /// Gets the version for an article
    /// </summary>
    /// <param name="articleId">Id of the article</param>
    Task<IEnumerable<ArticleVersion>> GetArticleVersions(string articleId);

    /// <summary>
    /// Gets the number of article versions for an article
    /// </summary>
    /// <param name="articleId">Id of the article</param>
    Task<int> GetArticleVersionsCount(string articleId);

    /// <summary>
    /// Gets an article version for an article with a given version number
    /// </summary>
    /// <param name="articleId">Id of the article</param>
    /// <param name="version">Version of the article version</param>
    Task<ArticleVersion> GetArticleVersionForArticle(string articleId, Version version);

    /// <summary>
    /// Deletes an article version
    /// </summary>
    /// <param name="articleVersion">Article version to delete</param>
    Task DeleteArticleVersion(ArticleVersion articleVersion);

    /// <summary>
    /// Deletes a list of article versions
    /// </summary>
    /// <param name="articleVersions">Article versions to delete</param>
    Task DeleteArticleVersions(List<ArticleVersion> articleVersions);

    /// <summary>
    /// Deletes all article versions for an article
    /// </summary>
    /// <param name="articleId">Id of the article to delete all versions for</param>
    Task DeleteAllArticleVersions(string articleId);

    /// <summary>
    /// Restore an version of an article.
    /// </summary>
    /// <param name="article">Article to restore</param>
    /// <param name="articleVersion">Article version to restore</param>
    /// <param name="userId">User doing the version restore</param>
    /// <param name="clientId">Client Id.</param>
    Task RestoreVersion(ArticleEntry article, ArticleVersion articleVersion, string userId, string clientId = null);

    #endregion

    #region - Recycle Bin -

    /// <summary>
    /// Gets all deleted items (in a reverse list)
    /// </summary>
    Task<List<RecycleBinItem>> GetRecycleBin();

    /// <summary>
    /// Adds an article to the recycle bin.
    /// </summary>
    /// <param name="article">Article to add.</param>
    /// <param name="userId">Id of the user.</param>
    Task<RecycleBinItem> AddToRecycleBin(ArticleEntry article, string userId);

    /// <summary>
    /// Adds a reference to the recycle bin.
    /// </summary>
    /// <param name="reference">Reference to add.</param>
    /// <param name="userId">Id of the user.</param>
    Task<RecycleBinItem> AddToRecycleBin(Reference reference, string userId);

    /// <summary>
    /// Adds a file to the recycle bin.
    /// </summary>
    /// <param name="file">File to add.</param>
    /// <param name="userId">Id of the user.</param>
    Task<RecycleBinItem> AddToRecycleBin(File file, string userId);

    /// <summary>
    /// Removes an item from the recycle bin.
    /// </summary>
    /// <param name="item">Item to remove.</param>
    Task RemoveFromRecycleBin(RecycleBinItem item);

    /// <summary>
    /// Restores a given item from the recycle bin.
    /// </summary>
    /// <param name="item">Item to restore.</param>
    Task RestoreFromRecycleBin(RecycleBinItem item);

    /// <summary>
    /// Gets the number of items in the recycle bin.
    /// </summary>
    Task<long> GetRecycleBinCount();

    #endregion

    #region - Tags -

    /// <summary>
    /// Gets a legal tag title based on a title string. If the title already exists a number will
    /// be added to the end of the title in order to make it unique.
    /// </summary>
    /// <param name="title">Tag title to check.</param>
    /// <param name="ignoreTagId">
    /// Id of a tag to ignore when checking. Can be used to indicate which tag the check is run for.
    /// </param>
    Task<string> GetLegalTagTitle(string title, long? ignoreTagId);

    /// <summary>
    /// Deletes tags.
    /// </summary>
    /// <param name="tagIds">Ids of the tags to delete.</param>
    Task DeleteTags(params long[] tagIds);

    /// <summary>
    /// Adds a list of new tag.
    /// </summary>
    /// <param name="tags">Tags to add.</param>
    /// <returns>The added tag.</returns>
    Task<List<Tag>> AddTags(params Tag[] tags);

    /// <summary>
    /// Adds a new tag.
    /// </summary>
    /// <param name="tag">Tag to add.</param>
    /// <returns>The added tag.</returns>
    Task<Tag> AddTag(Tag tag);

    /// <summary>
    /// Updates a given tag.
    /// </summary>
    /// <param name="tag">Tag to update.</param>
    Task UpdateTag(Tag tag);

    /// <summary>
    /// Merges two tags into one. The tag that gets merged is deleted.
    /// </summary>
    /// <param name="tag">Tag to merge and delete</param>
    /// <param name="targetTag">Tag to merge into.</param>
    Task MergeTags(Tag tag, Tag targetTag);

    /// <summary>
    /// Gets all tags.
    /// </summary>
    /// <returns>A list with all tags.</returns>
    Task<List<Tag>> GetTags();

    /// <summary>
    /// Gets all tags with a given id.
    /// </summary>
    /// <returns>A list with all tags.</returns>
    Task<List<Tag>> GetTags(params long[] tagIds);

    /// <summary>
    /// Gets the number of tags.
    /// </summary>
    Task<long> GetTagsCount();

    /// <summary>
    /// Gets all tags and the number of references to each.
    /// </summary>
    /// <returns>All tags and the number of references to each.</returns>
    Task<List<Tuple<Tag, long>>> GetTagsWithCount();

    /// <summary>
    /// Gets a tag and the number of references to the tag.
    /// </summary>
    /// <returns>A tag and the number of references to the tag.</returns>
    Task<Tuple<Tag, long>> GetTagWithCount(long tagId);

    /// <summary>
    /// Gets a tag by its id.
    /// </summary>
    /// <param name="tagId">Id of a tag.</param>
    Task<Tag> GetTag(long tagId);

    /// <summary>
    /// Gets a tag by its name.
    /// </summary>
    /// <param name="name">Name of a tag.</param>
    Task<Tag> GetTagByName(string name);

    /// <summary>
    /// Indicates if a tag is attached to an entity.
    /// </summary>
    /// <param name="tag">Tag to check.</param>
    /// <param name="entity">Entity to indicate if its has the given tag.</param>
    Task<bool> IsTagInEntity(Tag tag, Entity entity);

    /// <summary>
    /// Gets tags for an entity. Entity can be Article, File or Reference.
    /// </summary>
    /// <param name="entity">The entity (type and id) to get tags for.</param>
    Task<List<Tag>> GetTagsForEntity(Entity entity);

    /// <summary>
    /// Gets the number of tags for an entity.
    /// </summary>
    /// <param name="entity">Indicated the entity (entity id and entity type) to get the number of tags for.</param>
    Task<int> GeEntityTagsCount(Entity entity);

    /// <summary>
    /// Add tags to en entity
    /// </summary>
    /// <param name="entity">Entitiy to add to.</param>
    /// <param name="tags">Tags to add.</param>
    Task AddTags(Entity entity, params Tag[] tags);

    /// <summary>
    /// Adds a tag to one or more entities
    /// </summary>
    /// <param name="tag">Tag to add.</param>
    /// <param name="entities">Entities to add to.</param>
    Task AddTags(Tag tag, params Entity[] entities);

    /// <summary>
    /// Get the entities attached by a tag
    /// </summary>
    /// <param name="tagId">The id of the tag to get entities for</param>
    /// <returns>A list of attached entities</returns>
    Task<List<Entity>> GetEntitiesForTag(long tagId);

    /// <summary>
    /// Remove tags from an entity
    /// </summary>
    /// <param name="entity">Entitiy to remove from.</param>
    /// <param name="tagIds">Ids of the tags to remove.</param>
    Task RemoveTags(Entity entity, params long[] tagIds);

    /// <summary>
    /// Remove all tags from an entity
    /// </summary>
    /// <param name="entity">Entity to remove from.</param>
    Task RemoveTags(Entity entity);

    #endregion

    #region - Notes -
    /// <summary>
    /// Gets notes for an entity
    /// </summary>
    /// <param name="entity">The entity to get notes for</param>
    Task<IEnumerable<Note>> GetNotes(Entity entity);

    /// <summary>
    /// Gets the number of notes on an entity
    /// </summary>
    /// <param name="entity">The entity for which notes are attached</param>
    Task<int> GetNotesCount(Entity entity);

    /// <summary>
    /// Gets a single note
    /// </summary>
    /// <param name="noteId">Id of a note</param>
    Task<Note> GetNote(long noteId);

    /// <summary>
    /// Add a new note
    /// </summary>
    /// <param name="note">The note to add</param>
    Task<Note> AddNote(Note note);

    /// <summary>
    /// Updates a note
    /// </summary>
    /// <param name="note">The note to update</param>
    Task UpdateNote(Note note);

    /// <summary>
    /// Deletes all notes to an entity
    /// </summary>
    /// <param name="entity">The entity to delete notes from</param>
    Task DeleteNotes(Entity entity);

    /// <summary>
    /// Delete a single note
    /// </summary>
    /// <param name="noteId">The id of the note to delete</param>
    Task DeleteNote(long noteId);

    #endregion

    #region - Categories -

    /// <summary>
    /// Gets all categories.
    /// </summary>
    /// <returns>A list with all categories.</returns>
    Task<IEnumerable<Category>> GetCategories();

    /// <summary>
    /// Gets all categories with one of given ids
    /// </summary>
    /// <param name="categoryIds">Ids to get categories for</param>
    /// <returns>A list with all categories.</returns>
    Task<IEnumerable<Category>> GetCategories(params long[] categoryIds);

    /// <summary>
    /// Gets a categories by its id.
    /// </summary>
    /// <param name="categoryId">Id of an category.</param>
    Task<Category> GetCategory(long categoryId);

    /// <summary>
    /// Adds new categories.
    /// </summary>
    /// <param name="category">Categories to add.</param>
    /// <returns>The added category.</returns>
    Task<List<Category>> AddCategories(params Category[] category);

    /// <summary>
    /// Adds a new category.
    /// </summary>
    /// <param name="category">Category to add.</param>
    /// <returns>The added category.</returns>
    Task<Category> AddCategory(Category category);

    /// <summary>
    /// Deletes a category.
    /// </summary>
    /// <param name="categoryId">Id of the category to delete/</param>
    Task DeleteCategory(long categoryId);

    /// <summary>
    /// Updated a given category.
    /// </summary>
    /// <param name="category">Category to update.</param>
    Task UpdateCategory(Category category);

    /// <summary>
    /// Moves a category display ordr up.
    /// </summary>
    /// <param name="categoryId">Id of the category to move.</param>
    Task CategoryMoveUp(long categoryId);

    /// <summary>
    /// Moves a category display ordr down.
    /// </summary>
    /// <param name="categoryId">Id of the category to move.</param>
    Task CategoryMoveDown(long categoryId);

    /// <summary>
    /// Remove categories from an article
    /// </summary>
    /// <param name="entity">Entities to remove categories for</param>
    /// <param name="categoryIds">Ids of the categories to remove</param>
    Task RemoveCategories(Entity entity, params long[] categoryIds);

    /// <summary>
    /// Remove all categories from an entity
    /// </summary>
    /// <param name="entity">Entities to remove categories for</param>
    Task RemoveCategories(Entity entity);

    /// <summary>
    /// Updates a category for an entity
    /// </summary>
    /// <param name="entity">Entitiy to update category for.</param>
    /// <param name="oldCategoryId">Id of the current category.</param>
    /// <param name="newCategoryId">Id of the category to update.</param>
    Task UpdateCategory(Entity entity, long oldCategoryId, long newCategoryId);

    /// <summary>
    /// Gets categories for an entity. Entity can be Article or Reference.
    /// </summary>
    /// <param name="entity">The entity (type and id) to get categories for.</param>
    Task<IEnumerable<Category>> GetCategories(Entity entity);

    /// <summary>
    /// Gets the number of categories for an entity.
    /// </summary>
    /// <param name="entity">Indicated the entity (entity id and entity type) to get the number of categories for.</param>
    Task<int> GetCategoriesCount(Entity entity);

    /// <summary>
    /// Add categories to an article
    /// </summary>
    /// <param name="entity">Entitiy to add to.</param>
    /// <param name="categories">Categories to add.</param>
    Task AddCategories(Entity entity, params Category[] categories);

    /// <summary>
    /// Adds a category to one or more entities
    /// </summary>
    /// <param name="category">Category to add.</param>
    /// <param name="entities">Entities to add to.</param>
    Task AddCategories(Category category, params Entity[] entities);

    /// <summary>
    /// Get the entities attached by a category
    /// </summary>
    /// <param name="categoryId">The id of the category to get entities for</param>
    /// <returns>A list of attached entities</returns>
    Task<List<Entity>> GetEntitiesForCategory(long categoryId);

    /// <summary>
    /// Gets the available category-groups 
    /// </summary>
    Task<IEnumerable<CategoryGroup>> GetCategoryGroups();

    /// <summary>
    /// Gets the category-group with the specified id
    /// </summary>
    /// <param name="id">Id of the category group</param>
    Task<CategoryGroup> GetCategoryGroup(long id);

    /// <summary>
    /// Adds a new category-group to database
    /// </summary>
    /// <param name="categoryGroup">The category-group to add to database</param>
    Task<CategoryGroup> AddCategoryGroup(CategoryGroup categoryGroup);

    /// <summary>
    /// Deletes the category group with the specified id
    /// </summary>
    /// <param name="id">The id opf the category group to delete</param>
    /// <param name="deleteCategories">True if assigned categories should be deleted as well False otherwise</param>
    Task DeleteCategoryGroup(long id, bool deleteCategories = false);

    /// <summary>
    /// Updates a category group
    /// </summary>
    /// <param name="categoryGroup">The category group to update</param>
    Task UpdateCategoryGroup(CategoryGroup categoryGroup);


    /// <summary>
    /// Assigns a category to a different category-group
    /// </summary>
    /// <param name="categoryId">Id of the category to reassign</param>
    /// <param name="categoryGroupId">Id of the target category-group</param>
    Task AddCategoryToGroup(long categoryId, long categoryGroupId);

    /// <summary>
    /// Removes a category from a category group
    /// </summary>
    /// <param name="categoryId">Id of the category to be removed from the category group</param>
    /// <param name="categoryGroupId">Id of the retrieved category group</param>
    Task RemoveCategoryFromGroup(long categoryId, long categoryGroupId);

    /// <summary>
    /// Retrieves the associated categories of a category group specidfic by its Id
    /// </summary>
    /// <param name="categoryGroupId">Category Group Id</param>
    /// <returns>The categories of the category group.</returns>
    Task<IEnumerable<Category>> GetCategoriesForGroup(long categoryGroupId);


    /// <summary>
    /// Gets all referecnes and articles and there categories that are in one category group
    /// </summary>
    /// <param name="categoryGroupId">Id of the category group</param>
    /// <returns>All references, articles and their categories that are in one category group</returns>
    Task<List<FeatureEntity>> GetEntitiesForCategoryGroup(long categoryGroupId);


    #endregion

    #region - Aliases -

    /// <summary>
    /// Retrieves all Aliases that are assoicated with an Article.
    /// </summary>
    /// <param name="articleId">ArticleId that the Aliases belong to</param>
    Task<IEnumerable<Alias>> GetAliases(string articleId);

    /// <summary>
    /// Retrieves the number of Aliases that are assoicated with an Article.
    /// </summary>
    /// <param name="articleId">ArticleId that the aliases belongs to</param>
    Task<int> GetAliasesCount(string articleId);

    /// <summary>
    /// Adds an Alias with a valid ArticleId and Title to database
    /// </summary>
    /// <param name="articleId">ArticleId to which the Alias is assigned</param>
    /// <param name="title">Title of the Alias</param>
    /// <returns>The added Alias</returns>
    Task<Alias> AddAlias(string articleId, string title);

    /// <summary>
    /// Deletes an Alias by its Id
    /// </summary>
    /// <param name="id">Id of the Alias</param>
    Task DeleteAlias(long id);

    /// <summary>
    /// Deletes all Aliases of an Article
    /// </summary>
    /// <param name="articleId">Id of the Article which aliases should be deleted</param>
    Task DeleteAllAliases(string articleId);

    /// <summary>
    /// Updates the Title of an Alias
    /// </summary>
    /// <param name="id">Id of the Alias</param>
    /// <param name="title">New title of the Alias</param>
    Task UpdateAlias(long id, string title);

    #endregion

    #region - Histories -

    /// <summary>
    /// Gets all Histories from database.
    /// </summary>
    /// <returns>A List with all Histories.</returns>
    Task<IEnumerable<History>> GetHistories();

    /// <summary>
    /// Gets the Histories for a specific item (Article/Attachment/Reference/Task) and itemId 
    /// </summary>
    /// <param name="item">HistoryItem (Article/Attachment/Reference/Task) to search for</param>
    /// <param name="itemId">Id of the item to search for</param>
    /// <returns>A List with all Histories that belong to the specific item.</returns>
    Task<IEnumerable<History>> GetHistoriesForItem(HistoryItem item, string itemId);

    /// <summary>
    /// Adds a new History to the database. A history must have at least the ItemType, ItemId, Action fields filled.
    /// </summary>
    /// <param name="history">History to add.</param>
    /// <returns>The added History.</returns>
    Task<History> AddHistory(History history);

    /// <summary>
    /// Deletes a specific History item. Only Users with Admin-Privileges are allowed to do that
    /// </summary>
    /// <param name="id">Id of the History item to delete.</param>
    Task DeleteHistory(long id);

    #endregion

    #region - Citation Style Language -

    /// <summary>
    /// Gets the citations for an entity. Entity can be Article or Reference.
    /// </summary>
    /// <param name="entity">The entity (Type and Id) to retrieve citations for</param>
    Task<IEnumerable<Citation>> GetCitations(Entity entity);

    /// <summary>
    /// Gets all citations.
    /// </summary>
    /// <returns>A list with all citations.</returns>
    Task<IEnumerable<Citation>> GetCitations();

    /// <summary>
    /// Gets the number of citations for an entity.
    /// </summary>
    /// <param name="entity">Indicated the entity (entity id and entity type) to get the number of citations for.</param>
    Task<int> GetCitationsCount(Entity entity);

    /// <summary>
    /// Gets a citation by its id.
    /// </summary>
    /// <param name="citationId">Id of an citation.</param>
    Task<Citation> GetCitation(long citationId);

    /// <summary>
    /// Adds a new citation.
    /// </summary>
    /// <param name="citation">Citation to add.</param>
    /// <returns>The added citation.</returns>
    Task<Citation> AddCitation(Citation citation);

    /// <summary>
    /// Updates a given citation.
    /// </summary>
    /// <param name="citation">Citation to update.</param>
    Task UpdateCitation(Citation citation);

    /// <summary>
    /// Deletes all citations for an entity.
    /// </summary>
    /// <param name="entity">Indicated the entity (entity id and entity type) to delete all citations for.</param>
    Task DeleteCitations(Entity entity);

    /// <summary>
    /// Deletes a citation.
    /// </summary>
    /// <param name="citationId">Id of the citation to delete/</param>
    Task DeleteCitation(long citationId);

    #endregion
  }
}
