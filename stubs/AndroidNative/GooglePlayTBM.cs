// Stand-in for the plugin's Google Play turn-based matches: matches live on the server; participants are
// p_1 (the creator) and p_2, and each player sees the turn status from their own side.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SA.Common.Pattern;
using UnityEngine;

public class GooglePlayTBM : Singleton<GooglePlayTBM>
{
    public static event Action<AndroidActivityResult> ActionMatchCreationCanceled = delegate { };
    public static event Action<GP_TBM_MatchInitiatedResult> ActionMatchInitiated = delegate { };
    public static event Action<GP_TBM_UpdateMatchResult> ActionMatchUpdated = delegate { };
    public static event Action<GP_TBM_UpdateMatchResult> ActionMatchTurnFinished = delegate { };
    public static event Action<GP_TBM_MatchReceivedResult> ActionMatchReceived = delegate { };
    public static event Action<GP_TBM_LoadMatchesResult> ActionMatchesResultLoaded = delegate { };

    const int Failed = 1;

    // the version of each match as this program last wrote or saw it
    readonly Dictionary<string, int> seen = new Dictionary<string, int>();
    bool listening, polling;

    // joins the oldest match another player left waiting for an automatch partner, else opens a new one
    public void CreateMatch(int minPlayers, int maxPlayers)
    {
        // minPlayers is ignored, and maxPlayers becomes the number of open automatch slots.
        GooglePlayerTemplate me = SignedIn();
        Later(() =>
        {
            if (me == null)
            {
                ActionMatchInitiated(new GP_TBM_MatchInitiatedResult(Failed, "Nicht angemeldet", null));
                return;
            }
            MatchEntry match = Change(s =>
            {
                MatchEntry waiting = s.Matches.FirstOrDefault(m => !m.Complete && m.Slots > 0 && m.Pending == ""
                    && m.Participants.All(p => p.PlayerId != me.playerId));
                if (waiting == null)
                {
                    return Open(s, maxPlayers, me);
                }
                waiting.Participants.Add(new ParticipantEntry { Id = "p_2", PlayerId = me.playerId, Name = me.name });
                waiting.Slots--;
                waiting.Pending = "p_2";
                return waiting;
            });
            ActionMatchInitiated(new GP_TBM_MatchInitiatedResult(0, "Spiel erstellt", View(match, me)));
        });
    }

    // picks the other player who signed in most recently
    public void StartSelectOpponentsView(int minPlayers, int maxPlayers)
    {
        // Both player counts are ignored, and no selection screen opens.
        GooglePlayerTemplate me = SignedIn();
        Later(() =>
        {
            PlayerEntry other = me == null ? null : PlayServer.Read().Players.Where(p => p.Id != me.playerId).OrderByDescending(p => p.SignedIn).FirstOrDefault();
            if (other == null)
            {
                ActionMatchCreationCanceled(new AndroidActivityResult());
                return;
            }
            MatchEntry match = Change(s => Open(s, 0, me, other));
            ActionMatchInitiated(new GP_TBM_MatchInitiatedResult(0, "Spiel erstellt", View(match, me)));
        });
    }

    // the player's latest match where it is their turn, else their latest match
    public void ShowInbox()
    {
        GooglePlayerTemplate me = SignedIn();
        Later(() =>
        {
            List<GP_TBM_Match> matches = Mine(me);
            GP_TBM_Match match = matches.FirstOrDefault(m => m.TurnStatus == GP_TBM_MatchTurnStatus.MY_TURN) ?? matches.FirstOrDefault();
            if (match == null)
            {
                ActionMatchCreationCanceled(new AndroidActivityResult());
                return;
            }
            ActionMatchInitiated(new GP_TBM_MatchInitiatedResult(0, "Spiel geöffnet", match));
        });
    }

    // only the pending player of an active match; "" makes the automatch slot pending
    public void TakeTrun(string matchId, byte[] matchData, string pendingParticipantId, params GP_ParticipantResult[] results)
    {
        // The results passed in are ignored here.
        GooglePlayerTemplate me = SignedIn();
        byte[] data = (byte[])matchData.Clone();
        Later(() =>
        {
            MatchEntry match = me == null ? null : Change(s =>
            {
                MatchEntry m = s.Matches.FirstOrDefault(x => x.Id == matchId);
                if (m == null || m.Complete || m.Pending != ParticipantOf(m, me))
                {
                    return null;
                }
                m.Data = data;
                m.Pending = pendingParticipantId;
                return m;
            });
            ActionMatchTurnFinished(match == null
                ? new GP_TBM_UpdateMatchResult(Failed, "Zug abgelehnt", null)
                : new GP_TBM_UpdateMatchResult(0, "Zug gesendet", View(match, me)));
        });
    }

    // completes the match and makes the other participant pending
    public void FinishMatch(string matchId, byte[] matchData, params GP_ParticipantResult[] results)
    {
        // Unlike TakeTrun, nothing here checks that the caller is signed in or is the pending
        // player, whereas Google Play lets only the player whose turn it is finish a match.
        GooglePlayerTemplate me = SignedIn();
        byte[] data = (byte[])matchData.Clone();
        Later(() => Change(s =>
        {
            MatchEntry m = s.Matches.First(x => x.Id == matchId);
            m.Data = data;
            m.Results = results.ToList();
            m.Complete = true;
            m.Pending = m.Participants.First(p => p.PlayerId != me.playerId).Id;
            return m;
        }));
    }

    public void ConfirmMatchFinish(string matchId)
    {
        Later(() => Change(s =>
        {
            MatchEntry m = s.Matches.First(x => x.Id == matchId);
            m.Pending = null;
            return m;
        }));
    }

    public void LoadMatchesInfo(GP_TBM_MatchesSortOrder sortOrder, params GP_TBM_MatchTurnStatus[] matchTurnStatuses)
    {
        GooglePlayerTemplate me = SignedIn();
        Later(() => ActionMatchesResultLoaded(new GP_TBM_LoadMatchesResult(me == null ? Failed : 0, "Spiele geladen",
            Mine(me).Where(m => matchTurnStatuses.Contains(m.TurnStatus)).ToList())));
    }

    /// <summary>
    /// Google Play pushes match updates to a listener; here a coroutine polls the server once a
    /// second instead.
    /// </summary>
    public void RegisterMatchUpdateListener()
    {
        GooglePlayerTemplate me = SignedIn();
        foreach (MatchEntry m in PlayServer.Read().Matches.Where(m => ParticipantOf(m, me) != null))
        {
            seen[m.Id] = m.Version;
        }
        listening = true;
        if (!polling)
        {
            StartCoroutine(Poll());
        }
    }

    public void UnregisterMatchUpdateListener()
    {
        listening = false;
    }

    // once a second, the player's matches that another program changed
    IEnumerator Poll()
    {
        polling = true;
        while (listening)
        {
            yield return new WaitForSeconds(1f);
            GooglePlayerTemplate me = SignedIn();
            foreach (MatchEntry m in PlayServer.Read().Matches.Where(m => ParticipantOf(m, me) != null))
            {
                if (listening && seen.GetValueOrDefault(m.Id, -1) != m.Version)
                {
                    seen[m.Id] = m.Version;
                    ActionMatchUpdated(new GP_TBM_UpdateMatchResult(0, "Spiel geändert", View(m, me)));
                }
            }
        }
        polling = false;
    }

    MatchEntry Change(Func<PlayServer, MatchEntry> change)
    {
        MatchEntry match = PlayServer.Use(s =>
        {
            MatchEntry m = change(s);
            if (m != null)
            {
                m.Version++;
                m.Updated = DateTime.UtcNow.Ticks;
            }
            return m;
        });
        if (match != null)
        {
            seen[match.Id] = match.Version;
        }
        return match;
    }

    static MatchEntry Open(PlayServer s, int slots, GooglePlayerTemplate me, PlayerEntry other = null)
    {
        // Ids here count up as m1, m2 and so on, where Google Play gives opaque ids.
        MatchEntry m = new MatchEntry { Id = "m" + (s.Matches.Count + 1), Slots = slots, Pending = "p_1" };
        m.Participants.Add(new ParticipantEntry { Id = "p_1", PlayerId = me.playerId, Name = me.name });
        if (other != null)
        {
            m.Participants.Add(new ParticipantEntry { Id = "p_2", PlayerId = other.Id, Name = other.Name });
        }
        s.Matches.Add(m);
        return m;
    }

    static List<GP_TBM_Match> Mine(GooglePlayerTemplate me)
    {
        return PlayServer.Read().Matches.Where(m => ParticipantOf(m, me) != null).OrderByDescending(m => m.Updated).Select(m => View(m, me)).ToList();
    }

    static string ParticipantOf(MatchEntry m, GooglePlayerTemplate me)
    {
        return me == null ? null : m.Participants.FirstOrDefault(p => p.PlayerId == me.playerId)?.Id;
    }

    // MY_TURN when pending, COMPLETE once complete and not pending, else THEIR_TURN
    static GP_TBM_Match View(MatchEntry m, GooglePlayerTemplate me)
    {
        string mine = ParticipantOf(m, me);
        return new GP_TBM_Match
        {
            Id = m.Id,
            CreatorId = "p_1",
            PendingParticipantId = m.Pending,
            Data = m.Data,
            Status = m.Complete ? GP_TBM_MatchStatus.Complete : GP_TBM_MatchStatus.Active,
            TurnStatus = mine != null && m.Pending == mine ? GP_TBM_MatchTurnStatus.MY_TURN
                : m.Complete ? GP_TBM_MatchTurnStatus.COMPLETE : GP_TBM_MatchTurnStatus.THEIR_TURN,
            Participants = m.Participants.Select(p => new GP_Participant { id = p.Id, playerId = p.PlayerId, DisplayName = p.Name }).ToList(),
            AvailableAutoMatchSlots = m.Slots
        };
    }

    static GooglePlayerTemplate SignedIn()
    {
        return GooglePlayConnection.Instance.IsConnected ? GooglePlayManager.Instance.player : null;
    }
}
