/*
 * Tests how FileReading reads the shipped category and file-type data files, how a type list
 * survives being written and read back, how bad input is reported, and how a single chosen file is
 * turned into a tagFTN record. All of these tests share FileReading's static state, so most of
 * them first load the shipped files and then check what a later read leaves behind. Each test gets
 * its own temporary folder from the constructor, and Dispose deletes that folder with everything
 * in it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace DalvoVel.Tests
{
    /// <summary>
    /// FileReading keeps its lists in static fields, so every test of it stays in this one class:
    /// xunit runs the tests of a class one after another.
    /// </summary>
    public class FileReadingTests : IDisposable
    {
        /// <summary>
        /// These are the expected Catagories values in key order 1 to 12. Assert.Equal on Values
        /// compares the order as well as the names.
        /// </summary>
        private static readonly string[] CategoryNames =
        {
            "Animation", "Application", "Archives", "Database", "Digital RAW Picture", "Disk Images",
            "Documents and Spreadsheets", "Email", "Music and Video", "Picture", "Programming", "Windows"
        };

        /// <summary>
        /// These are the 61 extensions the shipped type file must hold. Both sides are sorted
        /// before they are compared, so the file's order does not matter, but a missing, extra or
        /// duplicated extension fails.
        /// </summary>
        private static readonly string[] DefaultExtensions =
        {
            ".arj", ".mdb", ".dbf", ".mpg", ".mrw", ".arw", ".doc", ".m3d", ".sr2", ".bmp", ".mid", ".pst",
            ".x3f", ".midi", ".orf", ".ram", ".zip", ".amr", ".mny", ".pdf", ".pef", ".7z", ".asf", ".nef",
            ".gif", ".wmv", ".nrw", ".wma", ".jpg", ".avi", ".k2g", ".kdc", ".mov", ".cr2", ".xls", ".crw",
            ".docx", ".qt", ".xlsx", ".mp3", ".pptx", ".raf", ".dcr", ".dng", ".mp4", ".psd", ".raw", ".rm",
            ".ra", ".srf", ".wav", ".m4a", ".ppt", ".jpeg", ".m4b", ".m4v", ".3gp", ".aiff", ".divx", ".xvid",
            ".cr3"
        };

        /// <summary>
        /// The shipped .dat files are expected next to the test assembly.
        /// </summary>
        private readonly string exeFolder = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// The GUID in the name keeps parallel or leftover runs from sharing a folder.
        /// </summary>
        private readonly string tempFolder = Path.Combine(Path.GetTempPath(), "FileReadingTests-" + Guid.NewGuid());

        public FileReadingTests()
        {
            Directory.CreateDirectory(tempFolder);
        }

        public void Dispose()
        {
            Directory.Delete(tempFolder, true);
        }

        /// <summary>
        /// Flattens a record into a list of values so that whole lists of records can be compared
        /// with one Assert.Equal. The signature goes in as its ASCII text.
        /// </summary>
        private static object[] Fields(tagFTN node)
        {
            return new object[]
            {
                node.Sno, node.m_nCategory, node.m_szExtension, node.m_NfBytesFileExtension,
                Encoding.ASCII.GetString(node.m_FileSign), node.m_NfBytesFileSign, node.m_nSigOffset,
                node.m_ullFileSize_DFL, node.m_dwScanner, node.m_bIsSelected, node.m_blFallsInCat,
                node.m_bIsUserType, node.m_NfBytesFileDescription, node.m_szFileTypeDescription
            };
        }

        [Fact]
        public void ShippedFilesGiveTheTwelveCategoriesAndEveryDefaultType()
        {
            // Read twice, as the start does when the per-user copy fails: the second read replaces.
            for (int read = 0; read < 2; read++)
            {
                FileReading.ReadFileFromCltDat(Path.Combine(exeFolder, "sf-clt.dat"));
                Assert.True(FileReading.FileReadingSuccess);
                FileReading.ReadFileFromSltDat(Path.Combine(exeFolder, "sf-slt.dat"));
                Assert.True(FileReading.FileReadingSuccess);
            }

            // Add File Type lists the names in this order and stores index + 1 as the category.
            Assert.Equal(Enumerable.Range(1, 12), FileReading.Catagories.Keys);
            Assert.Equal(CategoryNames, FileReading.Catagories.Values);

            Assert.Equal(DefaultExtensions.OrderBy(e => e), FileReading.tagFTNList.Select(t => t.m_szExtension).OrderBy(e => e));
            for (int i = 0; i < FileReading.tagFTNList.Count; i++)
            {
                tagFTN node = FileReading.tagFTNList[i];
                // Sno must equal the record's list position. The round-trip test depends on this
                // when it gives a new type Sno = Count.
                Assert.Equal(i, node.Sno);
                Assert.Contains(node.m_nCategory, FileReading.Catagories.Keys);
                // The signature is kept as uppercase hex text: pairs of digits, and an empty
                // signature is allowed.
                Assert.Matches(new Regex("^([0-9A-F]{2})*$"), Encoding.ASCII.GetString(node.m_FileSign));
                Assert.Equal(node.m_FileSign.Length, node.m_NfBytesFileSign);
                Assert.Equal(node.m_szExtension.Length, node.m_NfBytesFileExtension);
                Assert.Equal(node.m_szFileTypeDescription.Length, node.m_NfBytesFileDescription);
            }
        }

        [Fact]
        public void WrittenListReadsBackEqual()
        {
            // The shipped list is loaded first, so the written file holds every default type as
            // well as the one added below.
            FileReading.ReadFileFromSltDat(Path.Combine(exeFolder, "sf-slt.dat"));
            // A user type as Add File Type builds it; the description is the last field, so a tab in it stays.
            tagFTN userType = default(tagFTN);
            userType.Sno = FileReading.tagFTNList.Count;
            userType.m_nCategory = 11;
            userType.m_szExtension = ".abc";
            // 4 is the length of ".abc".
            userType.m_NfBytesFileExtension = 4;
            userType.m_FileSign = Encoding.ASCII.GetBytes("414243");
            // 6 is the length of the hex text "414243", not the three bytes it encodes.
            userType.m_NfBytesFileSign = 6;
            userType.m_nSigOffset = 16;
            // This value is larger than 32 bits can hold, so the round trip fails if the size is
            // cut down anywhere on the way.
            userType.m_ullFileSize_DFL = 5000000000;
            userType.m_bIsSelected = 2;
            userType.m_blFallsInCat = 1;
            userType.m_bIsUserType = 1;
            userType.m_szFileTypeDescription = "My type\twith tab";
            // 16 is the length of "My type" (7), the tab (1) and "with tab" (8).
            userType.m_NfBytesFileDescription = 16;
            FileReading.tagFTNList.Add(userType);
            // The expected values are taken after the Add and before the write, so they include
            // the user type.
            var written = FileReading.tagFTNList.Select(Fields).ToList();

            string path = Path.Combine(tempFolder, "~sf-slt.dat");
            FileReading.WriteSltDat(path);
            FileReading.ReadFileFromSltDat(path);

            Assert.True(FileReading.FileReadingSuccess);
            Assert.Equal(written, FileReading.tagFTNList.Select(Fields).ToList());
        }

        [Fact]
        public void MissingOrMalformedFileIsNoSuccess()
        {
            string missing = Path.Combine(tempFolder, "missing.dat");
            string malformed = Path.Combine(tempFolder, "malformed.dat");
            // A plausible first line followed by a bad one checks that a file which is only partly
            // readable still counts as a failure.
            File.WriteAllText(malformed, "1\tAnimation\nnot a record\n");

            foreach (string path in new[] { missing, malformed })
            {
                // The good file is read first so that FileReadingSuccess is true beforehand; the
                // assert then shows that the failed read set it back to false.
                FileReading.ReadFileFromCltDat(Path.Combine(exeFolder, "sf-clt.dat"));
                FileReading.ReadFileFromCltDat(path);
                Assert.False(FileReading.FileReadingSuccess);

                FileReading.ReadFileFromSltDat(Path.Combine(exeFolder, "sf-slt.dat"));
                FileReading.ReadFileFromSltDat(path);
                Assert.False(FileReading.FileReadingSuccess);
                // A failed type read leaves the list empty; it does not keep the shipped list
                // loaded just before.
                Assert.Empty(FileReading.tagFTNList);
            }
        }

        [Fact]
        public void SelectedFileGivesExtensionSizeAndFirstBytesAsHexText()
        {
            // The extension is upper case on disk, and the expected ".jpg" shows that it comes
            // back lower-cased.
            string path = Path.Combine(tempFolder, "Sample.JPG");
            byte[] content = { 0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x10, 0x4A, 0x46, 0x49, 0x46, 0x00, 0x01, 0x01, 0x00, 0x48, 0x00 };
            File.WriteAllBytes(path, content);

            tagFTN node = FileReading.ReadSelectedFile(path);

            Assert.Equal(".jpg", node.m_szExtension);
            Assert.Equal(4, node.m_NfBytesFileExtension);
            // The size is the 16 bytes written above.
            Assert.Equal(16UL, node.m_ullFileSize_DFL);
            Assert.Equal(0, node.m_nSigOffset);
            // Twelve bytes give 24 characters, within the 25 the signature box takes.
            Assert.Equal("FFD8FFE000104A4649460001", Encoding.ASCII.GetString(node.m_FileSign));
            // 24 is 12 bytes times two hex digits. The last four of the 16 bytes are not part of
            // the signature.
            Assert.Equal(24, node.m_NfBytesFileSign);
        }
    }
}
