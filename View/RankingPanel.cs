/*
 * Shows a leaderboard with tab buttons for ranking pages and a scroll list of up to 20 players.
 * OnInitUI builds the tabs, registers UpdateMsgDtaCallBack on the static UpdateMsgData delegate
 * and starts a half-second timer. OnShow selects the default tab, which clears the list and sends
 * that page's ranking request. When data comes in through UpdateMsgData, its rows become
 * RankDataStruct records, are sorted from high to low value, and are turned into list items.
 * Meanwhile the timer fills in portraits as their sprites become available. OnClose removes the
 * registration and the timer.
 */
using PWClientLogic;
using ElnoNia;
using CyroZa;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using View;
using JALNEDOR;

public class RankingPanel : UIBase
{
    /// <summary>
    /// The values line up with the page indexes used by SetPageLabel and ReqGetRankData: 0 gold, 1
    /// coupon, 2 bomb.
    /// </summary>
    public enum RankingType
    {
        Gold_Rank = 0,
        Coupon_Rank = 1,
        Bomb_Rank = 2,
    };

    /// <summary>
    /// One leaderboard row. strType holds the ranking name received with the data and also picks
    /// the resource icon.
    /// </summary>
    public class RankDataStruct
    {
        public string strType = string.Empty;               //类型
        public string strName = string.Empty;               //玩家姓名
        public string strIconUrl = string.Empty;            //玩家头像路径
        public long lCaptialValue = 0;                      //对应的各类型的数量
    }

    /// <summary>
    /// 用于对小窗口数据的刷新
    /// </summary>
    public static UserDelegate UpdateMsgData = new UserDelegate();

    private Button btnClose;

    private GameObject Grid_ButtonRoot;
    private GameObject pageTabItem;

    private GameObject Grid_ScorllRoot;
    private GameObject scrollItem;

    /// <summary>
    /// Maps a page index to its tab button. It is used both to find which tab was clicked and to
    /// repaint the tab backgrounds.
    /// </summary>
    private Dictionary<int, GameObject> PageBtnList = new Dictionary<int, GameObject>();
    /// <summary>
    /// -1 means no tab is selected yet, so the first RefreshPageTabItemSelect call always sees a
    /// change and sends a request.
    /// </summary>
    private int nPageSelectIndex = -1;

    /// <summary>
    /// Rows behind the current list items, in the same order as the children of Grid_ScorllRoot.
    /// The portrait timer relies on that order.
    /// </summary>
    private List<RankDataStruct> currPageRankDataList = new List<RankDataStruct>();          //当前分页的前20个玩家排行数据

    public RankingPanel() { }

    public override void OnInitUI()
    {
        if (null == uiCommonBind)
        {
            return;
        }

        btnClose = uiCommonBind.Get<Button>("btn_Back");

        Grid_ButtonRoot = uiCommonBind.Get<GameObject>("Grid_ButtonRoot");
        // The templates are hidden so that only their clones appear in the grids.
        pageTabItem = uiCommonBind.Get<GameObject>("pageTabItem"); UtilTools.SetActiveSafe(pageTabItem, false);

        Grid_ScorllRoot = uiCommonBind.Get<GameObject>("Grid_ScorllRoot");
        scrollItem = uiCommonBind.Get<GameObject>("scrollItem"); UtilTools.SetActiveSafe(scrollItem, false);

        BindButton(btnClose, OnClickBtnClose, ButtonAniType.shake);

        RankingPanel.UpdateMsgData.AppendCalls(new UserDelegate.OnCallBack(this.UpdateMsgDtaCallBack));

        CreatePageTabItem();

        // Guarded by name so a repeated OnInitUI does not add a second timer. OnClose destroys it.
        if (!TimerManager.IsHaveTimer("RankingPanel_RepeatTimer"))
        {
            TimerManager.AddTimerRepeat("RankingPanel_RepeatTimer", 0.5f, RepetTimeCallBack);
        }
    }

    public override void OnShow(params object[] args)
    {
        // A null button picks the default tab. If that tab is already selected the call returns
        // early, so showing the panel again keeps the old list without a new request.
        RefreshPageTabItemSelect(null);
    }
    public override void OnHide()
    {
    }
    public override void OnClose()
    {
        RankingPanel.UpdateMsgData.RemoveCalls(new UserDelegate.OnCallBack(this.UpdateMsgDtaCallBack));
        TimerManager.DestroyTimer("RankingPanel_RepeatTimer");
    }

    private void UpdateMsgDtaCallBack(params object[] args)
    {
        // Expects args[0] to be the ranking name and args[1] the DataVessel. Missing data leaves
        // the current list untouched.
        string strRankingType = args[0] as string;        //返回排行的名称标记
        DataVessel data = args[1] as DataVessel;

        if (null == data)
        {
            return;
        }

        //刷新滚动列表的项
        UtilTools.ClearTranAllChild(Grid_ScorllRoot.transform);

        //可以获取的排行玩家数量
        string slice = UtilTools.StringBuilder(strRankingType, "Rank");
        // Rows come from a table named after the ranking plus "Rank", with the value in a column
        // named after the ranking itself. For "Gold" that is table "GoldRank", column "Gold".
        int VailCount = data.TableGetRowCount(slice);

        List<RankDataStruct> RankDataList = new List<RankDataStruct>();
        //循环插入刷新每个item数据
        for (int i = 0; i < VailCount; ++i)
        {

            string strName = data.TableFieldGetStr(slice, i, "Nick");
            string strIconUrl = data.TableFieldGetStr(slice, i, "Portrait");
            long lValue = data.TableFieldGetLong(slice, i, strRankingType);

            RankDataStruct rankData = new RankDataStruct();
            rankData.strType = strRankingType;
            rankData.strName = strName;
            rankData.strIconUrl = strIconUrl;
            rankData.lCaptialValue = lValue;

            RankDataList.Add(rankData);
        }

        //从大到小排序
        RankDataList.Sort(SortRankData);

        //创建item
        CreateScrollItem(RankDataList);
    }

    private void RepetTimeCallBack(params object[] args)
    {
        // Nothing to do before data has arrived, or after a page switch emptied the list.
        if (null == currPageRankDataList || this.currPageRankDataList.Count <= 0)
        {
            return;
        }

        // Bounded by both counts, so a mismatch between list items and rows cannot index past
        // either one.
        for (int i = 0; i < Grid_ScorllRoot.transform.childCount && i < currPageRankDataList.Count; i++)
        {
            GameObject itemGo = Grid_ScorllRoot.transform.GetChild(i).gameObject;
            var bindCom = itemGo.GetComponent<UICommonBind>();

            Image imgHeadIcon = bindCom.Get<Image>("HeadIcon");
            if (Singleton<ImageDownMgr>.Instance.GetSprite(currPageRankDataList[i].strIconUrl) != null)
            {
                imgHeadIcon.sprite = Singleton<ImageDownMgr>.Instance.GetSprite(currPageRankDataList[i].strIconUrl);
            }
        }
    }

    /// <summary>
    /// 降序
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    private int SortRankData(RankDataStruct a, RankDataStruct b)
    {
        // Gives descending order. With a = 50 and b = 80 it returns 1, so the 80 row goes first.
        // Equal values return 0, and List.Sort does not promise to keep their original order.
        if (a.lCaptialValue > b.lCaptialValue)
        {
            return -1;
        }
        else if (a.lCaptialValue == b.lCaptialValue)
        {
            return 0;
        }

        return 1;
    }

    /// <summary>
    /// 创建排行榜分页选项的按钮
    /// </summary>
    private void CreatePageTabItem()
    {
        //清除
        UtilTools.ClearTranAllChild(Grid_ButtonRoot.transform);

        // Index 0 is skipped, so only pages 1 and 2 get tabs and PageBtnList holds just those
        // keys.
        for (int i = 0; i < 3; ++i)
        {
            if (i == 0)
            {
                continue;
            }
            GameObject item = GameDefine.Instantice(pageTabItem, Grid_ButtonRoot, "PageBtnItem");
            UICommonBind itemCom = item.GetComponent<UICommonBind>();
            Button itemButton = itemCom.Get<Button>("Button");
            Text pageLable = itemCom.Get<Text>("Name");
            BindButton(itemButton, OnClickPageItemBtn, ButtonAniType.none);

            // The key check avoids a duplicate-key exception if tabs are built again. In that case
            // the existing entry keeps the older button.
            if (!PageBtnList.ContainsKey(i))
            {
                PageBtnList.Add(i, itemButton.gameObject);
            }

            //设置分类标签名称
            SetPageLabel(i, pageLable);

        }
    }

    private void SetPageLabel(int nPageIndex, Text pageLabel)
    {
        // Text keys run opposite to the index: page 0 uses RankingPanel_03 and page 2 uses
        // RankingPanel_01.
        if (nPageIndex == 0)
        {
            pageLabel.text = TextManager.GetString("RankingPanel_03");
        }
        else if (nPageIndex == 1)
        {
            pageLabel.text = TextManager.GetString("RankingPanel_02");
        }
        else if (nPageIndex == 2)
        {
            pageLabel.text = TextManager.GetString("RankingPanel_01");
        }
    }

    private void OnClickPageItemBtn(GameObject go)
    {
        RefreshPageTabItemSelect(go);
    }

    /// <summary>
    /// 刷新选择的分页按钮
    /// </summary>
    private void RefreshPageTabItemSelect(GameObject btnGo)
    {
        int nOldSelectIndex = nPageSelectIndex;
        // The keys are listed once, so the default choice and both loops use the same order. The
        // default is whichever key comes first in that list.
        List<int> PageIndexList = PageBtnList.Keys.ToList();

        if (null == btnGo)
        {
            //默认选择第一个
            nPageSelectIndex = PageIndexList[0];
        }
        else
        {
            for (int i = 0; i < PageIndexList.Count; i++)
            {
                int nPageIndex = PageIndexList[i];
                // If the clicked object matches no tab, nPageSelectIndex keeps its value, and the
                // check below sees no change and returns.
                if (PageBtnList[nPageIndex] == btnGo)
                {
                    nPageSelectIndex = nPageIndex;
                    break;
                }
            }
        }

        if (nOldSelectIndex == nPageSelectIndex)
        {
            return;
        }

        if (!PageBtnList.ContainsKey(nPageSelectIndex))
        {
            return;
        }

        //刷新是否选中的资源
        for (int i = 0; i < PageIndexList.Count; i++)
        {
            int nPageIndex = PageIndexList[i];
            GameObject btnItem = PageBtnList[nPageIndex];
            UICommonBind itemCom = btnItem.GetComponent<UICommonBind>();
            Image ImgBg = itemCom.Get<Image>("Background");

            if (nPageSelectIndex == nPageIndex)
            {
                // The selected tab gets the bq04 sprite and every other tab gets bq03.
                BindDynamicImage(ImgBg, "GameUIAtlas_fj_bq04");
            }
            else
            {
                BindDynamicImage(ImgBg, "GameUIAtlas_fj_bq03");
            }

        }

        //刷新对应的排行榜数据
        ReqGetRankData(nPageSelectIndex);
    }

    /// <summary>
    /// 请求获取排行版数据
    /// </summary>
    private void ReqGetRankData(int pageIndex)
    {
        // Old rows and items are cleared before the request, so the list stays empty until
        // UpdateMsgDtaCallBack fills it for the new page.
        this.currPageRankDataList.Clear();

        //清除旧的滚动框的数据
        UtilTools.ClearTranAllChild(Grid_ScorllRoot.transform);

        // Only indexes 0 to 2 send a request. Any other index just leaves the list empty.
        if (pageIndex == 0)
        {
            LogicSingleton<ClientLogicCore>.Inst.ReqGetRankData_Gold();
        }
        else if (pageIndex == 1)
        {
            LogicSingleton<ClientLogicCore>.Inst.ReqGetRankData_Coupon();
        }
        else if (pageIndex == 2)
        {
            LogicSingleton<ClientLogicCore>.Inst.ReqGetRankData_Bomb();
        }
    }

    /// <summary>
    /// 创建滚动列表项
    /// </summary>
    private void CreateScrollItem(List<RankDataStruct> RankDataList)
    {

        this.currPageRankDataList.Clear();

        //清除旧的滚动框的数据
        UtilTools.ClearTranAllChild(Grid_ScorllRoot.transform);

        //一个分页，只拿前20名的数据
        if (RankDataList.Count > 20)
        {
            currPageRankDataList = RankDataList.Take(20).ToList();
        }
        else
        {
            currPageRankDataList = RankDataList;
        }

        //前三名特殊处理
        for (int i = 0; i < currPageRankDataList.Count; ++i)
        {
            GameObject item = GameDefine.Instantice(scrollItem, Grid_ScorllRoot, "ScrollItem");
            var bindCom = item.GetComponent<UICommonBind>();

            Text txtName = bindCom.Get<Text>("Text_Name");
            Image imgHeadIcon = bindCom.Get<Image>("HeadIcon");
            Image imgResource = bindCom.Get<Image>("ResourcesIcon");
            Text ReaourceNumber = bindCom.Get<Text>("Text_Number");
            Image rankIcon = bindCom.Get<Image>("Image_Ranking");
            Text rankLabel = bindCom.Get<Text>("Text_Ranking");

            //只特殊显示前3名
            if (i < 3)
            {
                rankIcon.enabled = true;
                //Item排行的图标设置
                BindDynamicImage(rankIcon, UtilTools.StringBuilder("GameUIAtlas_Ranking_", i + 1));
            }
            else
            {
                rankIcon.enabled = false;
            }

            //排名数值
            rankLabel.text = (i + 1).ToString();

            //玩家姓名
            txtName.text = currPageRankDataList[i].strName;

            //头像
            if (Singleton<ImageDownMgr>.Instance.GetSprite(currPageRankDataList[i].strIconUrl) != null)
            {
                imgHeadIcon.sprite = Singleton<ImageDownMgr>.Instance.GetSprite(currPageRankDataList[i].strIconUrl);
            }

            //资源
            if (currPageRankDataList[i].strType == "Gold")
            {
                BindDynamicImage(imgResource, "CommonUIAtlas_fj_qb_1");
            }
            else if (currPageRankDataList[i].strType == "Coupon")
            {
                BindDynamicImage(imgResource, "CommonUIAtlas_fj_jq_1");
            }
            else if (currPageRankDataList[i].strType == "Bomb")
            {
                BindDynamicImage(imgResource, "CommonUIAtlas_fj_dt_1");
            }
            ReaourceNumber.text = currPageRankDataList[i].lCaptialValue.ToString();
        }

        // Moves the grid back to its origin so a freshly built list is shown from its start.
        Grid_ScorllRoot.transform.localPosition = Vector3.zero;
    }

    #region 控件点击事件
    /// 界面关闭，点击事件响应
    private void OnClickBtnClose(GameObject go)
    {
        SingletonView<UIMgr>.Instance.CloseUI<RankingPanel>();
    }
    #endregion
}
