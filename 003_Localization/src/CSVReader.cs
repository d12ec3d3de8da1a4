/*
 * Parses comma-separated text into a jagged array with one row per input line, from a TextAsset, a
 * file path or a line array. Every overload ends in the line-array version, which splits each line
 * with one regex and then unquotes the fields.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

public class CSVReader
{
    /// <summary>
    /// Each match begins at the line start or just after a comma and is either a quoted run with
    /// doubled quotes allowed or a comma-free run, so "a,,b" gives three fields, the middle one
    /// empty.
    /// </summary>
    private const string CSV_REGEX = "(?<=^|,)(\"(?:[^\"]|\"\")*\"|[^,]*)";

    private static string[] SafeReadAllLines(string path)
    {
        // The share flags let the file open even while another process holds it open for writing.
        using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write))
            using (var streamReader = new StreamReader(fileStream))
            {
                var result = new List<string>();
                while (!streamReader.EndOfStream)
                {
                    result.Add(streamReader.ReadLine());
                }

                return result.ToArray();
            }
    }

    /// <summary>
    /// Splitting on '\n' alone leaves a trailing '\r' on each CRLF line, inside that row's last
    /// field.
    /// </summary>
    public static string[][] ReadFile(TextAsset asset) { return ReadFile(asset.text.Split('\n')); }

    public static string[][] ReadFile(string[] lines)
    {
        var result = new string[lines.Length][];
        var reg    = new Regex(CSV_REGEX);
        for (var lineIndex = 0; lineIndex < lines.Length; lineIndex++)
        {
            //Get the matches if any
            var matches = reg.Matches(lines[lineIndex]);
            var fieldCount = matches.Count;
            result[lineIndex] = new string[fieldCount];
            //Split the matches
            for (var field = 0; field < fieldCount; field++)
            {
                var match = matches[field];
                result[lineIndex][field] = match.Value;
            }

            for (var field = 0; field < result[lineIndex].Length; field++)
            {
                var text = result[lineIndex][field];
                // The key column, field 0, is left as is, so only values get the two characters \n
                // turned into a line break.
                if (field > 0)
                {
                    text = text.Replace("\\n", "\n"); //Transform \n on break lines
                }

                // A quoted field loses its outer quotes and each doubled quote inside it
                // becomes one quote.
                if (text.Length >= 2 && text[0] == '\"' && text[text.Length - 1] == '\"')
                {
                    text = text.Substring(1, text.Length - 2).Replace("\"\"", "\"");
                }
                result[lineIndex][field] = text;
            }
        }

        return result;
    }

    public static string[][] ReadFile(string path) { return ReadFile(SafeReadAllLines(path)); }
}
