/*
 * Shows the announcement list as collapsible title and content pairs. OnInitUI looks up the back
 * button, the grid root and two hidden templates. Each OnShow moves the panel to the end of the
 * canvas child order, reads the "announce" table from announceDV, sorts it highest-ID first and
 * rebuilds the grid. noticeDic ties each title button to its content object and open flag, which
 * ItemButtonClick toggles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CyroZa;
using UnityEngine.UI;
using View;
using IntMath;
using DG.Tweening;
using PWClientLogic;
/// <summary>
/// 公告
/// </summary>
public class NoticePanel : UIBase
{
   
    Button Button_Back;

    GameObject NoticeGridRoot = null;

    GameObject ItemTitleObj = null;
    GameObject ItemContentObj = null;

    private ScrollRect myScrollView = null;
    private RectTransform contentTrm = null;

    /// <summary>
    /// Per-title state: the content object that the title shows or hides, and whether that content
    /// is currently expanded.
    /// </summary>
    public class NoticeDataStruct
    {
        public GameObject itemObj = null;
        public bool bOpen = true;
    }
    private List<string> noticeinfo = new List<string>();
    private Dictionary<Button, NoticeDataStruct> noticeDic = new Dictionary<Button, NoticeDataStruct>();

    public override void OnInitUI()
    {
        if (null == uiCommonBind)
        {
            return;
        }

        Button_Back = uiCommonBind.Get<Button>("btnBack");

        NoticeGridRoot = uiCommonBind.Get<GameObject>("NoticeGridRoot");

        ItemTitleObj = uiCommonBind.Get<GameObject>("ItemTitle");
        // The templates are hidden; LoadNoticeInfo clones them for each announcement.
        UtilTools.SetActiveSafe(ItemTitleObj, false);

        ItemContentObj = uiCommonBind.Get<GameObject>("ItemContent");
        UtilTools.SetActiveSafe(ItemContentObj, false);

        contentTrm = NoticeGridRoot.GetComponent<RectTransform>();

        BindButton(Button_Back, OnClick_Button_Back, ButtonAniType.shake);
    }

    public struct AnnounceData
    {
        public int              AnnounceId;
        public string           Title;
        public string           AnnounceText;
    }
    private List<AnnounceData> mAnnounceDataList = new List<AnnounceData>();
    /// <summary>
    /// AnnounceData is a struct, so reusing this field across rows still gives each list entry its
    /// own values, because List.Add stores a copy.
    /// </summary>
    private AnnounceData mAnnounceData = new AnnounceData();
    public override void OnShow(params object[] args)
    {
        OnStart();
    }

    public override void OnHide()
    {

    }

    public override void OnClose()
    {
    }

    private void OnStart()
    {
        //紧接着Show  针对动画屏蔽点击事件 整理层级顺序
        try
        {
            // Setting the sibling index to the canvas's child count places the panel last among
            // its siblings, so it draws above them. Any exception is logged, and the notices still
            // load.
            int count = View.Launcher.Inst.mUICanvasTsf.transform.childCount;
            this.gameObject.transform.SetSiblingIndex(count);
        }
        catch (Exception e)
        {
            LogHelper.ErrorFormat("Exp " + e.ToString());
        }

        SetNoticeIndex();
    }

    void OnClick_Button_Back(GameObject go)
    {
        SingletonView<UIMgr>.Instance.CloseUI<NoticePanel>();
    }

    public void LoadNoticeInfo()
    {
        //删除之前加载的
        GameDefine.ClearChildrens(NoticeGridRoot.transform);
        // Emptied so that the map holds only the titles created in this pass.
        noticeDic.Clear();

        // Each announcement clones one title and one content object from the templates, then links
        // them through noticeDic.
        for (int i = 0; i < mAnnounceDataList.Count; ++i)
        {
            GameObject itemDataTitleObj = GameDefine.Instantice(ItemTitleObj, NoticeGridRoot, "ItemTitleObj", 0);
            Button btn = itemDataTitleObj.GetComponent<Button>(); 
            Text txt = itemDataTitleObj.transform.Find("TitleText").GetComponent<Text>();
            txt.text = mAnnounceDataList[i].Title;

            GameObject itemDataContentObj = GameDefine.Instantice(ItemContentObj, NoticeGridRoot, "ItemContentObj", 0);
            Text txt2 = itemDataContentObj.transform.Find("ContentText").GetComponent<Text>();
            txt2.text = mAnnounceDataList[i].AnnounceText;

            NoticeDataStruct dataStruct = new NoticeDataStruct();
            dataStruct.itemObj = itemDataContentObj;
            // Every content object starts expanded; SetNoticeIndex collapses all but the first
            // afterwards.
            dataStruct.bOpen = true;
       
            // Title objects are freshly created each load, so a matching key is never found;
            // entries from earlier loads are cleared at the start of each load.
            if (!noticeDic.ContainsKey(btn))
            {
                noticeDic.Add(btn, dataStruct);
            }
        }
        contentTrm.localPosition = Vector2.zero;
    }

    public void SetNoticeIndex()
    {

        //清空上次数据
        mAnnounceDataList.Clear();

        //初始化公告信息
        DataVessel dv = LogicSingleton<ClientLogicCore>.Inst.announceDV;

        int rowCount = dv.TableGetRowCount("announce");

        for (int i = 0; i < rowCount; i++)
        {
            // AnnounceId is stored as an unsigned long and narrowed to int for sorting.
            mAnnounceData.AnnounceId    =    (Int32)dv.TableFieldGetULong("announce", i, "AnnounceId");
            mAnnounceData.Title         =        dv.TableFieldGetStr("announce", i, "Title");
            mAnnounceData.AnnounceText  =        dv.TableFieldGetStr("announce", i, "AnnounceText");
            mAnnounceDataList.Add(mAnnounceData);
        }

        SortStudentsRaning(mAnnounceDataList);
        LoadNoticeInfo();

        List<Button> btnList = noticeDic.Keys.ToList();
        if (null != btnList)
        {
            if (btnList.Count >= 0)
            {               
                for (int i = 0; i < btnList.Count; i++)
                {
                    // Bindings are added only after LoadNoticeInfo, because the buttons exist only
                    // once it has run.
                    BindButton(btnList[i], ItemButtonClick, UIBase.ButtonAniType.none);
                   
                    // Calls the click handler on every button except the first in the key list.
                    // This flips each one's open flag to false, hides its content and turns its
                    // arrow to -90 degrees.
                    if (i != 0)
                    {
                        ItemButtonClick(btnList[i].gameObject);
                    }
                }
            }
        }
    }
   

    private void SortStudentsRaning(List<AnnounceData> mAnnounceDataInfoList)
    {
        mAnnounceDataInfoList.Sort(Comparison2);
    }

    /// <summary>
    /// Returns the second id minus the first, which orders by descending AnnounceId. For ids 3 and
    /// 7 it gives -(3-7)=4, so 7 sorts ahead of 3.
    /// </summary>
    private int Comparison2(AnnounceData student1, AnnounceData student2)
    {
        return -(student1.AnnounceId - student2.AnnounceId);
    }

    /// <summary>
    /// 按钮点击事件
    /// </summary>
    /// <param name="go"></param>
    void ItemButtonClick(GameObject go)
    {
        if (null == go)
        {
            return;
        }

        Button btn = go.GetComponent<Button>();
        if (noticeDic.ContainsKey(btn))
        {
            bool active = noticeDic[btn].bOpen;

            active = !active;

            //设置转动动画
            Transform trans = go.transform.Find("Image");
            if (null != trans)
            {
                if (active)
                {
                    // The child named Image rotates over 0.2 seconds, to 0 degrees when expanding
                    // and to -90 when collapsing. A title without that child still toggles its
                    // content.
                    trans.DORotate(new Vector3(0.0f, 0.0f, 0), 0.2f);
                }
                else
                {
                    trans.DORotate(new Vector3(0.0f, 0.0f, -90.0f), 0.2f);
                }
            }

            //保存信息
            noticeDic[btn].bOpen = active;

            UtilTools.SetActiveSafe(noticeDic[btn].itemObj, active);
        }
    }
}
