/*
 * Options for a line, each given a distinct single-bit value.
 */
namespace com.bratanix
{
    internal enum LineFlags : uint
    {
        OnlyCID=1,
        MonitorDigits=2
    }
}
