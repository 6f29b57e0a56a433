/*
 * Fills global startup state while the splash window is being built: the default extension list,
 * paths derived from the executable and AppData folders, the contents of the two .dat files, and
 * the review text to display. Review texts rotate across launches. Temp.txt holds a queue of keys
 * from Reviewfile.txt, each start shows the text of the first usable key and rewrites the queue
 * without it, and an emptied queue is deleted so the next start rebuilds it from every key.
 */
using DalvoVel.Dialogs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace DalvoVel
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window
    {
        string reviewFolder;

        public SplashScreen()
        {
            InitializeComponent();
            Defaultfiletypeadd();
            SltDataRead();
            // AppdataPath must run before ReviewReadng, which builds its queue path from
            // reviewFolder. SltDataRead creates that folder first.
            AppdataPath();
            ReviewReadng();
        }

       
        /// <summary>
        /// Each entry is an extension written with its leading dot and in lower case.
        /// </summary>
        public void Defaultfiletypeadd()
        {
            Global.FileTypeDefault.Add(".arj");
            Global.FileTypeDefault.Add(".mdb");
            Global.FileTypeDefault.Add(".dbf");
            Global.FileTypeDefault.Add(".mpg");
            Global.FileTypeDefault.Add(".mrw");
            Global.FileTypeDefault.Add(".arw");
            Global.FileTypeDefault.Add(".doc");
            Global.FileTypeDefault.Add(".m3d");
            Global.FileTypeDefault.Add(".sr2");
            Global.FileTypeDefault.Add(".bmp");
            Global.FileTypeDefault.Add(".mid");
            Global.FileTypeDefault.Add(".pst");
            Global.FileTypeDefault.Add(".x3f");
            Global.FileTypeDefault.Add(".midi");
            Global.FileTypeDefault.Add(".orf");
            Global.FileTypeDefault.Add(".ram");
            Global.FileTypeDefault.Add(".zip");
            Global.FileTypeDefault.Add(".amr");
            Global.FileTypeDefault.Add(".mny");
            Global.FileTypeDefault.Add(".pdf");
            Global.FileTypeDefault.Add(".pef");
            Global.FileTypeDefault.Add(".7z");
            Global.FileTypeDefault.Add(".asf");
            Global.FileTypeDefault.Add(".nef");
            Global.FileTypeDefault.Add(".gif");
            Global.FileTypeDefault.Add(".wmv");
            Global.FileTypeDefault.Add(".nrw");
            Global.FileTypeDefault.Add(".wma");
            Global.FileTypeDefault.Add(".jpg");
            Global.FileTypeDefault.Add(".avi");
            Global.FileTypeDefault.Add(".k2g");
            Global.FileTypeDefault.Add(".kdc");
            Global.FileTypeDefault.Add(".mov");
            Global.FileTypeDefault.Add(".cr2");
            Global.FileTypeDefault.Add(".xls");
            Global.FileTypeDefault.Add(".crw");
            Global.FileTypeDefault.Add(".docx");
            Global.FileTypeDefault.Add(".qt");
            Global.FileTypeDefault.Add(".xlsx");
            Global.FileTypeDefault.Add(".mp3");
            Global.FileTypeDefault.Add(".pptx");
            Global.FileTypeDefault.Add(".raf");
            Global.FileTypeDefault.Add(".dcr");
            Global.FileTypeDefault.Add(".dng");
            Global.FileTypeDefault.Add(".mp4");
            Global.FileTypeDefault.Add(".psd");
            Global.FileTypeDefault.Add(".raw");
            Global.FileTypeDefault.Add(".rm");
            Global.FileTypeDefault.Add(".ra");
            Global.FileTypeDefault.Add(".srf");
            Global.FileTypeDefault.Add(".wav");
            Global.FileTypeDefault.Add(".m4a");
            Global.FileTypeDefault.Add(".ppt");
            Global.FileTypeDefault.Add(".jpeg");
            Global.FileTypeDefault.Add(".m4b");
            Global.FileTypeDefault.Add(".m4v");
            Global.FileTypeDefault.Add(".3gp");
            Global.FileTypeDefault.Add(".aiff");
            Global.FileTypeDefault.Add(".divx");
            Global.FileTypeDefault.Add(".xvid");
            Global.FileTypeDefault.Add(".cr3");
        }

        public void AppdataPath()
        {
            // The same LANVAREL folder that SltDataRead creates, with a trailing backslash so file
            // names can be appended directly.
            reviewFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\RennoVo\\LANVAREL\\";
        }

        public void SltDataRead()
        {
            // Combining the assembly file path with "../" and normalizing it drops the file name
            // and keeps a trailing separator. For example, C:\App\prog.exe gives C:\App\, so
            // "sf-clt.dat" can be appended.
            Global.filePathNearExe = Path.GetFullPath(Path.Combine(Assembly.GetExecutingAssembly().Location, @"../"));
            Global.cltPath = Global.filePathNearExe + "sf-clt.dat";
            Global.sltPath = Global.filePathNearExe + "sf-slt.dat";
            Global.appdataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string CommonFolder = Global.appdataPath + "\\RennoVo";
            string AppFolder = CommonFolder + "\\LANVAREL\\";

            // After this block both RennoVo and RennoVo\LANVAREL exist under AppData.
            if (!System.IO.Directory.Exists(CommonFolder))
            {
                System.IO.Directory.CreateDirectory(CommonFolder);
                System.IO.Directory.CreateDirectory(AppFolder);
            }
            else
            {
                if (!System.IO.Directory.Exists(AppFolder))
                {
                    System.IO.Directory.CreateDirectory(AppFolder);
                }
            }
            // From here Global.appdataPath names the LANVAREL subfolder rather than the bare
            // AppData folder.
            Global.appdataPath = Global.appdataPath + "\\RennoVo\\LANVAREL\\";
            Global.sltWritePath = Global.appdataPath + "~sf-slt.dat";
            FileReading.ReadFileFromCltDat(Global.cltPath);
            // The per-user copy ~sf-slt.dat is preferred. If it is missing or FileReadingSuccess
            // is false after reading it, the copy next to the executable is read and written back
            // as a fresh per-user copy. AppDataSlt records which source was used.
            if (File.Exists(Global.sltWritePath))
            {
                Global.AppDataSlt = true;
                FileReading.ReadFileFromSltDat(Global.sltWritePath);
                if (!FileReading.FileReadingSuccess)
                {
                    Global.AppDataSlt = false;
                    FileReading.ReadFileFromSltDat(Global.sltPath);
                    FileReading.WriteSltDat(Global.sltWritePath);
                }
            }
            else
            {
                Global.AppDataSlt = false;
                FileReading.ReadFileFromSltDat(Global.sltPath);
                FileReading.WriteSltDat(Global.sltWritePath);
            }
            // Created only after both .dat files have been read.
            Global.settingsWindow = new Settings();
        }

        public void ReviewReadng()
        {
            try
            {
                Dictionary<string, string> Lib = new Dictionary<string, string>();
                List<string> newParagraphAfterRemove = new List<string>();
                string App_Path = Path.GetFullPath(Path.Combine(Assembly.GetExecutingAssembly().Location, @"../"));
                string path = App_Path + "Reviewfile.txt";
                string path2 = reviewFolder + @"Temp.txt";

                string[] lines = File.ReadAllLines(path);
                foreach (var line in lines)
                {
                    // Splits on every '=', and only the first two parts are used. "a=b=c" gives
                    // key "a" and text "b". A line without '=', such as a blank one, is skipped.
                    var Splitter = line.Split(new[] { '=' });
                    if (Splitter.Length < 2) continue;
                    // A repeated key makes Add throw, which ends the method through the catch with
                    // no review shown.
                    Lib.Add(Splitter[0], Splitter[1]);
                }
                // A missing queue is rebuilt with every key in file order.
                if (!File.Exists(path2))
                {
                    using (StreamWriter wr = File.CreateText(path2))
                    {
                        foreach (var temp in Lib)
                        {
                            wr.WriteLine(temp.Key);
                        }
                    }
                }
                string[] lines2 = File.ReadAllLines(path2);
                int istrue = 0;
                // Example: a queue of "a", "b" and "c", all with text, shows a's text and leaves
                // "b" and "c". Later starts show b and then c, and after c the queue is empty and
                // gets deleted.
                foreach (var newpara in lines2)
                {
                    // A queued key with empty text, or no longer in Reviewfile.txt, can never be
                    // shown, so it is dropped from the queue.
                    if (!Lib.ContainsKey(newpara) || Lib[newpara].Length == 0) continue;
                    // istrue lets only the first usable key be shown, and every later key is kept
                    // for future starts.
                    if (Lib[newpara].Length > 0 && istrue == 0)
                    {
                        ReviewBlock.Text = Lib[newpara];
                        istrue++;
                    }
                    else
                    {
                        newParagraphAfterRemove.Add(newpara);
                    }
                }
                if (newParagraphAfterRemove.Count() == 0)
                {
                    File.Delete(path2);
                }
                if (newParagraphAfterRemove.Count() != 0)
                {
                    // Overwrites the queue, since append is false, so the key just shown is
                    // removed.
                    using (StreamWriter wr = new StreamWriter(path2, false))
                    {
                        foreach (var temp in newParagraphAfterRemove)
                        {
                            wr.WriteLine(temp);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
