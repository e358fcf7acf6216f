using System.Collections.Generic;
using System.IO;

/// <summary>
/// The game's texts, read once from Texts.txt (key=text lines) beside the game's assembly.
/// </summary>
public static class TextManager {
    public static readonly Dictionary<string, string> translate = Load();

    static Dictionary<string, string> Load() {
        var d = new Dictionary<string, string>();
        foreach (string line in File.ReadAllLines(Path.Combine(Path.GetDirectoryName(typeof(TextManager).Assembly.Location), "Texts.txt"))) {
            int i = line.IndexOf('=');
            if (i > 0)
                d[line.Substring(0, i)] = line.Substring(i + 1);
        }
        return d;
    }
}
