using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using static DalvoVel.FileReading;
using System.IO;
using System.Windows.Media;
using System.Windows.Threading;
using System.ComponentModel;
using Microsoft.Win32;
using WpfAnimatedGif;
using static DalvoVel.Activation;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Data;


namespace DalvoVel.Dialogs
{
    public partial class AddFileType
    {
        public string filesignature, fileExtension, fileOffset, fileSizedescription, catagory;
        public AddFileType()
        {
            InitializeComponent();

            BrushConverter bc = new BrushConverter();
            OK.Background = (Brush)bc.ConvertFrom("#8E8E8E");
            OK.IsEnabled = false;
            ComboboxAdding();
        }

        /// <summary>
        /// Adding category in combobox using dictionary.
        /// </summary>
        public void ComboboxAdding()
        {
            foreach (var Components in Catagories)
            {
                Category.Items.Add(Components.Value);
            }
            // Items follow the enumeration order of Catagories, and index 1 preselects the second
            // entry. The stored category is this position plus one, so the order must match the
            // category numbering.
            Category.SelectedIndex = 1;
        }
        /// <summary>
        /// Closing adding file type window
        /// </summary>
        private void close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Enabling or disabling OK button by filling all elements in Add type
        /// </summary>
        private void Field_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox.Name == "FileSiganture")
            {
                // PreviewTextInput fires before the character is inserted, so AllDataFilled sees
                // the old text here, and the KeyUp handler re-checks afterwards. The class 0-F is
                // the character range from '0' to 'F': digits, upper-case A-F and the symbols
                // between them pass, while lower-case letters are rejected.
                var regex = new Regex("[^0-F]+"); //regex that matches disallowed text
                e.Handled = regex.IsMatch(e.Text);
                textBox.MaxLength = 25;
                AllDataFilled();
            }
            else if (textBox.Name == "FileExtension")
            {
                textBox.MaxLength = 10;
                AllDataFilled();
            }
            else if (textBox.Name == "FileOffset")
            {
                var regex = new Regex("[^0-9]+"); //regex that matches disallowed text
                e.Handled = regex.IsMatch(e.Text);
                // Three digits cap the offset at 999.
                textBox.MaxLength = 3;
                AllDataFilled();
            }
            else if (textBox.Name == "Category")
            {
                AllDataFilled();
            }
            else if (textBox.Name == "FileSize")
            {
                var regex = new Regex("[^0-9]+"); //regex that matches disallowed text
                e.Handled = regex.IsMatch(e.Text);
              
                AllDataFilled();
            }
            else if (textBox.Name == "Description")
            {
                AllDataFilled();
            }
        }

        public void AllDataFilled()
        {
            var bc = new BrushConverter();
            // Category is not checked because a selection is always present.
            if((FileSiganture.Text!="") && (FileExtension.Text!="") && (FileOffset.Text!="") && (FileSize.Text!="") &&(Description.Text!=""))
            {
                OK.Background = (Brush)bc.ConvertFrom("#0098FD");
                OK.IsEnabled = true;
            }
            else
            {
                OK.Background = (Brush)bc.ConvertFrom("#8E8E8E");
                OK.IsEnabled = false;
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            AddFileTypeFromFields();
        }

        /// <summary>
        /// File structure creation using all datas from WinForm
        /// </summary>
        public void AddFileTypeFromFields()
        {
            // The digit filter does not see pasted text, so an offset or size that is not a
            // number (or too large) leaves the dialog open with nothing added.
            if (!int.TryParse(FileOffset.Text, out int nSigOffset) || !ulong.TryParse(FileSize.Text, out ulong ullFileSize))
                return;
            tagFTN fileTypeNode = default(tagFTN);
            fileTypeNode.m_NfBytesFileExtension = FileExtension.Text.Length; //fileExtension length
            fileTypeNode.m_szExtension = FileExtension.Text; //fileExtension
            fileTypeNode.m_NfBytesFileSign = FileSiganture.Text.Length; //file signature length
            // Each typed character becomes one ASCII byte, so the byte count equals the text
            // length. For example, "AB12" gives 4 bytes of the characters themselves, not 2
            // decoded bytes.
            fileTypeNode.m_FileSign = Encoding.ASCII.GetBytes(FileSiganture.Text); //FileSiganture Hex coordination value
            fileTypeNode.m_nSigOffset = nSigOffset; //Fileoffset
            fileTypeNode.m_nCategory = Category.SelectedIndex+1; //Category
            fileTypeNode.m_ullFileSize_DFL = ullFileSize; // fileSize
            fileTypeNode.m_NfBytesFileDescription = Description.Text.Length; //Description length
            fileTypeNode.m_szFileTypeDescription = Description.Text; //Description
            fileTypeNode.m_bIsUserType = 1; //its always 1
            fileTypeNode.m_blFallsInCat = 1;
            fileTypeNode.m_bIsSelected = 1; //Its first kept as selected no use in work
            fileTypeNode.m_dwScanner = 0;
            // Sno is one above the highest stored one, so it stays unique after a type is deleted.
            fileTypeNode.Sno = tagFTNList.Select(t => t.Sno).DefaultIfEmpty(-1).Max() + 1;  //Serial number while storing file type structure in list
             tagFTNList.Add(fileTypeNode); //storing type structure in list
            // The order matters: the list is updated, then the file is written, and then the
            // settings page is rebuilt from the list.
            FileReading.WriteSltDat(Global.sltWritePath); //sp file update by current working tagFTNList

            Global.settingsWindow.SignatureAdding(); // Adding sp signatures on settings page
            this.Close(); // Closing window after adding
        }

        private void Field_KeyUp(object sender, KeyEventArgs e)
        {
            AllDataFilled();
        }

        /// <summary>
        /// browsing file type from windows explorer.
        /// </summary>
       public string SelectedFilePath;

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog f = new System.Windows.Forms.OpenFileDialog();
            f.ShowDialog();
            SelectedFilePath = f.FileName;
            // Cancelling the dialog leaves FileName empty, so nothing is read.
            if (SelectedFilePath != "")
            {
                SelectedFileReading(SelectedFilePath);
            }
        }

        public void SelectedFileReading(string TemPath)
        {
            tagFTN fileTypeNode = FileReading.ReadSelectedFile(TemPath);
            // This reverses the ASCII encoding used when saving, giving one character per byte.
            FileSiganture.Text = Encoding.ASCII.GetString(fileTypeNode.m_FileSign);
            FileExtension.Text = fileTypeNode.m_szExtension;
            FileOffset.Text = fileTypeNode.m_nSigOffset.ToString();
            FileSize.Text = fileTypeNode.m_ullFileSize_DFL.ToString();
            Description.Text = fileTypeNode.m_szFileTypeDescription;
            // Text set in code raises no key events, so the OK button state is recalculated here.
            AllDataFilled();
        }

        /// <summary>
        /// Drap and drop feature
        /// </summary>
        private void DragStack_Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                string[] droppedFilePaths = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
                // Only the first dropped file is read.
                if(droppedFilePaths[0]!="")
                {                     
                    SelectedFileReading(droppedFilePaths[0]);
                }                
            }
        }
    }
}
