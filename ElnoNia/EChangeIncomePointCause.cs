/*
 * Source of an income-point change: added by server, deducted by client.
 */
using IntMath;

namespace ElnoNia
{
    public enum EChangeIncomePointCause : short
    {
        AddByServer,
        DecByClient,        
    }
}
