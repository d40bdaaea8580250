/*
 * Tests for License: signing a filled licence into an XML file, reading licences from a file, a
 * stream or in server mode, generating unsigned XML, toggling feature bits and the date checks.
 * PathOf from the TempFolder base supplies the file paths.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Xunit;

namespace Lormezo.Core.Tests
{
    public class LicenseTests : TempFolder
    {
        private License Sample()
        {
            return new License { UserID = "ann", RealName = "Ann Lee", Editor = "Pro", Options = "o", AuxInfo = "i", Version = "5", MaxArticles = 10, MaxProjects = 2, CalsCount = 3, RcalsCount = 4, Features = 6, ValidFrom = new DateTime(2023, 1, 1), ValidUntil = new DateTime(2030, 1, 1) };
        }

        /// <summary>
        /// Signs the sample with a 1024-bit DSA key pair created on the spot and passed as its XML
        /// form in a stream, so every call uses a new key.
        /// </summary>
        private string SignWithOwnKey()
        {
            string file = PathOf("licence.xml");
            using (DSA dsa = DSA.Create(1024))
            using (MemoryStream keyPair = new MemoryStream(Encoding.UTF8.GetBytes(dsa.ToXmlString(true))))
            {
                Sample().SignXML(file, keyPair);
            }
            return file;
        }

        /// <summary>
        /// The signature element encloses the licence element. The fields come out in a fixed
        /// order, including a generated id and the unlimitedreader flag, and Features is written as
        /// its number.
        /// </summary>
        [Fact]
        public void SignedLicenceHoldsTheGeneratedFields()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(SignWithOwnKey());

            Assert.Equal("Signature", doc.DocumentElement.LocalName);
            XmlElement licence = (XmlElement)doc.GetElementsByTagName("licence")[0];
            Assert.Equal(new[] { "id", "userid", "validfrom", "validuntil", "editor", "realname", "options", "auxinfo", "version", "maxarticles", "maxProjects", "namedusercount", "readercount", "unlimitedreader", "features" },
                licence.ChildNodes.Cast<XmlNode>().Select(n => n.Name));
            Assert.Equal("ann", licence["userid"].InnerText);
            Assert.Equal("6", licence["features"].InnerText);
            Assert.NotNull(doc.GetElementsByTagName("SignatureValue")[0]);
        }

        /// <summary>
        /// However the licence is loaded, IsValid is false, UserID stays null and Features stays
        /// zero. A missing file gives the same result instead of an exception.
        /// </summary>
        [Fact]
        public void EveryLicenceIsRefusedSinceNoPublicKeyShips()
        {
            string file = SignWithOwnKey();

            License fromFile = new License(file);
            License fromStream;
            using (Stream stream = System.IO.File.OpenRead(file))
                fromStream = new License(stream);
            License server = new License(file, true);

            Assert.False(fromFile.IsValid || fromStream.IsValid || server.IsValid);
            Assert.Null(fromFile.UserID ?? fromStream.UserID ?? server.UserID);
            Assert.Equal(0UL, fromFile.Features);
            Assert.False(new License(PathOf("none.xml")).IsValid);
        }

        /// <summary>
        /// Unset text and count fields are left out of the generated XML. The id is a fresh GUID,
        /// unlimitedreader and features are still written, and dates use the local long date
        /// format.
        /// </summary>
        [Fact]
        public void GeneratedXmlLeavesOutWhatIsNotSet()
        {
            XmlDocument doc = new License { ValidFrom = new DateTime(2023, 1, 1), ValidUntil = new DateTime(2030, 1, 1) }.GenerateXML();

            Assert.Equal(new[] { "id", "validfrom", "validuntil", "unlimitedreader", "features" }, doc.DocumentElement.ChildNodes.Cast<XmlNode>().Select(n => n.Name));
            Assert.True(Guid.TryParse(doc.DocumentElement["id"].InnerText, out _));
            Assert.Equal(new DateTime(2030, 1, 1).ToLongDateString(), doc.DocumentElement["validuntil"].InnerText);
        }

        /// <summary>
        /// Features is a bit set: switching on 1 and 8, then off 1, leaves 8.
        /// </summary>
        [Fact]
        public void FeaturesAreSwitchedOnAndOff()
        {
            License licence = new License();
            licence.SetFeatureOn((LicenseFeatures)1);
            licence.SetFeatureOn((LicenseFeatures)8);
            licence.SetFeatureOff((LicenseFeatures)1);

            Assert.Equal(8UL, licence.Features);
            Assert.True(licence.IsFeatureOn((LicenseFeatures)8));
            Assert.False(licence.IsFeatureOn((LicenseFeatures)1));
        }

        /// <summary>
        /// A desktop licence that starts before VersionStartDate counts as both an invalid start
        /// and expired, and one past ValidUntil counts as expired. A server licence, made with true
        /// as the second argument, is checked against ServerVersionStartDate instead, so that same
        /// early start passes.
        /// </summary>
        [Fact]
        public void ExpiryAndStartDateFollowTheKindOfLicence()
        {
            License desktop = new License { ValidFrom = License.VersionStartDate, ValidUntil = DateTime.Now.AddDays(1) };
            Assert.False(desktop.IsInvalidStartDate || desktop.HasExpired);

            desktop.ValidUntil = DateTime.Now.AddDays(-1);
            Assert.True(desktop.HasExpired);

            desktop = new License { ValidFrom = License.VersionStartDate.AddDays(-1), ValidUntil = DateTime.Now.AddDays(1) };
            Assert.True(desktop.IsInvalidStartDate && desktop.HasExpired);

            License server = new License(PathOf("none.xml"), true) { ValidFrom = License.VersionStartDate.AddDays(-1), ValidUntil = DateTime.Now.AddDays(1) };
            Assert.False(server.IsInvalidStartDate || server.HasExpired);
            server.ValidFrom = License.ServerVersionStartDate.AddDays(-1);
            Assert.True(server.IsInvalidStartDate && server.HasExpired);
        }
    }
}
