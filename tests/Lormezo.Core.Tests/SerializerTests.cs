/*
 * Exercises Serializer's save and load pairs for projects, articles, article indexes, references,
 * tags, images and files. Each object is written by a Save method and read back by the matching
 * Load method, and hand-written older XML layouts are fed to the loaders to check they are still
 * accepted. Missing or broken inputs must give null for single objects and an empty list for
 * lists. The last tests cover the helpers for text, stream copying, file locking and folder names,
 * all on files placed through PathOf.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Lormezo.Core.Serialization;
using lormeZo.Service.Contracts.Data;
using Xunit;
using File = System.IO.File;

namespace Lormezo.Core.Tests
{
    public class SerializerTests : TempFolder
    {
        /// <summary>
        /// Fixed timestamp shared by the fixtures, so round-trip comparisons are exact; offsets
        /// such as AddDays(1) give each date field its own value, so two swapped fields would make
        /// a test fail.
        /// </summary>
        private static readonly DateTime When = new DateTime(2024, 5, 6, 7, 8, 9);

        [Fact]
        public void ProjectIsSavedAsJsonAndLoadedBack()
        {
            string file = PathOf("project.json");
            Serializer.SaveProject(new Project { Id = "p1", Title = "Atlas", Version = "3", HomeArticleId = "home", IsDraftVersioningEnabled = true, KeepNumberOfMajorVersions = 4, CreateDate = When }, file);

            // Checking only the leading brace confirms the JSON format, as opposed to the older
            // XML one, without tying the test to exact formatting.
            Assert.StartsWith("{", File.ReadAllText(file));
            Project project = Serializer.LoadProject(file);
            // One tuple checks all seven fields at once; the cast to DateTime? matches the
            // nullable CreateDate so both tuples have the same type for Assert.Equal.
            Assert.Equal(("p1", "Atlas", "3", "home", true, 4, (DateTime?)When),
                (project.Id, project.Title, project.Version, project.HomeArticleId, project.IsDraftVersioningEnabled, project.KeepNumberOfMajorVersions, project.CreateDate));
        }

        [Fact]
        public void ProjectInTheOlderXmlFormatIsRead()
        {
            string file = PathOf("project.xml");
            // Hand-written older project: ModifyDate is a date-only string, CreateDate holds text
            // that is not a date, and the flags use the older element names VersioningEnabled and
            // ReadOnly.
            File.WriteAllText(file, "<Project><Id>p2</Id><Title>Old</Title><ModifyDate>2020-01-02</ModifyDate><CreateUser>ann</CreateUser><CreateDate>bad</CreateDate>"
                + "<Version>2</Version><HomeArticleId>h</HomeArticleId><SpellAsYouType>true</SpellAsYouType><VersioningEnabled>true</VersioningEnabled>"
                + "<KeepNumberOfMajorVersions>5</KeepNumberOfMajorVersions><ReadOnly>true</ReadOnly><HideSystemWarning>true</HideSystemWarning></Project>");

            Project project = Serializer.LoadProject(file);

            Assert.Equal(("p2", "Old", "ann", "2", "h", 5), (project.Id, project.Title, project.CreateUser, project.Version, project.HomeArticleId, project.KeepNumberOfMajorVersions));
            Assert.Equal(new DateTime(2020, 1, 2), project.ModifyDate);
            // The unparsable CreateDate becomes null instead of failing the whole load, while the
            // valid ModifyDate is still read.
            Assert.Null(project.CreateDate);
            // The older VersioningEnabled and ReadOnly elements must land in IsVersioningEnabled
            // and IsReadOnly.
            Assert.True(project.SpellAsYouType && project.IsVersioningEnabled && project.IsReadOnly && project.HideSystemWarning);
            // The document has no element for EnableLocking, so it keeps its default of false.
            Assert.False(project.EnableLocking);
        }

        [Fact]
        public void ProjectThatIsMissingOrUnreadableGivesNull()
        {
            // A path with no file behind it gives null, not an exception.
            Assert.Null(Serializer.LoadProject(PathOf("none.json")));

            string file = PathOf("broken.xml");
            // Well-formed XML that lacks an Id counts as unreadable and also gives null.
            File.WriteAllText(file, "<Project><Title>No id</Title></Project>");
            Assert.Null(Serializer.LoadProject(file));
        }

        [Fact]
        public void ArticleIsSavedAndLoadedWithItsVersion()
        {
            string file = PathOf("article.xml");
            // Version is a System.Version, and its major and minor parts must survive the round
            // trip.
            Serializer.SaveArticle(new ArticleEntry { Id = "a1", Title = "Birds", CreateUser = "ann", ModifyUser = "bob", CreateDate = When, ModifyDate = When.AddDays(1), Version = new Version(2, 3) }, file);

            ArticleEntry article = Serializer.LoadArticle(file);

            Assert.Equal(("a1", "Birds", "ann", "bob", (DateTime?)When, (DateTime?)When.AddDays(1), new Version(2, 3)),
                (article.Id, article.Title, article.CreateUser, article.ModifyUser, article.CreateDate, article.ModifyDate, article.Version));
            Assert.Null(Serializer.LoadArticle(PathOf("none.xml")));
        }

        [Fact]
        public void IndexIsSavedAndLoaded()
        {
            string file = PathOf("index.xml");
            Serializer.SaveIndex(new List<ArticleEntry>
            {
                new ArticleEntry { Id = "a1", Title = "One", CreateUser = "ann", ModifyUser = "bob", CreateDate = When, ModifyDate = When },
                new ArticleEntry { Id = "a2", Title = "Two", CreateUser = "cy", ModifyUser = "cy", CreateDate = When, ModifyDate = When.AddHours(1) }
            }, file);

            List<ArticleEntry> articles = Serializer.LoadIndex(file);

            // Joining four fields per entry into one string checks both the order and the contents
            // of the list in a single comparison.
            Assert.Equal(new[] { "a1:One:ann:bob", "a2:Two:cy:cy" }, articles.Select(a => a.Id + ":" + a.Title + ":" + a.CreateUser + ":" + a.ModifyUser));
            // Only the second entry is an hour later, which shows dates are kept per entry rather
            // than shared.
            Assert.Equal(When.AddHours(1), articles[1].ModifyDate);
        }

        [Fact]
        public void IndexInTheOlderListGivesUntitledEntriesTheUnknownTitle()
        {
            string file = PathOf("index.xml");
            // Older index written as a generic anyType array; the second entry has only an Id,
            // with no Title and no CreateUser.
            File.WriteAllText(file, "<ArrayOfAnyType><anyType><Id>a1</Id><Title>One</Title><CreateUser>ann</CreateUser><CreateDate>2021-03-04</CreateDate></anyType>"
                + "<anyType><Id>a2</Id></anyType></ArrayOfAnyType>");

            List<ArticleEntry> articles = Serializer.LoadIndex(file);

            // The untitled entry gets the same "Unknown title" text that
            // Strings.GetCoreString("UnknownTitle") gives, and its missing CreateUser joins as an
            // empty string.
            Assert.Equal(new[] { "a1:One:ann", "a2:Unknown title:" }, articles.Select(a => a.Id + ":" + a.Title + ":" + a.CreateUser));
            Assert.Equal(new DateTime(2021, 3, 4), articles[0].CreateDate);
        }

        [Fact]
        public void IndexThatCannotBeReadGivesAnEmptyList()
        {
            string file = PathOf("index.xml");
            // Truncated XML that cannot be parsed.
            File.WriteAllText(file, "<articles><a id=");

            // A parse failure and a missing file both give an empty list rather than null or an
            // exception.
            Assert.Empty(Serializer.LoadIndex(file));
            Assert.Empty(Serializer.LoadIndex(PathOf("none.xml")));
        }

        private static Reference FullReference(string id)
        {
            // Every field gets a value, some built from the id, so references differ from each
            // other and any field dropped in the round trip changes the Describe output.
            return new Reference
            {
                Id = id, AbstractNote = "About it", CreateUser = "ann", Edition = "2nd", ISBN = "978-3", Language = "en", ModifyUser = "bob",
                Number = "7", Pages = "1-9", Publisher = "Pub", ReferenceType = "book", Section = "S", Title = "Title " + id, Url = "http://example.org/" + id,
                Volume = "V", AccessDate = When, CreateDate = When.AddDays(1), Date = "1999", ModifyDate = When.AddDays(2)
            };
        }

        private static string Describe(Reference r)
        {
            // Joins every field with a bar so two references compare as one string; dates are
            // formatted the same way on both sides of each comparison.
            return string.Join("|", r.Id, r.AbstractNote, r.CreateUser, r.Edition, r.ISBN, r.Language, r.ModifyUser, r.Number, r.Pages, r.Publisher,
                r.ReferenceType, r.Section, r.Title, r.Url, r.Volume, r.AccessDate, r.CreateDate, r.Date, r.ModifyDate);
        }

        [Fact]
        public void ReferencesAreSavedAndLoadedWithEveryField()
        {
            string listFile = PathOf("references.xml");
            string singleFile = PathOf("reference.xml");
            // The list save path and the single-item save path are both covered in one test.
            Serializer.SaveReferences(new List<Reference> { FullReference("r1"), FullReference("r2") }, listFile);
            Serializer.SaveReference(FullReference("r3"), singleFile);

            Assert.Equal(new[] { Describe(FullReference("r1")), Describe(FullReference("r2")) }, Serializer.LoadReferences(listFile).Select(Describe));
            Assert.Equal(Describe(FullReference("r3")), Describe(Serializer.LoadReference(singleFile)));
            Assert.Null(Serializer.LoadReference(PathOf("none.xml")));
        }

        [Fact]
        public void ReferencesInTheOlderListAreRead()
        {
            string file = PathOf("references.xml");
            // The older layout stores the ISBN under ISBN_ISSN, and the loader must map it into
            // the ISBN property.
            File.WriteAllText(file, "<ArrayOfAnyType><anyType><Id>r1</Id><Title>Old</Title><ISBN_ISSN>12</ISBN_ISSN><AccessDate>2022-02-03</AccessDate></anyType></ArrayOfAnyType>");

            Reference reference = Serializer.LoadReferences(file).Single();

            Assert.Equal(("r1", "Old", "12", (DateTime?)new DateTime(2022, 2, 3)), (reference.Id, reference.Title, reference.ISBN, reference.AccessDate));
        }

        [Fact]
        public void TagsAreSavedAndLoaded()
        {
            string file = PathOf("tags.xml");
            Serializer.SaveTags(new List<Tag> { new Tag { Title = "red" }, new Tag { Title = "blue" } }, file);

            Assert.Equal(new[] { "red", "blue" }, Serializer.LoadTags(file).Select(t => t.Title));

            // Overwriting the same file with an older anyType array checks that LoadTags reads
            // that layout too.
            File.WriteAllText(file, "<ArrayOfAnyType><anyType><Title>old</Title></anyType></ArrayOfAnyType>");
            Assert.Equal(new[] { "old" }, Serializer.LoadTags(file).Select(t => t.Title));
        }

        [Fact]
        public void ImagesAreSavedAndLoaded()
        {
            string file = PathOf("images.xml");
            Serializer.SaveImages(new Dictionary<string, List<Image>>
            {
                ["a1"] = new List<Image> { new Image { Filename = "x.png" }, new Image { Filename = "y.png" } },
                ["a2"] = new List<Image> { new Image { Filename = "z.png" } }
            }, file);

            Dictionary<string, List<Image>> images = Serializer.LoadImages(file);

            // Each loaded Image carries ArticleId even though only Filename was set, so the id
            // must come from the dictionary key; the expected order follows keys and lists as they
            // were added.
            Assert.Equal(new[] { "a1/x.png", "a1/y.png", "a2/z.png" }, images.Values.SelectMany(l => l.Select(i => i.ArticleId + "/" + i.Filename)));
        }

        [Fact]
        public void ImagesInTheOlderListAreGroupedByArticle()
        {
            string file = PathOf("images.xml");
            // Older flat list in which the two a1 images are split by an a2 image; loading must
            // group them by ArticleId and keep each group in file order.
            File.WriteAllText(file, "<ArrayOfAnyType><anyType><Filename>x.png</Filename><ArticleId>a1</ArticleId></anyType>"
                + "<anyType><Filename>z.png</Filename><ArticleId>a2</ArticleId></anyType><anyType><Filename>y.png</Filename><ArticleId>a1</ArticleId></anyType></ArrayOfAnyType>");

            Dictionary<string, List<Image>> images = Serializer.LoadImages(file);

            Assert.Equal(new[] { "x.png", "y.png" }, images["a1"].Select(i => i.Filename));
            Assert.Equal(new[] { "z.png" }, images["a2"].Select(i => i.Filename));
        }

        private static lormeZo.Service.Contracts.Data.File FullFile(string id)
        {
            return new lormeZo.Service.Contracts.Data.File
            {
                Id = id, Description = "desc", Exists = true, Filename = id + ".pdf", FileType = "pdf", Url = "files/" + id, IsReference = true,
                Size = 1234, ModifyDate = When, CreateDate = When.AddDays(-1)
            };
        }

        private static string Describe(lormeZo.Service.Contracts.Data.File f)
        {
            // Joins every file field with a bar so whole objects compare as strings, including
            // Exists, IsReference and Size.
            return string.Join("|", f.Id, f.Description, f.Exists, f.Filename, f.FileType, f.Url, f.IsReference, f.Size, f.ModifyDate, f.CreateDate);
        }

        [Fact]
        public void FilesAreSavedAndLoaded()
        {
            string listFile = PathOf("files.xml");
            string singleFile = PathOf("file.xml");
            Serializer.SaveFiles(new List<lormeZo.Service.Contracts.Data.File> { FullFile("f1"), FullFile("f2") }, listFile);
            Serializer.SaveFile(FullFile("f3"), singleFile);

            Assert.Equal(new[] { Describe(FullFile("f1")), Describe(FullFile("f2")) }, Serializer.LoadFiles(listFile).Select(Describe));
            Assert.Equal(Describe(FullFile("f3")), Describe(Serializer.LoadFile(singleFile)));
            Assert.Null(Serializer.LoadFile(PathOf("none.xml")));
        }

        [Fact]
        public void FilesInTheOlderListAreRead()
        {
            string file = PathOf("files.xml");
            // The older ArrayOfFile layout holds the same values FullFile gives f1, with the dates
            // written as ISO strings equal to When and one day before it.
            File.WriteAllText(file, "<ArrayOfFile><File><Id>f1</Id><Description>desc</Description><Exists>true</Exists><Filename>f1.pdf</Filename><FileType>pdf</FileType>"
                + "<IsReference>true</IsReference><Url>files/f1</Url><Size>1234</Size><ModifyDate>2024-05-06T07:08:09</ModifyDate><CreateDate>2024-05-05T07:08:09</CreateDate></File></ArrayOfFile>");

            Assert.Equal(Describe(FullFile("f1")), Describe(Serializer.LoadFiles(file).Single()));
        }

        [Fact]
        public void TextIsWrittenAndReadAsUtf8()
        {
            string file = PathOf("text.txt");
            Serializer.WriteAllText(file, "Grüße");

            // The written bytes must be a fixed three-byte prefix followed by the UTF-8 bytes of
            // the text; the non-ASCII letters make any other encoding visible.
            Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }.Concat(Encoding.UTF8.GetBytes("Grüße")), File.ReadAllBytes(file));
            Assert.Equal("Grüße", Serializer.ReadAllText(file));
        }

        [Fact]
        public void ReadWriteStreamCopiesAllAndClosesBothStreams()
        {
            // A thousand bytes cycling through every byte value, because the (byte) cast wraps
            // after 255.
            byte[] data = Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray();
            MemoryStream source = new MemoryStream(data);
            MemoryStream target = new MemoryStream();

            Serializer.ReadWriteStream(source, target);

            Assert.Equal(data, target.ToArray());
            // ReadWriteStream must close both streams, which a MemoryStream shows as CanRead and
            // CanWrite turning false; ToArray still works after closing.
            Assert.False(source.CanRead);
            Assert.False(target.CanWrite);
        }

        [Fact]
        public void WaitForFileIsTrueForAFreeFileAndFalseWhileAnotherHandleHoldsIt()
        {
            string file = PathOf("held.txt");
            File.WriteAllText(file, "x");
            // A file that no handle holds is reported free.
            Assert.True(Serializer.WaitForFile(file));

            // FileShare.None makes every other open fail until the using block ends.
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                // The second argument keeps the wait short; with the handle still held,
                // WaitForFile must give up and return false.
                Assert.False(Serializer.WaitForFile(file, 1));
            }
        }

        [Fact]
        public void LastDirectoryNameIsTheFolderThatHoldsTheFile()
        {
            // The folder that directly holds the file is returned, not the top folder; a bare file
            // name with no folder gives null.
            Assert.Equal("proj", Serializer.GetLastDirectoryName("/proj/a.xml"));
            Assert.Equal("b", Serializer.GetLastDirectoryName("/a/b/c.xml"));
            Assert.Null(Serializer.GetLastDirectoryName("c.xml"));
        }
    }
}
