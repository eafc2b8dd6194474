/// <summary>
/// The multiplayer screen's tamper check: the resources it is given must be there and match what
/// the screen expects.
/// </summary>
public static class ResourcesChecker
{
	public static bool CheckResources(string resources, string expected)
	{
		return !string.IsNullOrEmpty(resources) && resources == expected;
	}
}
