namespace JALNEDOR.Base
{
    /// <summary>
    /// 游戏生存环境的接口类
    /// UI模块, 只能IWorld接口实例, 它里面包含了IEnvironment接口实例
    /// </summary>
    public interface IEnvironment
    {
        /// <summary>
        /// Each file call takes a full path and returns an int result.
        /// </summary>
        int CreateFile(string full_path);

        int AppendToFile(string full_path, string text);

        int DeleteFile(string full_path);
    }
}
