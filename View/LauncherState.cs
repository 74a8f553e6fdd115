/// <summary>
/// Launcher lifecycle; FatalError means the program needs to quit.
/// </summary>
public enum LauncherState
{
    Null, //启动器所处状态未设定
    Init, //启动器初始化中
    FirstLoading, //逻辑部分加载创建
    Running,  //正常运作中
    Pause,    //暂停运行
    FatalError,//致命错误, 程序需要退出
}
