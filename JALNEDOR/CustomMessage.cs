/// <summary>
/// 所有服务端与客户端的通迅的载体类型.
/// </summary>
public abstract class CustomMessage : Bean
{
    protected CustomMessage() : base() {
    }

    /// <summary>
    /// Id of each concrete message; FxMessageExtends uses it as the opcode and as the factory key.
    /// </summary>
    public abstract ushort getId();
}
