/*
 * Checks the Hasher, XCopy, Strings and ReferenceHelper utilities, with the file-based tests using
 * paths from PathOf.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Lormezo.Core.Utilities;
using lormeZo.Service.Contracts.Data;
using Xunit;
using File = System.IO.File;

namespace Lormezo.Core.Tests
{
    public class UtilitiesTests : TempFolder
    {
        [Fact]
        public void HashIsAHundredThousandIterationsOfPbkdf2OverANewSalt()
        {
            // Hash returns three dot-separated parts: the iteration count, a base64 salt and a
            // base64 hash; two calls on the same input must differ in salt.
            string[] first = Hasher.Hash("secret").Split('.');
            string[] second = Hasher.Hash("secret").Split('.');

            Assert.Equal("100000", first[0]);
            Assert.NotEqual(first[1], second[1]);
            // Recomputing PBKDF2 with SHA1, 100000 iterations and 25 output bytes from the stored
            // salt must reproduce the third part, which fixes those exact parameters.
            byte[] hash = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes("secret"), Convert.FromBase64String(first[1]), 100000, HashAlgorithmName.SHA1, 25);
            Assert.Equal(Convert.ToBase64String(hash), first[2]);
        }

        [Fact]
        public void FileHashIsTheLowercaseHexMd5()
        {
            string file = PathOf("data.bin");
            File.WriteAllText(file, "abc");

            // The expected value is a 32-character lowercase hex digest of the three bytes
            // written, and a missing file gives null.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Hasher.GetFileHash(file));
            Assert.Null(Hasher.GetFileHash(PathOf("none.bin")));
        }

        [Fact]
        public void CopyCopiesFilesAndFoldersBelowAndOverwritesNothing()
        {
            Directory.CreateDirectory(PathOf("src/sub/deep"));
            File.WriteAllText(PathOf("src/a.txt"), "a");
            File.WriteAllText(PathOf("src/sub/deep/b.txt"), "b");

            XCopy.Copy(PathOf("src"), PathOf("dst"));

            Assert.Equal("a", File.ReadAllText(PathOf("dst/a.txt")));
            Assert.Equal("b", File.ReadAllText(PathOf("dst/sub/deep/b.txt")));
            // Copying again onto files that now exist throws IOException, and a missing source
            // folder throws DirectoryNotFoundException.
            Assert.Throws<IOException>(() => XCopy.Copy(PathOf("src"), PathOf("dst")));
            Assert.Throws<DirectoryNotFoundException>(() => XCopy.Copy(PathOf("none"), PathOf("dst2")));
        }

        [Fact]
        public void CoreStringsComeFromTheResources()
        {
            Assert.Equal("Unknown title", Strings.GetCoreString("UnknownTitle"));
        }

        [Fact]
        public void ContainsHoldsWhenEveryPartStandsInTheStringWhateverTheCase()
        {
            // Matching ignores case and needs every part to be found, and an empty list of parts
            // counts as a match.
            Assert.True(Strings.Contains("Birds of Prey", new[] { "BIRDS", "prey" }));
            Assert.True(Strings.Contains("Birds", new string[0]));
            Assert.False(Strings.Contains("Birds of Prey", new[] { "birds", "fish" }));
        }

        [Fact]
        public void CreatorsNamesAreJoinedBySemicolons()
        {
            List<Creator> creators = new List<Creator>
            {
                new Creator { Lastname = "Lee", Firstname = "Ann" }, new Creator { Lastname = "Roe" }, new Creator { Firstname = "Cy" }, new Creator()
            };

            // Each creator becomes "Last, First", or whichever name is set, or a dash when neither
            // is; names are joined by "; ", and an empty or null list gives an empty string.
            Assert.Equal("Lee, Ann; Roe; Cy; -", ReferenceHelper.GetCreatorsNames(creators));
            Assert.Equal("", ReferenceHelper.GetCreatorsNames(new List<Creator>()));
            Assert.Equal("", ReferenceHelper.GetCreatorsNames(null));
            Assert.Equal("book", ReferenceHelper.GetReferenceTypeString(new Reference { ReferenceType = "book" }));
        }
    }
}
