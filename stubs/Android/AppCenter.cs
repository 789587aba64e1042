// Stand-in for the Microsoft.AppCenter.Analytics package: the app imports its namespace (LocationDetailFragment)
// but calls nothing of it, so the stand-in holds the package's entry class with no members.
namespace Microsoft.AppCenter.Analytics
{
	public static class Analytics { }
}
