// Stand-in for the Google Play services' server: players, saves, matches, leaderboards and achievements in
// a JSON file at $PLAY_SERVER, read before and written after each call, so two programs on one machine are
// two devices on one server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

internal class PlayServer
{
    public List<PlayerEntry> Players = new List<PlayerEntry>();
    public Dictionary<string, Dictionary<string, SaveEntry>> Saves = new Dictionary<string, Dictionary<string, SaveEntry>>();
    public List<MatchEntry> Matches = new List<MatchEntry>();
    public Dictionary<string, Dictionary<string, long>> Leaderboards = new Dictionary<string, Dictionary<string, long>>();
    public Dictionary<string, List<string>> Achievements = new Dictionary<string, List<string>>();

    static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

    static string FilePath
    {
        get { return Environment.GetEnvironmentVariable("PLAY_SERVER") ?? Path.Combine(Path.GetTempPath(), "playservices.json"); }
    }

    internal static PlayServer Read()
    {
        return File.Exists(FilePath) ? JsonSerializer.Deserialize<PlayServer>(File.ReadAllText(FilePath), options) : new PlayServer();
    }

    internal static T Use<T>(Func<PlayServer, T> call)
    {
        PlayServer server = Read();
        T result = call(server);
        string written = FilePath + "." + Environment.ProcessId;
        File.WriteAllText(written, JsonSerializer.Serialize(server, options));
        File.Move(written, FilePath, true);
        return result;
    }

    internal string NameOf(string playerId)
    {
        return Players.Find(p => p.Id == playerId)?.Name ?? playerId;
    }

    internal static long Now()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

internal class PlayerEntry
{
    public string Name, Id;
    public long SignedIn;
}

internal class SaveEntry
{
    public string Description;
    public byte[] Bytes;
    public long Modified;
}

internal class MatchEntry
{
    public string Id;
    public byte[] Data = new byte[0];
    public bool Complete;
    public List<ParticipantEntry> Participants = new List<ParticipantEntry>();
    public string Pending;
    public int Slots;
    public List<GP_ParticipantResult> Results = new List<GP_ParticipantResult>();
    public int Version;
    public long Updated;
}

internal class ParticipantEntry
{
    public string Id, PlayerId, Name;
}
