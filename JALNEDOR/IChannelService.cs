using System.Net.Sockets;

public enum EClientStatus
{
    Null = 0,
    /// <summary>
    /// Direct server
    /// </summary>
    Authorize = 1,
    /// <summary>
    /// Gate server ~
    /// </summary>
    EnterGame = 2,
    /// <summary>
    /// Only for direct server
    /// </summary>
    ClientReady = 6,
    InGame = 7,
    Disconnected = 8,
    ReqReturnGameScene = 9,
}

public interface IModule
{

    bool BeforeLaunch();
    bool Init();
    bool ReStart();
    bool Shutdown();
}
