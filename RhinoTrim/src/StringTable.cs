// The code's hidden strings. Their text is not decoded here: each id is returned as its digits,
// so keys stay distinct and the code runs.
internal static class StringTable
{
	public static string Get(int id) => id.ToString(System.Globalization.CultureInfo.InvariantCulture);

	public static string gyy(int id) => Get(id);

	public static string GetString(int id) => Get(id);

	public static string GetStringFromResource(int id) => Get(id);
}
