namespace JALNEDOR
{
    /// <summary>
    /// 响应状态
    /// </summary>
    public enum RespStatus
    {
            /// <summary> 扩展: 添加"替身账号"功能 20200623 </summary>
		User_Substitute = 606,
        /// <summary>
        /// 正常
        /// </summary>
        OK = 200,
        /// <summary>
        /// 错误
        /// </summary>
        Error = 500,

        /// <summary>
        /// Values follow HTTP status code numbering.
        /// </summary>
        BadReq =  400, 
        Unauthorized =  401, 
        Forbidden =  403, 
        Method_NotFound =  404, 
        Method_Not_Allowed =  405, 
        Req_Timeout =  408, 
        Req_Entity_Too_Big =  413,
        /// <summary>
        /// Shares 500 with Error, so turning the number back into a name may yield either one.
        /// </summary>
        Internal_Error =  500,
        Method_Not_Impl =  501,

        Service_Unavailable =  503,
        Gateway_Timeout =  504,
        Protocal_Version_NotSupport =  505,
        Http_Timeout =  507,
        NotFound = 404,
        EntityTooLarge = 413,
        InternalServerError = 500,
        /// <summary> the server could not be reached </summary>
        ServerError = 502,
        CustomError = 600,

    }
}
