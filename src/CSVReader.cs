using System.Collections.Generic;
using System.Text;

/// <summary>
/// Reads CSV text: cells split on commas, a quoted cell may hold commas, line breaks and "" for a
/// quote.
/// </summary>
public class CSVReader
{
    /// <summary>
    /// Splits the text into rows of cells. Blank lines are skipped.
    /// </summary>
    public List<List<string>> readcsvEasy(string csvtext)
    {
        List<List<string>> rows = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;
        string text = csvtext.TrimStart('\uFEFF');
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c != '"')
                    cell.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"')
                    cell.Append(text[++i]);
                else
                    quoted = false;
            }
            else if (c == '"')
                quoted = true;
            else if (c == ',')
            {
                row.Add(cell.ToString());
                cell.Clear();
            }
            else if (c == '\n' || c == '\r')
            {
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                EndRow(rows, ref row, cell);
            }
            else
                cell.Append(c);
        }
        EndRow(rows, ref row, cell);
        return rows;
    }

    private static void EndRow(List<List<string>> rows, ref List<string> row, StringBuilder cell)
    {
        row.Add(cell.ToString());
        cell.Clear();
        if (row.Count > 1 || row[0].Length > 0)
            rows.Add(row);
        row = new List<string>();
    }

    /// <summary>
    /// Takes the first row as the keys and gives one dictionary per later row; a short row gives
    /// "" for the missing cells.
    /// </summary>
    public static List<Dictionary<string, string>> getStandard(List<List<string>> lines)
    {
        if (lines == null || lines.Count == 0)
            return null;
        List<string> keys = lines[0];
        List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();
        for (int r = 1; r < lines.Count; r++)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            for (int k = 0; k < keys.Count; k++)
                data[keys[k].Trim()] = k < lines[r].Count ? lines[r][k] : "";
            result.Add(data);
        }
        return result;
    }
}
