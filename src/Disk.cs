namespace DalvoVel
{
    /// <summary>
    /// A physical disk as WMI reports it. Drivetype is "HDD", "SSD", "USB" or "SD".
    /// </summary>
    public class Disk
    {
        public string Name { get; set; }
        public string DeiviceId { get; set; }
        public string Drivespace { get; set; }
        public string Drivetype { get; set; }
    }
}
