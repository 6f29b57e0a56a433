using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DalvoVel
{
    /// <summary>
    /// One file type the scan can recover: its extension, signature and where the signature sits.
    /// m_FileSign holds the signature as ASCII hex text (one byte per character), as Add File Type
    /// stores it. m_bIsSelected is 1 for selected, 2 for partial and 0 for not selected.
    /// </summary>
    public struct tagFTN
    {
        public int Sno;
        public int m_nCategory;
        public string m_szExtension;
        public int m_NfBytesFileExtension;
        public byte[] m_FileSign;
        public int m_NfBytesFileSign;
        public int m_nSigOffset;
        public ulong m_ullFileSize_DFL;
        public uint m_dwScanner;
        public int m_bIsSelected;
        public int m_blFallsInCat;
        public int m_bIsUserType;
        public int m_NfBytesFileDescription;
        public string m_szFileTypeDescription;
    }

    /// <summary>
    /// Reads and writes the category file (sf-clt.dat) and the file type files (sf-slt.dat and the
    /// per-user ~sf-slt.dat). Both are text, one record a line, fields separated by a tab:
    /// sf-clt.dat: category number, category name.
    /// sf-slt.dat: the fields of tagFTN in declaration order, the signature as its hex text; the
    /// description comes last, so it is the only field that may hold a tab.
    /// Free of Global and WPF, so it can be loaded on its own.
    /// </summary>
    public static class FileReading
    {
        public static List<tagFTN> tagFTNList = new List<tagFTN>();

        /// <summary>
        /// Category number to name, in the order of the file; Add File Type lists them in this order.
        /// </summary>
        public static Dictionary<int, string> Catagories = new Dictionary<int, string>();

        /// <summary>
        /// False after a read of a missing or malformed file, true after a good read.
        /// </summary>
        public static bool FileReadingSuccess;

        /// <summary>
        /// Replaces Catagories with the categories in path.
        /// </summary>
        public static void ReadFileFromCltDat(string path)
        {
            Catagories.Clear();
            FileReadingSuccess = false;
            try
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    string[] fields = line.Split(new[] { '\t' }, 2);
                    Catagories.Add(Convert.ToInt32(fields[0]), fields[1]);
                }
                FileReadingSuccess = true;
            }
            catch (Exception)
            {
                Catagories.Clear();
            }
        }

        /// <summary>
        /// Replaces tagFTNList with the file types in path.
        /// </summary>
        public static void ReadFileFromSltDat(string path)
        {
            tagFTNList.Clear();
            FileReadingSuccess = false;
            try
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    string[] fields = line.Split(new[] { '\t' }, 14);
                    tagFTN fileTypeNode = default(tagFTN);
                    fileTypeNode.Sno = Convert.ToInt32(fields[0]);
                    fileTypeNode.m_nCategory = Convert.ToInt32(fields[1]);
                    fileTypeNode.m_szExtension = fields[2];
                    fileTypeNode.m_NfBytesFileExtension = Convert.ToInt32(fields[3]);
                    fileTypeNode.m_FileSign = Encoding.ASCII.GetBytes(fields[4]);
                    fileTypeNode.m_NfBytesFileSign = Convert.ToInt32(fields[5]);
                    fileTypeNode.m_nSigOffset = Convert.ToInt32(fields[6]);
                    fileTypeNode.m_ullFileSize_DFL = Convert.ToUInt64(fields[7]);
                    fileTypeNode.m_dwScanner = Convert.ToUInt32(fields[8]);
                    fileTypeNode.m_bIsSelected = Convert.ToInt32(fields[9]);
                    fileTypeNode.m_blFallsInCat = Convert.ToInt32(fields[10]);
                    fileTypeNode.m_bIsUserType = Convert.ToInt32(fields[11]);
                    fileTypeNode.m_NfBytesFileDescription = Convert.ToInt32(fields[12]);
                    fileTypeNode.m_szFileTypeDescription = fields[13];
                    tagFTNList.Add(fileTypeNode);
                }
                FileReadingSuccess = true;
            }
            catch (Exception)
            {
                tagFTNList.Clear();
            }
        }

        /// <summary>
        /// Writes tagFTNList to path in the format ReadFileFromSltDat reads.
        /// </summary>
        public static void WriteSltDat(string path)
        {
            List<string> lines = new List<string>();
            foreach (tagFTN fileTypeNode in tagFTNList)
            {
                lines.Add(string.Join("\t", fileTypeNode.Sno, fileTypeNode.m_nCategory, fileTypeNode.m_szExtension,
                    fileTypeNode.m_NfBytesFileExtension, Encoding.ASCII.GetString(fileTypeNode.m_FileSign),
                    fileTypeNode.m_NfBytesFileSign, fileTypeNode.m_nSigOffset, fileTypeNode.m_ullFileSize_DFL,
                    fileTypeNode.m_dwScanner, fileTypeNode.m_bIsSelected, fileTypeNode.m_blFallsInCat,
                    fileTypeNode.m_bIsUserType, fileTypeNode.m_NfBytesFileDescription, fileTypeNode.m_szFileTypeDescription));
            }
            File.WriteAllLines(path, lines);
        }

        /// <summary>
        /// Fills a file type from a sample file: its extension, its first 12 bytes as upper-case hex
        /// text (24 characters, within the 25 the signature box takes), offset 0 and its size. A
        /// file that cannot be read gives empty fields.
        /// </summary>
        public static tagFTN ReadSelectedFile(string path)
        {
            tagFTN fileTypeNode = default(tagFTN);
            fileTypeNode.m_szExtension = "";
            fileTypeNode.m_FileSign = new byte[0];
            fileTypeNode.m_szFileTypeDescription = "";
            try
            {
                byte[] firstBytes = new byte[12];
                int count;
                using (FileStream stream = File.OpenRead(path))
                {
                    count = stream.Read(firstBytes, 0, firstBytes.Length);
                    fileTypeNode.m_ullFileSize_DFL = (ulong)stream.Length;
                }
                string signature = BitConverter.ToString(firstBytes, 0, count).Replace("-", "");
                fileTypeNode.m_FileSign = Encoding.ASCII.GetBytes(signature);
                fileTypeNode.m_NfBytesFileSign = signature.Length;
                fileTypeNode.m_szExtension = Path.GetExtension(path).ToLowerInvariant();
                fileTypeNode.m_NfBytesFileExtension = fileTypeNode.m_szExtension.Length;
            }
            catch (Exception)
            {
            }
            return fileTypeNode;
        }
    }
}
