// Stand-in for the plugin's Google Play saved games: snapshots per player on the server, with a conflict when
// the server's copy changed since this program last loaded or saved it.
using System;
using System.Collections.Generic;
using System.Linq;
using SA.Common.Pattern;
using UnityEngine;

public class GooglePlaySavedGamesManager : Singleton<GooglePlaySavedGamesManager>
{
    public static event Action<GooglePlayResult> ActionAvailableGameSavesLoaded = delegate { };
    public static event Action<GP_SpanshotLoadResult> ActionGameSaveLoaded = delegate { };
    public static event Action<GP_SpanshotLoadResult> ActionGameSaveResult = delegate { };
    public static event Action<GP_SnapshotConflict> ActionConflict = delegate { };
    public static event Action<GP_DeleteSnapshotResult> ActionGameSaveRemoved = delegate { };

    public List<GP_SnapshotMeta> AvailableGameSaves = new List<GP_SnapshotMeta>();

    // the server's modification time of each save as this program last loaded or saved it
    readonly Dictionary<string, long> known = new Dictionary<string, long>();

    const int Failed = 1;

    /// <summary>
    /// The cover image and played time are ignored, though Google Play keeps both in a snapshot's
    /// metadata.
    /// </summary>
    public void CreateNewSnapshot(string name, string description, Texture2D coverImage, byte[] bytes, long playedTime)
    {
        string playerId = SignedIn();
        GP_Snapshot mine = new GP_Snapshot
        {
            meta = new GP_SnapshotMeta { Title = name, Description = description, LastModifiedTimestamp = PlayServer.Now() },
            bytes = (byte[])bytes.Clone()
        };
        Later(() =>
        {
            if (playerId == null)
            {
                ActionGameSaveResult(new GP_SpanshotLoadResult(Failed, "Nicht angemeldet", null));
                return;
            }
            SaveEntry stored = Saves(PlayServer.Read(), playerId).GetValueOrDefault(name);
            // Conflicts come up only when saving here, while Google Play reports them when a
            // snapshot is opened.
            if (stored != null && known.GetValueOrDefault(playerId + "/" + name) != stored.Modified)
            {
                GP_Snapshot theirs = Snapshot(name, stored);
                ActionConflict(new GP_SnapshotConflict { Snapshot = mine, ConflictingSnapshot = theirs, resolve = chosen => Store(playerId, chosen) });
                return;
            }
            Store(playerId, mine);
        });
    }

    void Store(string playerId, GP_Snapshot snapshot)
    {
        PlayServer.Use(s => Saves(s, playerId)[snapshot.meta.Title] = new SaveEntry
        {
            Description = snapshot.meta.Description,
            Bytes = snapshot.bytes,
            Modified = snapshot.meta.LastModifiedTimestamp
        });
        known[playerId + "/" + snapshot.meta.Title] = snapshot.meta.LastModifiedTimestamp;
        Later(() => ActionGameSaveResult(new GP_SpanshotLoadResult(0, "Gespeichert", snapshot)));
    }

    public void LoadAvailableSavedGames()
    {
        string playerId = SignedIn();
        Later(() =>
        {
            if (playerId == null)
            {
                ActionAvailableGameSavesLoaded(new GooglePlayResult(Failed, "Nicht angemeldet"));
                return;
            }
            AvailableGameSaves = Saves(PlayServer.Read(), playerId).Select(e => Snapshot(e.Key, e.Value).meta).ToList();
            ActionAvailableGameSavesLoaded(new GooglePlayResult(0, "Geladen"));
        });
    }

    public void LoadSpanshotByName(string name)
    {
        string playerId = SignedIn();
        Later(() =>
        {
            SaveEntry stored = playerId == null ? null : Saves(PlayServer.Read(), playerId).GetValueOrDefault(name);
            if (stored == null)
            {
                ActionGameSaveLoaded(new GP_SpanshotLoadResult(Failed, "Kein Spielstand " + name, null));
                return;
            }
            known[playerId + "/" + name] = stored.Modified;
            ActionGameSaveLoaded(new GP_SpanshotLoadResult(0, "Geladen", Snapshot(name, stored)));
        });
    }

    public void DeleteSpanshotByName(string name)
    {
        string playerId = SignedIn();
        Later(() =>
        {
            bool removed = playerId != null && PlayServer.Use(s => Saves(s, playerId).Remove(name));
            known.Remove(playerId + "/" + name);
            ActionGameSaveRemoved(new GP_DeleteSnapshotResult(removed ? 0 : Failed, removed ? "Gelöscht" : "Kein Spielstand " + name, name));
        });
    }

    static string SignedIn()
    {
        return GooglePlayConnection.Instance.IsConnected ? GooglePlayManager.Instance.player.playerId : null;
    }

    static Dictionary<string, SaveEntry> Saves(PlayServer s, string playerId)
    {
        if (!s.Saves.TryGetValue(playerId, out Dictionary<string, SaveEntry> saves))
        {
            saves = s.Saves[playerId] = new Dictionary<string, SaveEntry>();
        }
        return saves;
    }

    static GP_Snapshot Snapshot(string name, SaveEntry stored)
    {
        return new GP_Snapshot
        {
            meta = new GP_SnapshotMeta { Title = name, Description = stored.Description, LastModifiedTimestamp = stored.Modified },
            bytes = stored.Bytes
        };
    }
}
