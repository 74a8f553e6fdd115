/*
 * Fills three Unity UI panels for a score-based reward race from data held in a DataVessel: the
 * waiting-room panel, the in-match standings panel and the settlement rewards panel. Each method
 * reads the RewardRacePlayerInfoList and RewardRaceRewardList tables by row, and a row index
 * doubles as the index of the grid child it fills. SetMatchPanel stores room values such as
 * RoomGoalScore in public fields that SetMatchBattlePanel reads again later. GetMatchBattlePanel
 * must run before SetMatchBattlePanel, because the latter draws only from the score list the
 * former rebuilds and sorts. GetPlayerSettlementInfo builds its own sorted list and passes it
 * straight to SetPlayerSettlementInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using View;
using System.Text;
using CyroZa;
using PWClientLogic;
using System;
using System.Collections.Generic;
using System.Linq;
using JALNEDOR;

public class MatchManager
{
    /// <summary>
    /// Creates the shared instance the first time it is read and returns that same instance on
    /// every later read.
    /// </summary>
    public static MatchManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new MatchManager();
            }
            return m_Instance;
        }
    }
    //定义比赛场状态
    #region 公共参数
    public string RewardType;
    public string portrait;
    /// <summary>
    /// Compared with the current role id in SetMatchPanel to decide whether this client sees the
    /// start control or the waiting text.
    /// </summary>
    public ulong OwnerId;
    public int RRRoomNum;
    public int RoomMaxPlayerCount;
    /// <summary>
    /// Match length in milliseconds; the waiting panel shows it in whole minutes.
    /// </summary>
    public Int64 RoomMaxDurationMS;
    public Int64 BetMultiple;
    /// <summary>
    /// Set by SetMatchPanel and passed again when SetMatchBattlePanel reads the goal score.
    /// </summary>
    public Int64 RoomGoalScore;
    public string Nick;
    //结算界面参数
    public const string ResidualRaceMS = "ResidualRaceMS";
    #endregion
    #region 当局比赛场信息
    private const string RewardRacePlayerInfoList_Def = "RoleId:ull,Nick:s,Portrait:s,RRScore:ll,IsRoomOwner:b,RRScore:ll";
    #endregion
    #region 玩家比赛结束信息对应界面
    private List<MatchPalyerScore> mMatchPalyerScoreList = new List<MatchPalyerScore>();
    /// <summary>
    /// One instance reused for every table row: each row's values are written into it and it is
    /// then added to the list.
    /// </summary>
    private MatchPalyerScore mMatchPalyerScore = new MatchPalyerScore();
    #endregion
    #region 玩家奖励排序信息
    private List<MatchPalyerRewardInfo> mMatchPalyerRewardInfoList = new List<MatchPalyerRewardInfo>();
    /// <summary>
    /// Reused the same way as mMatchPalyerScore, filled again for each row before being added to
    /// the reward list.
    /// </summary>
    private MatchPalyerRewardInfo mMatchPalyerRewardInfo = new MatchPalyerRewardInfo();
    #endregion
    #region 设置匹配界面
    /// <summary>
    /// Fills the waiting-room panel with room number, length, goal score, reward slots and player
    /// slots; does nothing if the panel is not currently available from UIMgr.
    /// </summary>
    public void SetMatchPanel(DataVessel dv)
    {
        MatchPanel matchPanel = SingletonView<UIMgr>.Instance.Get<MatchPanel>() as MatchPanel;
        if (null == matchPanel)
        {
            return;
        }
        // Each read passes the field's current value and writes the result back into the same
        // field, so these fields hold the latest room values for later calls.
        OwnerId = dv.VarGetULong("OwnerId",OwnerId);
        RRRoomNum = dv.VarGetInt("RRRoomNum", RRRoomNum);
        RoomMaxDurationMS = dv.VarGetLong("RoomMaxDurationMS", RoomMaxDurationMS);
        RoomGoalScore = dv.VarGetLong("RoomGoalScore", RoomGoalScore);
        ulong curMyRoleId = LogicSingleton<ClientLogicCore>.Inst.curRoleId;
        // Only the room owner gets the KAISH control; every other player sees the waiting text
        // instead.
        if (curMyRoleId == OwnerId)
        {
            matchPanel.KAISH.gameObject.SetActive(true);
            matchPanel.Text_Wait.SetActive(false);
                           
        }
        else
        {
            matchPanel.KAISH.gameObject.SetActive(false);
            matchPanel.Text_Wait.SetActive(true);
        }


        matchPanel.roomNumber.text  = UtilTools.StringBuilder("房间号：", RRRoomNum);

        // Integer division truncates: 1800000 ms shows 30 minutes, and 90000 ms shows 1.
        matchPanel.playerTime4.text = UtilTools.StringBuilder("比赛时长：", (RoomMaxDurationMS / 60 / 1000), "分钟");

        matchPanel.palyerFractin4.text = UtilTools.StringBuilder("目标分数：", RoomGoalScore);

        string ScoreRace_Type = dv.VarGetStr("RewardType", RewardType);
        // Without a reward type the reward and player slots are left untouched, although the room
        // fields above have already been shown.
        if (ScoreRace_Type == null)
        {
            return;
        }
        // The parsed number is used as an index into gameTypeIcon, so it must fall inside that
        // array.
        int type = Int32.Parse(ScoreRace_Type);
        //获取RewardRacePlayerInfoList表格总行数                 
        int count = dv.TableGetRowCount("RewardRacePlayerInfoList");

        //奖励信息设置
        GridLayoutGroup childGridLayout = matchPanel.RewardGridobj4.GetComponent<GridLayoutGroup>();
        // Fewer entries get wider gaps: 2 gives a horizontal spacing of 200, 3 gives 100 and 4
        // gives 50; any other count keeps the grid's current spacing.
        if (count == 2)
        {
            Vector2 mNewSpacing = new Vector2(200, 0f);
            childGridLayout.spacing = mNewSpacing;
        }
        else if (count == 3)
        {
            Vector2 mNewSpacing = new Vector2(100, 0f);
            childGridLayout.spacing = mNewSpacing;
        }
        else if (count == 4)
        {
            Vector2 mNewSpacing = new Vector2(50, 0f);
            childGridLayout.spacing = mNewSpacing;
        }

        // One reward slot per player row: reward row j fills grid child j, and rows beyond the
        // grid's child count are skipped because no child index matches them.
        for (int j = 0; j < count; j++)
        {
            string mRewardType = string.Empty;
            mRewardType = dv.TableFieldGetStr("RewardRaceRewardList", j, "Reward");

            for (int z = 0; z < matchPanel.RewardGridobj4.transform.childCount; z++)
            {

                if (j == z)
                {
                    GameObject rewardInof = matchPanel.RewardGridobj4.transform.GetChild(j).gameObject;
                    Image gameTypeIcon = rewardInof.transform.Find("Image/Image_Icon").GetComponent<Image>();
                    gameTypeIcon.sprite = matchPanel.gameTypeIcon[type];
                    Text Text_Number = rewardInof.transform.Find("Text_Number").GetComponent<Text>();
                    // The second comma-separated field is shown after an x, so a Reward value of
                    // "a,3" displays "x3".
                    string[] temp = mRewardType.Split(',');                    
                    Text_Number.text = UtilTools.StringBuilder("x", temp[1]);
                    rewardInof.SetActive(true);
                }
            }
        }

        //玩家信息设置
        for (int i = 0; i < count; i++)
        {
            string mPlayerNick = string.Empty;
            string mPlayerPortraitUrl = string.Empty;          
            mPlayerNick = dv.TableFieldGetStr("RewardRacePlayerInfoList", i, "Nick");
            mPlayerPortraitUrl = dv.TableFieldGetStr("RewardRacePlayerInfoList", i, "Portrait");

            // Every player child is visited for each row: the child matching the row is filled,
            // and children past the row count are switched to group_3 on each pass.
            for (int j = 0; j < matchPanel.PlayerInfo4.transform.childCount; j++)
            {
                GameObject playerInfo = matchPanel.PlayerInfo4.transform.GetChild(j).gameObject;
                Text Text_ID = playerInfo.transform.Find("Text_ID").GetComponent<Text>();
                GameObject group_1 = playerInfo.transform.Find("group_1").gameObject;
                GameObject group_2 = playerInfo.transform.Find("group_2").gameObject;
                GameObject group_3 = playerInfo.transform.Find("group_3").gameObject;

                if (i == j)
                {
                    // An empty nickname shows group_2 in place of the group_1 block that holds the
                    // portrait.
                    if (mPlayerNick == string.Empty)
                    {
                        group_1.SetActive(false);
                        group_2.SetActive(true);
                        group_3.SetActive(false);
                    }
                    else
                    {
                        group_1.SetActive(true);
                        group_2.SetActive(false);
                        group_3.SetActive(false);
                    }
                    Text_ID.text = mPlayerNick + "\n" + "ID:" + dv.TableFieldGetULong("RewardRacePlayerInfoList", i, "RoleId");

                    Image mPlayerPortrait = playerInfo.transform.Find("group_1/Mask/Image_Icon").GetComponent<Image>();
                    // A portrait that ImageDownMgr cannot yet supply leaves the slot's current
                    // sprite as it is.
                    if (Singleton<ImageDownMgr>.Instance.GetSprite(mPlayerPortraitUrl) != null)
                    {
                        mPlayerPortrait.sprite = Singleton<ImageDownMgr>.Instance.GetSprite(mPlayerPortraitUrl);
                    }
              
                    //只需设置大赛场第一位玩家是否设置为房主
                    if (j == 0)
                    {
                      
                        // Only the first slot's masterIcon is checked, and it is only switched on
                        // here, never off.
                        GameObject Background1 = playerInfo.transform.Find("masterIcon").gameObject;
                        if (dv.TableFieldGetBool("RewardRacePlayerInfoList", i, "IsRoomOwner") == true)
                        {
                            Background1.SetActive(true);
                        }
                    }
                    playerInfo.SetActive(true);
                }
                else
                if (j >= count)
                {
                    group_1.SetActive(false);
                    group_2.SetActive(false);
                    group_3.SetActive(true);
                }
            }
        }
    }
    #endregion
    #region 获取比赛数据列表并进行排序
    public void GetMatchBattlePanel(DataVessel dv)
    {
        // Clearing first makes each call rebuild the list from the current table rather than
        // append to earlier results.
        this.mMatchPalyerScoreList.Clear();

        int count = dv.TableGetRowCount("RewardRacePlayerInfoList");

        //遍历表格获取字段信息
        for (int i = 0; i < count; i++)
        {
            mMatchPalyerScore.PlayerNick = dv.TableFieldGetStr("RewardRacePlayerInfoList", i, "Nick");

            long temporaryScore = long.MinValue;
            temporaryScore = dv.TableFieldGetLong("RewardRacePlayerInfoList", i, "RRScore");
            mMatchPalyerScore.RRScore = (int)temporaryScore;

            mMatchPalyerScore.RoleId = dv.TableFieldGetULong("RewardRacePlayerInfoList", i, "RoleId");

            mMatchPalyerScore.Portrait = dv.TableFieldGetStr("RewardRacePlayerInfoList", i, "Portrait");

            this.mMatchPalyerScoreList.Add(mMatchPalyerScore);
        }

        // After sorting, index 0 holds the highest score, which the standings panel shows as rank
        // 1.
        SortStudents(mMatchPalyerScoreList);
    }

    //按得分对玩家重新进行排序
    private void SortStudents(List<MatchPalyerScore> mMatchPalyerScoreList)
    {
        mMatchPalyerScoreList.Sort(Comparison);
    }

    private int Comparison(MatchPalyerScore student1, MatchPalyerScore student2)
    {
        // Negating the difference orders higher scores first: scores 50 and 80 give -(50-80) = 30,
        // so 80 sorts ahead. List.Sort is not stable, so players with equal scores may come out in
        // either order.
        return -(student1.RRScore - student2.RRScore);
    }
    #endregion
    #region 设置赛场界面
    /// <summary>
    /// Fills the standings panel from mMatchPalyerScoreList, which GetMatchBattlePanel must already
    /// have built and sorted; each list position picks the grid child and the rank shown in it.
    /// </summary>
    public void SetMatchBattlePanel(DataVessel dv)
    {
        UIBase Robber = SingletonView<UIMgr>.Instance.Get<MatchBattlePanel>();
        if (null == Robber)
        {
            return;
        }
        MatchBattlePanel matchBattlePanel = Robber as MatchBattlePanel;
        int TructPlayerCount = mMatchPalyerScoreList.Count();
        GridLayoutGroup childGridLayout = matchBattlePanel.PlayerInfoGrid.GetComponent<GridLayoutGroup>();
        // Vertical spacing by player count: 2 and 4 players get 10, 3 players get 0, and other
        // counts keep the current spacing.
        if (TructPlayerCount == 2)
        {
            Vector2 mNewSpacing = new Vector2(0f, 10f);
            childGridLayout.spacing = mNewSpacing;
        }
        else if (TructPlayerCount == 3)
        {
            Vector2 mNewSpacing = new Vector2(0f, 0f);
            childGridLayout.spacing = mNewSpacing;
        }
        else if (TructPlayerCount == 4)
        {
            Vector2 mNewSpacing = new Vector2(0f, 10f);
            childGridLayout.spacing = mNewSpacing;
        }

        for (int mPlayerTeut = 0; mPlayerTeut < TructPlayerCount; mPlayerTeut++)
        {
            string PlayerNick = string.Empty;
            string PlayerPortrait = string.Empty;
            long PlayerScore = long.MinValue;
            bool IsRoomOwner = false;

            PlayerNick = mMatchPalyerScoreList[mPlayerTeut].PlayerNick;
            PlayerPortrait = mMatchPalyerScoreList[mPlayerTeut].Portrait;
            PlayerScore = mMatchPalyerScoreList[mPlayerTeut].RRScore;
            IsRoomOwner = dv.TableFieldGetBool("RewardRacePlayerInfoList", mPlayerTeut, "IsRoomOwner")  ;
            //设置玩家名字
            GameObject PlayerInfoList = matchBattlePanel.PlayerInfoGrid.transform.GetChild(mPlayerTeut).gameObject;

            Text Text_TargetName = PlayerInfoList.transform.Find("Text_TargetName").GetComponent<Text>();

            Text_TargetName.text = mMatchPalyerScoreList[mPlayerTeut].PlayerNick;

            //设置玩家分数
            Text Text_Score = PlayerInfoList.transform.Find("Text_Score").GetComponent<Text>();

            Text_Score.text = mMatchPalyerScoreList[mPlayerTeut].RRScore.ToString();

            //设置玩家名次
            Text Text_Number = PlayerInfoList.transform.Find("Text_Number").GetComponent<Text>();

            // Rank is the sorted position plus one, so the top scorer shows 1.
            Text_Number.text = (mPlayerTeut + 1).ToString();


            //比赛当前玩家显示当前分数
            ulong curMyRoleId = LogicSingleton<ClientLogicCore>.Inst.curRoleId;

            // The entry belonging to this client also drives the bottom score text and the player
            // icon, which falls back to the default atlas portrait when no downloaded sprite
            // exists.
            if (curMyRoleId == mMatchPalyerScoreList[mPlayerTeut].RoleId)
            {
                matchBattlePanel.Text_Score_Down.text = PlayerScore.ToString();
                if(Singleton<ImageDownMgr>.Instance.GetSprite(PlayerPortrait) != null)
                {
                    matchBattlePanel.PlayerIcon.sprite = Singleton<ImageDownMgr>.Instance.GetSprite(PlayerPortrait);
                }
                else
                {
                    matchBattlePanel.BindDynamicImage(matchBattlePanel.PlayerIcon, "CommonUIAtlas_fj_touxiang_moren");
                }
             
            }

            PlayerInfoList.SetActive(true);
        }

        // The goal score is shown in two places, each read again from the vessel with the stored
        // RoomGoalScore passed along.
        matchBattlePanel.Text_TargetScore_1.text = dv.VarGetLong("RoomGoalScore", RoomGoalScore).ToString();
        matchBattlePanel.Text_TargetScore_2.text = dv.VarGetLong("RoomGoalScore", RoomGoalScore).ToString();
    }
    #endregion
    #region 获取结算界面的相关信息
    /// <summary>
    /// Entry point for the settlement view: rebuilds the reward list from the player table, sorts
    /// it by score and hands it to SetPlayerSettlementInfo.
    /// </summary>
    public void GetPlayerSettlementInfo(DataVessel dv)
    {                  
        int count = dv.TableGetRowCount("RewardRacePlayerInfoList");
        string ScoreRace_Type = dv.VarGetStr("RewardType", RewardType);
        // Int32.Parse throws when the reward type is null or not numeric.
        int type = Int32.Parse(ScoreRace_Type);
        //清空之前的数据
        this.mMatchPalyerRewardInfoList.Clear();
       

        for (int i = 0; i < count; i++)
        {
            string mRewardType = string.Empty;           
            mRewardType = dv.TableFieldGetStr("RewardRaceRewardList", i, "Reward");
            string[] temp = mRewardType.Split(',');

            mMatchPalyerRewardInfo.PlayerNick = dv.TableFieldGetStr("RewardRacePlayerInfoList", i, "Nick");
            mMatchPalyerRewardInfo.Portrait = dv.TableFieldGetStr("RewardRacePlayerInfoList", i, "Portrait");
            mMatchPalyerRewardInfo.RoleId = dv.TableFieldGetULong("RewardRacePlayerInfoList", i, "RoleId");

            long temporaryScore = long.MinValue;
            temporaryScore = dv.TableFieldGetLong("RewardRacePlayerInfoList", i, "RRScore");
            mMatchPalyerRewardInfo.RRScore = (int)temporaryScore;

            this.mMatchPalyerRewardInfoList.Add(mMatchPalyerRewardInfo);                  
        }

        // The list must be sorted before display, because SetPlayerSettlementInfo assigns ranks
        // and rewards by list position.
        SortStudentsRaning(mMatchPalyerRewardInfoList);
        SetPlayerSettlementInfo(dv, mMatchPalyerRewardInfoList);
    }
    private void SortStudentsRaning(List<MatchPalyerRewardInfo> mMatchPalyerRewardInfoList)
    {
        mMatchPalyerRewardInfoList.Sort(Comparison2);
    }

    /// <summary>
    /// Same descending order as Comparison, so the highest score comes first.
    /// </summary>
    private int Comparison2(MatchPalyerRewardInfo student1, MatchPalyerRewardInfo student2)
    {
        return -(student1.RRScore - student2.RRScore);
    }

    /// <summary>
    /// Fills one RewardInfoGrid child per sorted entry; the reward shown at position i comes from
    /// reward row i, so rewards follow finishing rank while name, portrait and ID come from the
    /// sorted list.
    /// </summary>
    public void SetPlayerSettlementInfo(DataVessel dv, List<MatchPalyerRewardInfo> mMatchPalyerRewardInfoList)
    {
        UIBase Robber = SingletonView<UIMgr>.Instance.Get<MatchBattlePanel>();
        if (Robber == null)
        {
            return;
        }
        MatchBattlePanel matchBattlePanel = Robber as MatchBattlePanel;
        int count = mMatchPalyerRewardInfoList.Count;
        //获取比赛场类型
        string ScoreRace_Type = dv.VarGetStr("RewardType", RewardType);
        int type = Int32.Parse(ScoreRace_Type);
        //设置玩家排名奖励类型
        for (int i = 0; i < count; i++)
        {           
            GameObject SettlementInfo = matchBattlePanel.RewardInfoGrid.gameObject.transform.GetChild(i).gameObject;

            Image Image_RewardIcon = SettlementInfo.transform.Find("Image_RewardIcon").GetComponent<Image>();
            // The reward type number selects the icon from gameTypeIcon, so all reward slots share
            // one icon.
            Image_RewardIcon.sprite = matchBattlePanel.gameTypeIcon[type];
            string mRewardType = string.Empty;
            mRewardType = dv.TableFieldGetStr("RewardRaceRewardList", i, "Reward");
            string[] temp = mRewardType.Split(',');

            Text Text_Number = SettlementInfo.transform.Find("Text_Number").GetComponent<Text>();
            Text_Number.text = UtilTools.StringBuilder("x", temp[1]);

            //设置玩家排名
            Text Image_Ranking = SettlementInfo.transform.Find("Image_Ranking").GetComponent<Text>();
            Image_Ranking.text = (i + 1).ToString();

            //设置玩家头像
            Image Icon = SettlementInfo.transform.Find("IconMask/mask/Icon").GetComponent<Image>();
            // Uses the downloaded portrait when ImageDownMgr has it; otherwise binds the default
            // portrait from the common atlas.
            if (Singleton<ImageDownMgr>.Instance.GetSprite(mMatchPalyerRewardInfoList[i].Portrait) != null)
            {
                Icon.sprite = Singleton<ImageDownMgr>.Instance.GetSprite(mMatchPalyerRewardInfoList[i].Portrait);
            }
            else
            {
                matchBattlePanel.BindDynamicImage(Icon, "CommonUIAtlas_fj_touxiang_moren");
            }


            //设置玩家昵称
            Text Text_SettlementName = SettlementInfo.transform.Find("Text_SettlementName").GetComponent<Text>();
            Text_SettlementName.text = mMatchPalyerRewardInfoList[i].PlayerNick;

            //设置玩家角色ID
            Text Text_SettlementId = SettlementInfo.transform.Find("Text_SettlementId").GetComponent<Text>();

            Text_SettlementId.text = UtilTools.StringBuilder("ID:", mMatchPalyerRewardInfoList[i].RoleId);
                                       
            SettlementInfo.SetActive(true);
            
        }

    }

    /// <summary>
    /// Backing field for Instance; it stays null until Instance is first read.
    /// </summary>
    private static MatchManager m_Instance = null;

    #endregion
}
