using System;

/// <summary>
/// The game: starts the host and feeds it stdin, one command a line, until quit or end of input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        var host = new GameHost();
        host.Start(HostSettings.Read()["playerPrefsFile"]);
        string line;
        while (!host.HasQuit && (line = Console.ReadLine()) != null)
        {
            string output = host.Execute(line);
            if (output.Length > 0)
            {
                Console.WriteLine(output);
            }
        }
        if (!host.HasQuit)
        {
            host.Execute("quit");
        }
    }
}
