// Stand-in for the Android/Google Play plugin's data and result types: only the members the game reads.
using System.Collections.Generic;

public enum GPConnectionState
{
    STATE_DISCONNECTED,
    STATE_CONNECTED
}

public enum GP_ConnectionResultCode
{
    SUCCESS = 0,
    SIGN_IN_REQUIRED = 4
}

// the several names the game uses for one status are one value
public enum GP_TBM_MatchTurnStatus
{
    MY_TURN = 1,
    MyTurn = 1,
    TurnStatusMyTurn = 1,
    THEIR_TURN = 2,
    TurnStatusTheirTurn = 2,
    COMPLETE = 3
}

public enum GP_TBM_MatchStatus
{
    Active,
    Complete
}

public enum GP_TBM_MatchesSortOrder
{
    MostRecentFirst,
    MOST_RECENT = MostRecentFirst
}

public enum GP_TBM_ParticipantResult
{
    Win,
    Loss,
    Tie
}

public enum AndroidDialogResult
{
    RATED,
    REMIND,
    DECLINED
}

public class GooglePlayerTemplate
{
    public string name;
    public string playerId;
}

public class GooglePlayConnectionResult
{
    public bool IsSuccess;
    public GP_ConnectionResultCode code;
}

public class GooglePlayResult
{
    // 0 is success
    public int response;
    public string Message;

    public GooglePlayResult(int response, string message)
    {
        this.response = response;
        Message = message;
    }

    public int Response { get { return response; } }
    public bool IsSucceeded { get { return response == 0; } }
}

public class GP_SnapshotMeta
{
    public string Title, Description, CoverImageUrl = "";
    public long LastModifiedTimestamp;
}

public class GP_Snapshot
{
    public GP_SnapshotMeta meta;
    public byte[] bytes;
}

public class GP_SpanshotLoadResult : GooglePlayResult
{
    public GP_Snapshot Snapshot;

    public GP_SpanshotLoadResult(int response, string message, GP_Snapshot snapshot) : base(response, message)
    {
        Snapshot = snapshot;
    }
}

public class GP_DeleteSnapshotResult : GooglePlayResult
{
    public string SnapshotId;

    public GP_DeleteSnapshotResult(int response, string message, string snapshotId) : base(response, message)
    {
        SnapshotId = snapshotId;
    }
}

public class GP_SnapshotConflict
{
    public GP_Snapshot Snapshot, ConflictingSnapshot;
    internal System.Action<GP_Snapshot> resolve;

    public void Resolve(GP_Snapshot snapshot)
    {
        resolve(snapshot);
    }
}

public class GP_Participant
{
    public string id, playerId, DisplayName;
}

public class GP_ParticipantResult
{
    public string ParticipantId;
    public GP_TBM_ParticipantResult Result;
    public int Placing;

    public GP_ParticipantResult(string participantId, GP_TBM_ParticipantResult result, int placing)
    {
        ParticipantId = participantId;
        Result = result;
        Placing = placing;
    }
}

public class GP_TBM_Match
{
    public string Id, CreatorId, PendingParticipantId;
    public byte[] Data;
    public GP_TBM_MatchStatus Status;
    public GP_TBM_MatchTurnStatus TurnStatus;
    public List<GP_Participant> Participants;
    public int AvailableAutoMatchSlots;
}

public class GP_TBM_MatchInitiatedResult : GooglePlayResult
{
    public GP_TBM_Match Match;

    public GP_TBM_MatchInitiatedResult(int response, string message, GP_TBM_Match match) : base(response, message)
    {
        Match = match;
    }
}

public class GP_TBM_UpdateMatchResult : GooglePlayResult
{
    public GP_TBM_Match Match;

    public GP_TBM_UpdateMatchResult(int response, string message, GP_TBM_Match match) : base(response, message)
    {
        Match = match;
    }
}

public class GP_TBM_MatchReceivedResult
{
    public GP_TBM_Match Match;
}

public class GP_TBM_LoadMatchesResult : GooglePlayResult
{
    public List<GP_TBM_Match> LoadedMatches;

    public GP_TBM_LoadMatchesResult(int response, string message, List<GP_TBM_Match> matches) : base(response, message)
    {
        LoadedMatches = matches;
    }
}

public class AndroidActivityResult
{
}

public class GooglePurchaseTemplate
{
    public string SKU;
}

public class GoogleProductTemplate
{
    public string Title;
}

public class BillingResult
{
    public bool isSuccess;
    public int response;
    public string message;
    public GooglePurchaseTemplate purchase;
}
