using System;
using System.Text;


public static class PathUtil
{
    /// <summary>
    ///     Generates a concatenated string of path and params.
    /// </summary>
    /// <param name="path">Path that params are going to attach.</param>
    /// <param name="query">Key and Pair pattern argument list.</param>
    /// <returns>String object of generated path with params.</returns>
    public static string GetPathWithParams(string path, params object[] query)
    {
        // query must hold key/value pairs, so an odd count throws before anything else runs.
        if (query != null && (query.Length & 1) == 1)
        {
            throw new ArgumentException("malformed argument list", "query");
        }

        if (query == null || query.Length == 0)
        {
            return path;
        }

        var builder = new StringBuilder(path + "?");

        for (int i = 0; i < query.Length; i += 2)
        {
            // Pairs with a null value are dropped. Keys and values are not URL-encoded.
            if (query[i + 1] != null)
            {
                builder.Append(string.Format("{0}&", string.Join("=", new[] {query[i].ToString(), query[i + 1].ToString()})));
            }
        }

        // Trims the trailing "&". ("w", "a", 1, "b", null) gives "w?a=1". If every value is null,
        // the "?" is trimmed instead, leaving "w".
        return builder.ToString(0, builder.Length - 1);
    }
}
