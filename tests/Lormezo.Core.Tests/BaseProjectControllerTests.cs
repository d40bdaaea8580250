/*
 * Unit tests for the project controller. A Moq mock with CallBase set runs the controller's own
 * code, while Setup and Verify replace or inspect only the members it hands work to. Private state
 * and helpers are reached by reflection, so renaming them breaks these tests. xUnit creates a
 * fresh class instance, and so a fresh mock, for every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using lormeZo.Service.Contracts.Data;
using lormeZo.Service.Contracts.Enums;
using Moq;
using Xunit;
using File = lormeZo.Service.Contracts.Data.File;

namespace Lormezo.Core.Tests
{
    public class BaseProjectControllerTests
    {
        /// <summary>
        /// CallBase makes members without a Setup run the class's own implementation.
        /// </summary>
        private readonly Mock<BaseProjectController> backEnd = new Mock<BaseProjectController> { CallBase = true };

        private BaseProjectController Controller
        {
            get { return backEnd.Object; }
        }

        /// <summary>
        /// Opens a project by writing the private project field directly. A renamed field makes
        /// GetField return null, and the call then fails.
        /// </summary>
        private void Open(Project project)
        {
            typeof(BaseProjectController).GetField("project", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Controller, project);
        }

        /// <summary>
        /// Invokes a private instance method by name. An overloaded name makes GetMethod throw
        /// AmbiguousMatchException, and errors from the target arrive wrapped in
        /// TargetInvocationException.
        /// </summary>
        private object Call(string method, params object[] args)
        {
            return typeof(BaseProjectController).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Controller, args);
        }

        /// <summary>
        /// The title comes from GetLegalArticleTitle, so a clashing title becomes the adjusted one.
        /// All three user stamps come from CurrentUserId. A 16-letter Id is generated and checked
        /// with GetArticleById, and one timestamp fills both dates. With draft versioning the
        /// article is draft 0.1; a fresh Project gives a released 1.0, and a supplied Id is kept as
        /// given.
        /// </summary>
        [Fact]
        public async Task CreateArticleStampsTheCurrentUserAndTheFirstVersion()
        {
            backEnd.Setup(c => c.CurrentUserId).Returns("ann");
            backEnd.Setup(c => c.GetLegalArticleTitle("Birds", null)).ReturnsAsync("Birds (2)");
            Open(new Project { IsDraftVersioningEnabled = true });

            ArticleEntry draft = await Controller.CreateArticle("Birds");

            Assert.Equal(("Birds (2)", "ann", "ann", "ann", new Version(0, 1), true), (draft.Title, draft.Author, draft.CreateUser, draft.ModifyUser, draft.Version, draft.IsDraft));
            Assert.Matches("^[a-zA-Z]{16}$", draft.Id);
            backEnd.Verify(c => c.GetArticleById(draft.Id, false));
            Assert.Equal(draft.CreateDate, draft.ModifyDate);

            Open(new Project());
            ArticleEntry article = await Controller.CreateArticle("Fish", "given");

            Assert.Equal(("given", new Version(1, 0), false), (article.Id, article.Version, article.IsDraft));
        }

        /// <summary>
        /// GenerateId returns ASCII letters only, of the requested length, and an empty string for
        /// zero. With 2000 letters, missing z or Z is practically impossible, so the check shows
        /// both alphabets run to their end. GenerateArticleId draws again while GetArticleById
        /// finds an article. Here two draws are taken and the third is free, so three lookups occur
        /// and the third Id is returned. Project Ids are GUID strings.
        /// </summary>
        [Fact]
        public async Task IdsAreLettersAndArticleIdsAreUnused()
        {
            string id = Controller.GenerateId(2000);

            Assert.Matches("^[a-zA-Z]{2000}$", id);
            Assert.Contains('z', id);
            Assert.Contains('Z', id);
            Assert.Equal("", Controller.GenerateId(0));

            List<string> drawn = new List<string>();
            backEnd.SetupSequence(c => c.GetArticleById(Capture.In(drawn), false))
                .ReturnsAsync(new ArticleEntry()).ReturnsAsync(new ArticleEntry()).ReturnsAsync((ArticleEntry)null);

            string articleId = await Controller.GenerateArticleId();

            Assert.Equal(3, drawn.Count);
            Assert.Equal(drawn[2], articleId);
            Assert.True(Guid.TryParse(BaseProjectController.GenerateProjectId(), out _));
        }

        /// <summary>
        /// Short overloads forward their defaults: AddArticle(home, true) reaches AddArticle(home,
        /// null, true, null, false), and GetArticleContent appends a null. Title lookup yields null
        /// for an unknown Id. HasValidHomeArticle is false with no HomeArticleId or when the
        /// article is not found.
        /// </summary>
        [Fact]
        public async Task ArticleLookUpsHandTheirDefaultsToTheBackEnd()
        {
            ArticleEntry home = new ArticleEntry { Id = "home", Title = "Home" };
            backEnd.Setup(c => c.GetArticleById("home", false)).ReturnsAsync(home);
            backEnd.Setup(c => c.GetArticleIdByName("Home", false)).ReturnsAsync("home");

            Assert.Equal("Home", await Controller.GetArticleTitleById("home"));
            Assert.Null(await Controller.GetArticleTitleById("none"));
            Assert.Equal("home", await Controller.GetArticleIdByName("Home"));

            await Controller.AddArticle(home, true);
            backEnd.Verify(c => c.AddArticle(home, null, true, null, false));
            await Controller.GetArticleContent("home", default(ArticleFormat));
            backEnd.Verify(c => c.GetArticleContent("home", default(ArticleFormat), null));

            Open(new Project());
            Assert.False(await Controller.HasValidHomeArticle());
            Open(new Project { HomeArticleId = "gone" });
            Assert.False(await Controller.HasValidHomeArticle());
            Open(new Project { HomeArticleId = "home" });
            Assert.True(await Controller.HasValidHomeArticle());
        }

        /// <summary>
        /// An unused name is returned unchanged. Otherwise a counter goes before the extension,
        /// starting at 1 and rising until FilenameExists finds nothing: with report.pdf and report
        /// (1).pdf taken, the result is report (2).pdf.
        /// </summary>
        [Fact]
        public async Task ValidFilenameCountsUpFromTheOriginalName()
        {
            Assert.Equal("report.pdf", await Controller.GetValidFilename("report.pdf"));

            backEnd.Setup(c => c.GetFileByName("report.pdf")).ReturnsAsync(new File());
            Assert.True(await Controller.FilenameExists("report.pdf"));
            Assert.Equal("report (1).pdf", await Controller.GetValidFilename("report.pdf"));

            backEnd.Setup(c => c.GetFileByName("report (1).pdf")).ReturnsAsync(new File());
            Assert.Equal("report (2).pdf", await Controller.GetValidFilename("report.pdf"));
            Assert.False(await Controller.FilenameExists("report (2).pdf"));
        }

        /// <summary>
        /// Each Id-based wrapper resolves the Id through GetFileById and throws
        /// FileNotFoundException when no file is found. FileExists alone returns false instead. A
        /// found File is passed on to the matching member, as the Verify calls confirm.
        /// </summary>
        [Fact]
        public async Task FileWrappersFindTheFileByIdOrThrow()
        {
            File file = new File { Id = "f1" };
            backEnd.Setup(c => c.GetFileById("f1")).ReturnsAsync(file);
            backEnd.Setup(c => c.FileExists(file)).ReturnsAsync(true);
            backEnd.Setup(c => c.CanPrintFile(file)).ReturnsAsync(true);

            Assert.False(await Controller.FileExists("none"));
            Assert.True(await Controller.FileExists("f1"));
            Assert.True(await Controller.CanPrintFile("f1"));

            Func<string, Task>[] wrappers =
            {
                id => Controller.OpenFile(id), id => Controller.OpenFileWith(id), id => Controller.PrintFile(id), id => Controller.CanPrintFile(id),
                id => Controller.FileProperties(id), id => Controller.SaveFileAs(id), id => Controller.DeleteFile(id, "ann")
            };
            foreach (Func<string, Task> wrapper in wrappers)
            {
                await Assert.ThrowsAsync<FileNotFoundException>(() => wrapper("none"));
                await wrapper("f1");
            }

            backEnd.Verify(c => c.OpenFile(file));
            backEnd.Verify(c => c.OpenFileWith(file));
            backEnd.Verify(c => c.PrintFile(file));
            backEnd.Verify(c => c.FileProperties(file));
            backEnd.Verify(c => c.SaveFileAs(file));
            backEnd.Verify(c => c.DeleteFile(file, "ann"));
        }

        /// <summary>
        /// The article, category and article-category caches are separate, so Id 42 keys one entry
        /// in each, and removing from one leaves the others intact. ClearCache and CloseProject
        /// both empty all three, and CloseProject also sets Project to null.
        /// </summary>
        [Fact]
        public async Task CachesKeepTheirOwnEntryForTheSameId()
        {
            ArticleEntry article = new ArticleEntry { Id = "42" };
            Category category = new Category { Id = 42 };
            List<Category> categories = new List<Category> { category };
            Action fill = () =>
            {
                Call("AddArticleToCache", article);
                Call("AddCategoryToCache", category);
                Call("AddArticleCategoriesToCache", "42", categories);
            };
            Func<object[]> found = () => new[] { Call("GetArticleFromCache", "42"), Call("GetCategoryFromCache", 42L), Call("GetArticleCategoriesFromCache", "42") };

            fill();
            Assert.Equal(new object[] { article, category, categories }, found());

            Call("RemoveArticleCategoriesFromCache", "42");
            Assert.Equal(new object[] { article, category, null }, found());
            Call("RemoveArticleFromCache", "42");
            Assert.Equal(new object[] { null, category, null }, found());
            Call("RemoveCategoryFromCache", 42L);
            Assert.Equal(new object[] { null, null, null }, found());

            fill();
            Call("ClearCache");
            Assert.Equal(new object[] { null, null, null }, found());

            fill();
            Open(new Project());
            await Controller.CloseProject();
            Assert.Equal(new object[] { null, null, null }, found());
            Assert.Null(Controller.Project);
        }

        /// <summary>
        /// IsReadOnly switches off exactly the eight listed UserCan rights and leaves any other
        /// UserCan property true. The single-article and multi-article edit and delete checks also
        /// turn false.
        /// </summary>
        [Fact]
        public void ReadOnlyModeTurnsOffTheEditRightsAlone()
        {
            string[] tied = { "UserCanEditArticle", "UserCanAddArticle", "UserCanDeleteArticle", "UserCanDeleteArticleVersion", "UserCanEditOutline", "UserCanEditReferences", "UserCanEditStyleSheet", "UserCanEditFiles" };
            // Collects every public bool UserCan property that is false, sorted so declaration
            // order does not matter.
            Func<string[]> rightsOff = () => typeof(BaseProjectController).GetProperties()
                .Where(p => p.PropertyType == typeof(bool) && p.Name.StartsWith("UserCan") && !(bool)p.GetValue(Controller)).Select(p => p.Name).OrderBy(n => n).ToArray();

            Assert.Empty(rightsOff());
            Assert.True(Controller.CanEditArticle("a") && Controller.CanEditArticles("a", "b") && Controller.CanEditArticles("a", "b", "c") && Controller.CanDeleteArticle("a"));

            Controller.IsReadOnly = true;

            Assert.Equal(tied.OrderBy(n => n), rightsOff());
            Assert.False(Controller.CanEditArticle("a") || Controller.CanEditArticles("a", "b") || Controller.CanEditArticles("a", "b", "c") || Controller.CanDeleteArticle("a"));
        }

        /// <summary>
        /// AddCategory and AddTag pass one item to the bulk call and return its first result. They
        /// return null when the bulk result is empty, and for categories also when it is null.
        /// GetUsernameById returns a dash for an empty or null Id and, here, any other Id
        /// unchanged.
        /// </summary>
        [Fact]
        public async Task AddCategoryAndAddTagGiveTheFirstItemOfTheBulkCall()
        {
            Category first = new Category { Id = 1 };
            Tag tag = new Tag { Title = "red" };
            backEnd.SetupSequence(c => c.AddCategories(It.IsAny<Category[]>()))
                .ReturnsAsync(new List<Category> { first, new Category { Id = 2 } }).ReturnsAsync(new List<Category>()).ReturnsAsync((List<Category>)null);
            backEnd.SetupSequence(c => c.AddTags(It.IsAny<Tag[]>()))
                .ReturnsAsync(new List<Tag> { tag }).ReturnsAsync(new List<Tag>());

            Assert.Same(first, await Controller.AddCategory(new Category()));
            Assert.Null(await Controller.AddCategory(new Category()));
            Assert.Null(await Controller.AddCategory(new Category()));
            Assert.Same(tag, await Controller.AddTag(tag));
            Assert.Null(await Controller.AddTag(tag));
            Assert.Equal(new[] { "-", "-", "u1" }, new[] { await Controller.GetUsernameById(""), await Controller.GetUsernameById(null), await Controller.GetUsernameById("u1") });
        }
    }
}
