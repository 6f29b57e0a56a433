using System.Globalization;
using System.Threading;
using Xunit;

namespace DalvoVel.Tests
{
    /// <summary>
    /// Scan.SizeSuffix writes the sizes of the drive list and the result columns.
    /// </summary>
    public class ScanTests
    {
        [Fact]
        public void SizeSuffixUsesUnitsOf1024AndMovesUpBeforeReaching1000()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.Equal("512.0 Bytes", Scan.SizeSuffix(512));
            Assert.Equal("1.5 KB", Scan.SizeSuffix(1536));
            Assert.Equal("5.00 MB", Scan.SizeSuffix(5 * 1024 * 1024, 2));
            // 1048000 bytes is 1023.4 KB, which would show four digits, so it moves up to MB.
            Assert.Equal("1.0 MB", Scan.SizeSuffix(1048000));
            Assert.Equal("0.0 bytes", Scan.SizeSuffix(0));
            Assert.Equal("-1.5 KB", Scan.SizeSuffix(-1536));
            Assert.Throws<System.ArgumentOutOfRangeException>(() => Scan.SizeSuffix(1, -1));
        }
    }
}
