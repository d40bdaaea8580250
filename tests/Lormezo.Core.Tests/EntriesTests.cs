/*
 * Tests for RecentProject, whose preview image bytes are mirrored in a string property, and for
 * TermEntry, an outline entry that converts to and from ArticleEntry and exposes a filtered Color.
 * Recent() builds one fully filled record, so each round trip checks every field.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Lormezo.Core.Serialization;
using lormeZo.Service.Contracts.Data;
using Newtonsoft.Json;
using Xunit;

namespace Lormezo.Core.Tests
{
    public class EntriesTests
    {
        private static RecentProject Recent()
        {
            return new RecentProject { Title = "Atlas", Filename = "atlas.json", IsPinned = true, ArticleCount = 3, ServerConnection = new ServerConnection(), PreviewImage = new byte[] { 1, 2, 3 } };
        }

        /// <summary>
        /// Setting the bytes fills the string form, and null on one side gives null on both.
        /// </summary>
        [Fact]
        public void PreviewImageIsKeptAsBase64()
        {
            RecentProject recent = Recent();

            Assert.Equal("AQID", recent.PreviewImageBase64);
            Assert.Equal(new byte[] { 1, 2, 3 }, recent.PreviewImage);
            recent.PreviewImage = null;
            Assert.Null(recent.PreviewImageBase64);
            Assert.Null(recent.PreviewImage);
        }

        /// <summary>
        /// XmlSerializer and Json.NET both write only the string form of the image, never the raw
        /// bytes. Reading either output restores every field, including a non-null
        /// ServerConnection.
        /// </summary>
        [Fact]
        public void RecentProjectIsWrittenAndReadByXmlSerializerAndJsonNet()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(RecentProject));
            StringWriter xml = new StringWriter();
            serializer.Serialize(xml, Recent());
            string json = JsonConvert.SerializeObject(Recent());

            Assert.DoesNotContain("<PreviewImage>", xml.ToString());
            Assert.DoesNotContain("\"PreviewImage\"", json);
            foreach (RecentProject read in new[] { (RecentProject)serializer.Deserialize(new StringReader(xml.ToString())), JsonConvert.DeserializeObject<RecentProject>(json) })
            {
                Assert.Equal(("Atlas", "atlas.json", true, 3, "AQID"), (read.Title, read.Filename, read.IsPinned, read.ArticleCount, read.PreviewImageBase64));
                Assert.NotNull(read.ServerConnection);
            }
        }

        /// <summary>
        /// Id, Title and the create and modify users and dates cross unchanged in both directions.
        /// The third constructor argument, a mark color, has no ArticleEntry field to go to.
        /// </summary>
        [Fact]
        public void TermEntryConvertsToAndFromArticleEntry()
        {
            DateTime when = new DateTime(2024, 1, 2);
            ArticleEntry article = new TermEntry("t1", "Birds", "Red", when, "ann", when.AddDays(1), "bob").ToArticleEntry();

            Assert.Equal(("t1", "Birds", "ann", (DateTime?)when, "bob", (DateTime?)when.AddDays(1)), (article.Id, article.Title, article.CreateUser, article.CreateDate, article.ModifyUser, article.ModifyDate));
            TermEntry entry = TermEntry.FromArticleEntry(article);
            Assert.Equal(("t1", "Birds", "ann", (DateTime?)when, "bob", (DateTime?)when.AddDays(1)), (entry.Id, entry.Title, entry.CreateUser, entry.CreateDate, entry.ModifyUser, entry.ModifyDate));
        }

        /// <summary>
        /// Color mirrors MarkColor but yields null for WindowText, ControlText and "0", whether set
        /// through the constructor or the property.
        /// </summary>
        [Fact]
        public void ColorHidesTheSystemColorsAndFallsBackToMarkColor()
        {
            Assert.Equal("Red", new TermEntry { MarkColor = "Red" }.Color);
            foreach (string hidden in new[] { "WindowText", "ControlText", "0" })
            {
                Assert.Null(new TermEntry("t", "T", hidden).Color);
                Assert.Null(new TermEntry { MarkColor = hidden }.Color);
            }
        }
    }
}
