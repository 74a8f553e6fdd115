namespace PWClientLogic
{
    /// <summary>
    /// 资源路径: folders inside the game's Resources folder that the configs and texts are read from.
    /// </summary>
    public static class ResourceConfig
    {
        public const string Path_Config = "Config/";
        public const string Path_ConfigDynamic = "Config/";
        public const string Path_Text = "Text/";
    }
}
