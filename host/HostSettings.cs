using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

/// <summary>
/// The values Unity's inspector would hold: settings.json next to the program, each key
/// overridable by the environment variable GAME_KEY (the key upper-cased).
/// </summary>
public static class HostSettings
{
    public static Dictionary<string, string> Read()
    {
        var values = new Dictionary<string, string>();
        string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.json"));
        using (JsonDocument doc = JsonDocument.Parse(json))
        {
            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
            {
                string env = Environment.GetEnvironmentVariable("GAME_" + p.Name.ToUpperInvariant());
                values[p.Name] = env ?? p.Value.ToString();
            }
        }
        return values;
    }
}
