/*
 * A plain bindable record for one row of the drive list. DriveListDataTemplateSelector reads only
 * Heading to choose the row's layout; the other properties hold display values.
 */
namespace DalvoVel
{
    public class Drives
    {
        public string DriveName { get; set; }
        public string Name { get; set; }
        public string Heading { get; set; }
        public System.Windows.Media.Imaging.BitmapImage Cover { get; set; }
        public string Drivetype { get; set; }
        public string Drivespace { get; set; }
        public int progressvalue { get; set; }
        public string ProgressColor { get; set; }
        public string Oslabel { get; set; }
        public string Time { get; set; }
        public string FullPath { get; set; }
    }
}
