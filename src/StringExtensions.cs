using System.Text.RegularExpressions;

public static class StringExtensions
{
    /// <summary>
    /// "LevelStarted" becomes "Level Started".
    /// </summary>
    public static string SplitCamelCase(this string text)
    {
        return Regex.Replace(text, "(?<=[a-z])(?=[A-Z])", " ");
    }
}
