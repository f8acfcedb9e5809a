// Stand-in for the game server's copy of the game's data: the same tables the client ships
// (src/Resources/Csv, copied beside this program), read by column name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Table
    {
        public readonly List<Dictionary<string, string>> Rows = new List<Dictionary<string, string>>();

        /// <summary>Resources/Csv/name.csv beside the program: the header names the columns, cells are split on ';'.</summary>
        public static Table Load(string name)
        {
            Table table = new Table();
            string[] lines = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Csv", name + ".csv")).Replace("\r", string.Empty).Split('\n');
            string[] header = lines[0].Split(';');
            for (int i = 1; i < lines.Length; i++)
            {
                string[] cells = lines[i].Split(';');
                if (cells[0].Length == 0) continue;
                Dictionary<string, string> row = new Dictionary<string, string>();
                for (int c = 0; c < header.Length && c < cells.Length; c++) row[header[c]] = cells[c];
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>The first row whose column holds the value, or null.</summary>
        public Dictionary<string, string> Find(string column, object value)
        {
            foreach (Dictionary<string, string> row in Rows)
                if (row[column] == value.ToString()) return row;
            return null;
        }

        public static int Int(Dictionary<string, string> row, string column) { return int.Parse(row[column]); }

        /// <summary>A cell holding a JSON array ("[1,2]", "[[1,70],[2,30]]").</summary>
        public static JsonArray Array(Dictionary<string, string> row, string column) { return JsonNode.Parse(row[column]).AsArray(); }
    }
}
