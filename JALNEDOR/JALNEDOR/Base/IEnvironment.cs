/*
 * Declares platform file calls to create, append to and delete a file by full path, each returning
 * an int; the dummy implementation does nothing and returns 0, and is Context's default
 * environment.
 */
namespace JALNEDOR.Base
{
    // 依赖平台的环境
    public interface IEnvironment
    {
        int CreateFile(string full_path);
        int AppendToFile(string full_path, string text);
        int DeleteFile(string full_path);
    }

    // 一个模拟接口
    public class EnvironmentDummyImp : IEnvironment
    {
        public int CreateFile(string full_path)
        {
            return 0;
        }
        public int AppendToFile(string full_path, string text)
        {
            return 0;
        }

        public int DeleteFile(string full_path)
        {
            return 0;
        }

    }


}
