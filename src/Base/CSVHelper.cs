/*
 * Parses CSV text into rows of string fields. It reads either a path under
 * Utility.AppDataScriptUrl, with the result cached per relative path, or any full path without
 * caching. A missing file logs an error and returns a new empty list that is not cached, so a
 * later call checks the disk again. Parse makes a single pass over the characters, tracking quote
 * state, and EndRow decides whether a line produced a row and resets the field buffer.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Base
{
    //CSV: 逗号分隔, 字段可加双引号(引号内""表示"), 行以\n或\r\n结束, 空行跳过
    public static class CSVHelper
    {
        private static Dictionary<string, List<List<string>>> _cache = new Dictionary<string, List<List<string>>>();

        //读取Utility.AppDataScriptUrl下的文件, 结果缓存
        public static List<List<string>> ReadCSVCache(string relativePath)
        {
            List<List<string>> content;
            if (_cache.TryGetValue(relativePath, out content))
            {
                // The same list instance is returned on every hit, so a caller that edits it
                // changes what later callers receive.
                return content;
            }

            string path = Utility.AppDataScriptUrl + relativePath;
            if (!File.Exists(path))
            {
                Debug.LogError("[CSVHelper.ReadCSVCache] not found: " + path);
                return new List<List<string>>();
            }

            content = Parse(File.ReadAllText(path, Encoding.UTF8));
            _cache[relativePath] = content;
            return content;
        }

        public static List<List<string>> ReadCSVFile(string fullPath)
        {
            if (!File.Exists(fullPath))
            {
                Debug.LogError("[CSVHelper.ReadCSVFile] not found: " + fullPath);
                return new List<List<string>>();
            }

            return Parse(File.ReadAllText(fullPath, Encoding.UTF8));
        }

        private static List<List<string>> Parse(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder field = new StringBuilder();
            // inQuotes is true while between quotes; quoted records that the current field opened
            // with a quote and stays set after the closing quote until the field ends.
            bool inQuotes = false;
            bool quoted = false;

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (inQuotes)
                {
                    // Inside quotes every character goes into the field, commas and line breaks
                    // included.
                    if (c != '"')
                    {
                        field.Append(c);
                    }
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        // A doubled quote inside quotes gives one quote and skips the second; e.g.
                        // "a""b" gives a"b.
                        field.Append('"');
                        i++;
                    }
                    else
                    {
                        inQuotes = false;
                    }
                }
                else if (c == '"' && field.Length == 0 && !quoted)
                {
                    // Quoting opens only at the very start of a field not yet quoted; any other
                    // quote is kept as a literal, e.g. ab"c stays ab"c.
                    inQuotes = true;
                    quoted = true;
                }
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                    quoted = false;
                }
                else if (c == '\n' || c == '\r')
                {
                    // A \r\n pair counts as one line end; a lone \r or \n also ends the line.
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }

                    EndRow(rows, ref row, field, quoted);
                    quoted = false;
                }
                else
                {
                    field.Append(c);
                }
            }

            // Flushes the last line, so text without a trailing newline still yields its final
            // row.
            EndRow(rows, ref row, field, quoted);
            return rows;
        }

        private static void EndRow(List<List<string>> rows, ref List<string> row, StringBuilder field, bool quoted)
        {
            // A line with no characters is skipped as blank, but a line of just "" still makes a
            // row with one empty field because quoted is set, and a lone comma makes two empty
            // fields.
            if (row.Count > 0 || field.Length > 0 || quoted)
            {
                row.Add(field.ToString());
                rows.Add(row);
                row = new List<string>();
            }

            field.Clear();
        }
    }
}
