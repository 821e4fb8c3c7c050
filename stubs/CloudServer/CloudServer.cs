// Stand-in for the game's web service (the server that 002_BelbeRia talks to), on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Web;
using BelbeRia;

/// <summary>
/// Keeps one player account in memory. There is no website to enter a pair code on, so a device
/// that asks for a code and confirms it joins that account. Requests carry the encrypted
/// "content" form field (BelbeRia.Encryption.instance must be set: in the game's process it is the
/// game's own); replies are plain JSON.
/// </summary>
public class CloudServer
{
    public const int UserId = 1;
    public const string CloudId = "cloud-1";
    public const string Username = "Player";

    public string version = "";
    public string saveCode = "";
    public int cloudTimestamp = 0;
    public Dictionary<string, long> stats = new Dictionary<string, long>();

    Dictionary<string, string> pairCodes = new Dictionary<string, string>();
    int queryCount = 1;
    HttpListener listener = new HttpListener();
    static JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public CloudServer(int port)
    {
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
    }

    public void Start()
    {
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Close();
    }

    void Serve()
    {
        while (true)
        {
            HttpListenerContext c;
            try
            {
                c = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            string reply;
            try
            {
                string body = new StreamReader(c.Request.InputStream).ReadToEnd();
                JsonElement p = JsonDocument.Parse(Encryption.DecryptString(HttpUtility.ParseQueryString(body)["content"])).RootElement;
                reply = Answer(c.Request.Url.AbsolutePath.Trim('/'), p);
            }
            catch (Exception e)
            {
                reply = Reply(0, "error", e.Message);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            c.Response.ContentType = "application/json";
            c.Response.OutputStream.Write(bytes, 0, bytes.Length);
            c.Response.Close();
        }
    }

    string Answer(string service, JsonElement p)
    {
        switch (service)
        {
            case "tg_pair/request_pair_code":
                string code = new System.Random().Next(100000, 1000000).ToString();
                pairCodes[code] = p.GetProperty("device_guid").GetString();
                return Reply(1, "pair_code", code);
            case "tg_authenticate/device":
                string guid;
                if (!pairCodes.TryGetValue(p.GetProperty("pair_code").GetString(), out guid) || guid != p.GetProperty("device_guid").GetString())
                {
                    return Reply(0, "error", "Unknown pair code");
                }
                return Reply(1, "user_id", UserId, "username", Username, "member_level", "", "cloud_id", CloudId, "qr", Query());
            case "tg_userinfo":
                return Reply(1, "username", Username, "friends", new string[0], "avatar_url", "");
            case "tg_cloudsave/load":
                return Reply(1, "version", version, "save_code", saveCode, "cloud_timestamp", cloudTimestamp);
            case "tg_cloudsave/save":
                // The newer version stays unless the save is forced.
                if (p.GetProperty("force_save").GetString() != "1" && saveCode != "" && new Version(p.GetProperty("version").GetString()) < new Version(version))
                {
                    return Reply(0, "error", "The cloud save is newer");
                }
                version = p.GetProperty("version").GetString();
                saveCode = p.GetProperty("save_code").GetString();
                cloudTimestamp = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                return Reply(1, "version", version, "save_code", saveCode, "cloud_timestamp", cloudTimestamp);
            case "tg_submitstats":
                foreach (JsonProperty s in p.GetProperty("stats_add").EnumerateObject())
                {
                    stats[s.Name] = GetStat(s.Name) + (long)s.Value.GetDouble();
                }
                foreach (JsonProperty s in p.GetProperty("stats_max").EnumerateObject())
                {
                    stats[s.Name] = Math.Max(GetStat(s.Name), (long)s.Value.GetDouble());
                }
                return Reply(1, "qr", Query());
        }
        return Reply(0, "error", "Unknown service " + service);
    }

    long GetStat(string name)
    {
        long value;
        stats.TryGetValue(name, out value);
        return value;
    }

    string Query()
    {
        return "stats.php?v=" + queryCount++;
    }

    static string Reply(int success, params object[] fields)
    {
        Dictionary<string, object> reply = new Dictionary<string, object> { { "success", success } };
        for (int i = 0; i < fields.Length; i += 2)
        {
            reply[(string)fields[i]] = fields[i + 1];
        }
        return JsonSerializer.Serialize(reply, jsonOptions);
    }

    // Runs until killed: settings from host/settings.json, copied next to the program (each key
    // overridable by GAME_<KEY>), the port from webServiceUrl or "--port N".
    public static void Main(string[] args)
    {
        Dictionary<string, JsonElement> settings = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.json")));
        Func<string, string> setting = key => Environment.GetEnvironmentVariable("GAME_" + key.ToUpperInvariant()) ?? settings[key].ToString();

        Encryption.instance = new Encryption
        {
            k = setting("encryptionKey"),
            iv = int.Parse(setting("encryptionIV")),
            keySize = int.Parse(setting("encryptionKeySize")),
            cipherMode = Enum.Parse<System.Security.Cryptography.CipherMode>(setting("cipherMode")),
            paddingMode = Enum.Parse<System.Security.Cryptography.PaddingMode>(setting("paddingMode"))
        };

        int port = args.Length == 2 && args[0] == "--port" ? int.Parse(args[1]) : new Uri(setting("webServiceUrl")).Port;
        new CloudServer(port).Start();
        Console.WriteLine("CloudServer listening on http://127.0.0.1:" + port + "/");
        Thread.Sleep(Timeout.Infinite);
    }
}
