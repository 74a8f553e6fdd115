namespace ElnoNia
{
    /// <summary>
    /// 错误码: 0 is success.
    /// </summary>
    public enum ErrorCode
    {
        ECODE_SUCCESS = 0,
        NoneError = 0,
        Exception = 1,
    }
}
