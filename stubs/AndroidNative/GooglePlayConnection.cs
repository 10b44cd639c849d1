// Stand-in for the plugin's Google Play sign-in: signs in the account that $PLAY_ACCOUNT names.
using System;
using SA.Common.Pattern;

public class GooglePlayConnection : Singleton<GooglePlayConnection>
{
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate { };
    public static event Action ActionPlayerConnected = delegate { };
    public static event Action ActionPlayerDisconnected = delegate { };

    public static GPConnectionState State { get; private set; }

    public bool IsConnected { get { return State == GPConnectionState.STATE_CONNECTED; } }

    public void Connect()
    {
        string account = Environment.GetEnvironmentVariable("PLAY_ACCOUNT");
        Later(() =>
        {
            if (string.IsNullOrEmpty(account))
            {
                ActionConnectionResultReceived(new GooglePlayConnectionResult { code = GP_ConnectionResultCode.SIGN_IN_REQUIRED });
                return;
            }
            // Google gives each player an opaque id; here the id comes from the name, so "Test
            // Player" becomes "g_test_player".
            GooglePlayerTemplate player = new GooglePlayerTemplate { name = account, playerId = "g_" + account.ToLowerInvariant().Replace(' ', '_') };
            PlayServer.Use(s =>
            {
                s.Players.RemoveAll(p => p.Id == player.playerId);
                s.Players.Add(new PlayerEntry { Name = player.name, Id = player.playerId, SignedIn = PlayServer.Now() });
                return 0;
            });
            GooglePlayManager.Instance.player = player;
            State = GPConnectionState.STATE_CONNECTED;
            ActionConnectionResultReceived(new GooglePlayConnectionResult { IsSuccess = true, code = GP_ConnectionResultCode.SUCCESS });
            ActionPlayerConnected();
        });
    }

    public void Disconnect()
    {
        State = GPConnectionState.STATE_DISCONNECTED;
        Later(() => ActionPlayerDisconnected());
    }

    void OnDestroy()
    {
        State = GPConnectionState.STATE_DISCONNECTED;
    }
}
