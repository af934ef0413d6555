/// <summary>Lists the most basic options for Photon client connections with Anonymous (no) authentication, AuthenticationOnce (single authentication) and Authentication (for every connect/disconnect cycle).</summary>
/// <remarks>Min supported Photon version is 3.3.8.</remarks>
public enum AuthModeOption
{
    /// <summary>Every time a server is joined, authentication is executed. This requires a "mini roundtrip" between the Master and Game Servers. On game switches, server changes, your Authentication (webservice) gets called more than usual!</summary>
    Auth,

    /// <summary>Once the client gets authenticated, a token is sent to the game servers which allows later connects to make use of the token and forgo additional authentication.</summary>
    AuthOnce,

    /// <summary>Same as AuthOnce but using an encrypted connection also between client and Master Server.</summary>
    AuthOnceWss
}
/// <summary>Available states for a Photon client. High level clients usually want to look at DisconnectedState  and ConnectedState</summary>
public enum ConnectionState
{
    /// <summary>The low level client is not connected to a server and not trying to. This is the initial state.</summary>
    Disconnected, 

    /// <summary>The client is trying to connect or connecting to a server. This phase includes resolving hostnames and retries. Use the .State for more detail.</summary>
    Connecting,

    /// <summary>Initial connect (TCP, UDP) is done, before sending the operation to connect to the Master Server. This step includes encryption setup.</summary>
    Connected,  

    /// <summary>The client is either shutting down (gracefully) or going to time out due to a bad connection.</summary>
    Disconnecting,

    /// <summary>This client just connected to the Master Server or is currently on it. This is the state in which room-listing, match-making gets done.</summary>
    InitializingApplication
}
/// <summary>Patterns and calls for Data Encryption.</summary>
public enum EncryptionMode
{
    /// <summary>
    /// The numeric values are fixed and should not be renumbered.
    /// </summary>
    PayloadEncryption = 0,
    DatagramEncryption = 10
}
/// <summary>Used to access the encryption parameter array.</summary>
public static class EncryptionDataParameters
{
    /// <summary>Index to access encryption mode.</summary>
    public const byte Mode = 0;

    /// <summary>Index to access first of two initial random secrets.</summary>
    public const byte Secret1 = 1;

    /// <summary>Index to access second of two initial random secrets.</summary>
    public const byte Secret2 = 2;
}
