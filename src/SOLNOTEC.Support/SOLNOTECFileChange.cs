/*
 * Lists the kinds of file change, numbered 0 to 3 in order.
 */
namespace SOLNOTEC.Support
{
	public enum SOLNOTECFileChange : int
	{
    Created,
    Changed,
    Deleted,
    Renamed
	}
}
