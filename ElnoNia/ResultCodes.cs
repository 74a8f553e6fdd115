namespace ElnoNia
{
    // Results of the board requests (boom, fire, tile lock, hit-down); 0 is success.
    public enum ECode
    {
        Success = 0,
        ReqTooFrequent,
        DifferentHash,
        NoCD,
        NoEnoughBomb,
        NoEnoughGold,
        DuplicateTileLock,
    }

    // TileMap.LoadTMX failures; each number is the one its log line shows.
    public enum EResultCode
    {
        Exp10158_Parse_tsx_fail = 10158,
        Exp10177_Load_terrain_layer_fail = 10177,
        Exp10209_Load_widget_fail = 10209,
        Exp390021_Xml_data_is_empty = 390021,
    }

    // Results of CmpUnitBase.ChangeHp; 0 is success.
    public enum ECreateUnitRet
    {
        Success = 0,
        ErrorParam,
        PlayerInWeekActivity,
        DropCouponUnitInWeekActivity,
        Armor,
    }

    // ChangeHp failures for a unit that is missing its transform, scene or board.
    public enum EMaterialRet
    {
        TSF_IS_NULL = 101,
        SceneBase_IS_NULL,
        PWBoard_IS_NULL,
    }
}
