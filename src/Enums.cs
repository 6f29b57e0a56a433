namespace DalvoVel
{
    /// <summary>
    /// Status of a node in bStatus: files are 0 and 1, folders 2 and 3. The not-allocated ones
    /// (0 and 2) are the deleted entries, listed under "Deleted Files".
    /// </summary>
    public enum DriverStatus
    {
        NotAllocated = 0,
        Allocated = 1,
        NotAllocatedDeleted = 2,
        AllocatedDeleted = 3
    }

    /// <summary>
    /// Which scan a node came from, stored in identity/Identity.
    /// </summary>
    public enum WTypes
    {
        QuickScan = 1
    }

    /// <summary>
    /// The two file statuses of bStatus: 0 deleted, 1 existing.
    /// </summary>
    public enum NodeType
    {
        Deleted = 0,
        Ok = 1
    }
}
