/// <summary>
/// Lets IsNullOrEmpty be called as an extension method on strings.
/// </summary>
public static class StringExtensions {
    public static bool IsNullOrEmpty(this string s) {
        return string.IsNullOrEmpty (s);
    }
}
