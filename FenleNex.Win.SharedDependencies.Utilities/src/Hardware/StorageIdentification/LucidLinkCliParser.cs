/*
 * Turns command-line output into LucidLinkInstance records by trying three formats in turn: JSON,
 * a table with a header row, and blank-line-separated key/value blocks. Parse returns the first
 * result that is not empty, so a later format runs only when every earlier one produced nothing.
 * The JSON and key/value paths both build a case-insensitive dictionary, map it through
 * FromValues, and keep the record only if LooksLikeInstance accepts it. Table rows are built
 * directly and skip that check.
 */
using System.Text.Json;
using System.Text.RegularExpressions;

namespace FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification
{
    internal static partial class LucidLinkCliParser
    {
        public static IReadOnlyList<LucidLinkInstance> Parse(string jsonOutput)
        {
            if (string.IsNullOrWhiteSpace(jsonOutput))
            {
                return [];
            }

            // Text that is not JSON, such as a table, makes the parse fail and yields an empty
            // list. Valid JSON that holds no matching object also yields an empty list, so both
            // cases fall through to the next format.
            var jsonRecords = TryParseJson(jsonOutput);

            if (jsonRecords.Count > 0)
            {
                return jsonRecords;
            }

            var lucidListRecords = TryParseLucidListTable(jsonOutput);

            if (lucidListRecords.Count > 0)
            {
                return lucidListRecords;
            }

            return ParseKeyValueRecords(jsonOutput);
        }

        private static List<LucidLinkInstance> TryParseJson(string jsonOutput)
        {
            try
            {
                using var document = JsonDocument.Parse(jsonOutput);

                var records = new List<LucidLinkInstance>();

                CollectJsonObjects(document.RootElement, records);

                return records;
            }
            catch (JsonException)
            {
                return [];
            }
            catch (ArgumentException)
            {
                return [];
            }
        }

        private static void CollectJsonObjects(
             JsonElement element,
             List<LucidLinkInstance> records)
        {
            if (element.ValueKind == JsonValueKind.Array)
            {
                foreach (var child in element.EnumerateArray())
                {
                    CollectJsonObjects(child, records);
                }

                return;
            }

            if (element.ValueKind == JsonValueKind.Object)
            {
                var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

                foreach (var property in element.EnumerateObject())
                {
                    // Nested arrays and objects are searched for records of their own and are left
                    // out of this object's values. Child records are therefore added before their
                    // parent's record.
                    if (property.Value.ValueKind is JsonValueKind.Array or JsonValueKind.Object)
                    {
                        CollectJsonObjects(property.Value, records);
                        continue;
                    }

                    // Keys are matched regardless of case, so duplicate names differing only in
                    // case keep the last value.
                    values[property.Name] = JsonScalar(property.Value);
                }

                var record = FromValues(values);

                if (LooksLikeInstance(record))
                {
                    records.Add(record);
                }
            }
        }

        private static string JsonScalar(JsonElement element)
        {
            return element.ValueKind switch
            {
                JsonValueKind.String => element.GetString() ?? string.Empty,
                JsonValueKind.Number or JsonValueKind.True or JsonValueKind.False => element.ToString(),
                _ => string.Empty
            };
        }

        private static IReadOnlyList<LucidLinkInstance> ParseKeyValueRecords(string output)
        {
            var records = new List<LucidLinkInstance>();

            var current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (var rawLine in output.Split('\n'))
            {
                var line = rawLine.Trim();

                if (string.IsNullOrWhiteSpace(line))
                {
                    // A blank line ends a block. AddRecord must run before Clear, and AddRecord
                    // ignores runs of several blank lines because the dictionary is then empty.
                    AddRecord(records, current);
                    current.Clear();
                    continue;
                }

                // The key stops at the first ':' or '=', so the value may contain more colons. For
                // example, "Mount Point: C:\Lucid" gives key "Mount Point" and value "C:\Lucid".
                var match = Regex.Match(
                     line,
                     @"^\s*(?<key>[^:=]+?)\s*[:=]\s*(?<value>.*?)\s*$");

                // Lines with no separator, such as titles or notes, are skipped without ending the
                // current block.
                if (!match.Success)
                {
                    continue;
                }

                current[match.Groups["key"].Value.Trim()] = match.Groups["value"].Value.Trim();
            }

            // This flushes the last block when the output does not end with a blank line.
            AddRecord(records, current);

            return records;
        }

        private static void AddRecord(
             List<LucidLinkInstance> records,
             Dictionary<string, string> values)
        {
            if (values.Count == 0)
            {
                return;
            }

            var record = FromValues(values);

            if (LooksLikeInstance(record))
            {
                records.Add(record);
            }
        }

        private static List<LucidLinkInstance> TryParseLucidListTable(string output)
        {
            var records = new List<LucidLinkInstance>();

            var lines = output
                 .Split('\n')
                 .Select(line => line.TrimEnd('\r'))
                 .ToArray();

            // The header is the first line that names both "Mount Point" and "Filespace". Only
            // lines after it are read as rows.
            var headerIndex = Array.FindIndex(
                 lines,
                 line => line.Contains("Mount Point", StringComparison.OrdinalIgnoreCase) &&
                         line.Contains("Filespace", StringComparison.OrdinalIgnoreCase));

            if (headerIndex < 0)
            {
                return records;
            }

            for (var index = headerIndex + 1; index < lines.Length; index++)
            {
                var line = lines[index].Trim();

                if (line.Length == 0)
                {
                    continue;
                }

                // Dashed separator lines under the header are skipped.
                if (line.StartsWith("-", StringComparison.Ordinal))
                {
                    continue;
                }

                // Columns are split on tabs or runs of two or more spaces, so a cell holding a
                // single space, such as a path "My Drive", stays one column.
                var columns = Regex
                     .Split(line, @"\t|\s{2,}")
                     .Where(column => !string.IsNullOrWhiteSpace(column))
                     .ToArray();

                // Rows with a single cell are skipped. In a row like "L:\  my-fs", the first cell
                // goes to the ninth constructor argument and the second to the fourth.
                if (columns.Length < 2)
                {
                    continue;
                }

                records.Add(new LucidLinkInstance(
                     null,
                     null,
                     null,
                     columns[1].Trim(),
                     null,
                     null,
                     null,
                     null,
                     columns[0].Trim(),
                     null));
            }

            return records;
        }

        private static string? FirstValue(
             Dictionary<string, string> values,
             params string[] keys)
        {
            // Entries are checked in the dictionary's own order, not in the order of keys. Each
            // stored key passes through NormalizeKey before it is compared without regard to case.
            foreach (var pair in values)
            {
                var key = NormalizeKey(pair.Key);

                if (!keys.Contains(key, StringComparer.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (string.IsNullOrWhiteSpace(pair.Value))
                {
                    continue;
                }

                // The first non-blank match is returned with whitespace and surrounding double
                // quotes removed, so "\"abc\"" becomes abc.
                return pair.Value.Trim().Trim('"');
            }

            return null;
        }

        private static bool LooksLikeInstance(LucidLinkInstance record)
        {
            // A record is kept when any one of these four identifiers is non-blank.
            return !string.IsNullOrWhiteSpace(record.MountPath) ||
                   !string.IsNullOrWhiteSpace(record.FilespaceId) ||
                   !string.IsNullOrWhiteSpace(record.Fsuid) ||
                   !string.IsNullOrWhiteSpace(record.InstanceId);
        }
    }
}
