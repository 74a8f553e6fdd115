/*
 * Shows a looping horizontal carousel of the pages in mRectTranList and moves it one page at a
 * time, either from a swipe or from a repeating 5-second timer. Start places the pages mFImgWidth
 * apart and records their left-to-right order in indexLinkList. Each step first calls
 * SetCurrPageIndex, which may move the page at one end of that order to the other end. It then
 * tweens every page by one width. bDeag stays set while the tween runs and blocks new steps until
 * the last page's tween completes; that completion also refreshes the page-point images to
 * nPageIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class ScrollPageComponent : View.UIBase, IDragHandler, IEndDragHandler, IPointerDownHandler
{
    //该组件在运行时的数据初始化方式
    /*
     * 1、根据需要设计好rectList数组的item数量，并绑定好对应的父节点，和指定好在父节中显示的图片大小(mFImgWidth)
     * 2、pagePointRoot和pagePointItem其实就是一个组合，用于显示实际的页数并且该显示的组件是唯一一个的
     */
    public RectTransform mParentTran;                   //所有子显示的父节点
    /// <summary>
    /// Each page is addressed by its index here, and that index is also the page number used by the
    /// page points and stored in indexLinkList.
    /// </summary>
    public List<RectTransform> mRectTranList    = new List<RectTransform>();   //使用的子list集

    public GameObject pagePointItem;                    //静态页数节点
    public GameObject pagePointRoot;                    //该组件自适应的父节点
    public string strDefaultPagePointImg ;              //默认显示的页数图
    public string strSelectPagePointImg;                //被选择了显示的页数图

    /// <summary>
    /// This is both the spacing between neighbouring pages and the distance of one step, in the
    /// parent's local units.
    /// </summary>
    public float mFImgWidth       = 200.0f;             //一个子传图的宽度(用于移动的)
    public bool mUseAutoRolling;                        //是否开启自动翻滚

    //记录位置信息
    private Vector2 vec2BeginDragPos    = Vector2.zero;
    /// <summary>
    /// Both drag positions are in mParentTran's local space, so the swipe threshold in OnEndDrag
    /// uses the same units as mFImgWidth.
    /// </summary>
    private Vector2 vec2EndDragPos      = Vector2.zero; //由于对移动的数据要求不高，仅仅简单处理
    //记录静态页数的节点位置信息
    private Dictionary<int, Image> pagePointDic = new Dictionary<int, Image>();
    //翻滚标志，防止移动中乱用
    private bool bDeag              = false;
    //当前所显示的index值
    private int nPageIndex          = 0;
    /// <summary>
    /// Holds page indices in their current left-to-right order; only the first and last entries can
    /// be moved across to the other end.
    /// </summary>
    private LinkedList<int> indexLinkList = new LinkedList<int>();

    public override void OnInitUI() {}
    public override void OnShow(params object[] args) {}
    public override void OnHide() {}
    public override void OnClose() {}

    //初始化
    void Start()
    {
        // This only logs and Start carries on, so a missing parent or an empty list fails later,
        // when pages are laid out or moved.
        if (null == mParentTran)
        {
            Debug.LogError("mParentTran的赋值不能为空！");
        }

        if (null == mRectTranList || mRectTranList.Count <= 0)
        {
            Debug.LogError("rectList的赋值不能为空！");
        }

        // The template point is hidden so that only the copies made by CreatePagePoints appear.
        UtilTools.SetActiveSafe(pagePointItem, false);
        CreatePagePoints();
        //初始化时候显示的index值
        nPageIndex      = 0;
        RefreshCurrPagePoint(nPageIndex);

        // 设置值
        if (string.IsNullOrEmpty(strDefaultPagePointImg))
        {
            strDefaultPagePointImg = "GameUIAtlas_VIP_d01";
        }

        if (string.IsNullOrEmpty(strSelectPagePointImg))
        {
            strSelectPagePointImg = "GameUIAtlas_VIP_d02";
        }

        indexLinkList.Clear();
        //设置初始位置值
        Vector3 offsetVec3 = Vector3.zero;
        // Page i starts at x = i * mFImgWidth, e.g. 0, 200 and 400 for three pages of width 200,
        // so page 0 sits at the origin as the shown page.
        for (int i = 0; i < mRectTranList.Count; ++i)
        {
            offsetVec3.x                    = mFImgWidth * i;
            mRectTranList[i].localPosition  = offsetVec3;
            indexLinkList.AddLast(i);
        }

        // The timer name is built from the object name, so carousels with the same object name
        // share one timer and only the first one creates it.
        if (mUseAutoRolling &&
            false == TimerManager.IsHaveTimer(UtilTools.StringBuilder(gameObject.name, "_ScrollPageComponent")))
        {
            //创建定时器，自动滚动翻页
            TimerManager.AddTimerRepeat(UtilTools.StringBuilder(gameObject.name, "_ScrollPageComponent"), 5.0f,
                RepetTimeCallBack);
        }
    }

    void OnDestroy()
    {
        // Stops the auto-roll timer so its callback no longer runs for a destroyed component.
        TimerManager.DestroyTimer(UtilTools.StringBuilder(gameObject.name, "_ScrollPageComponent"));
    }

    //单击鼠标按下
    public void OnPointerDown(PointerEventData eventData)
    {
        Vector2 vec2EventPos = eventData.position;
        vec2BeginDragPos    = Vector2.zero;
        // The start point is taken on pointer down rather than on drag begin, and OnEndDrag
        // compares it with the end point.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(mParentTran, vec2EventPos, eventData.enterEventCamera, out vec2BeginDragPos);
    }

    //拖拽中
    public void OnDrag(PointerEventData eventData)
    {
    }

    //拖拽终止
    public void OnEndDrag(PointerEventData eventData)
    {
        Vector2 vec2EventPos = eventData.position;
        vec2EndDragPos    = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(mParentTran, vec2EventPos, eventData.enterEventCamera, out vec2EndDragPos);
        // A swipe that ends while pages are still tweening is dropped.
        if (bDeag)
        {
            return;
        }
        // A move of more than 20 units to the left steps forward to the next page, and more than
        // 20 to the right steps back; smaller moves do nothing.
        if (vec2EndDragPos.x - vec2BeginDragPos.x < -20.0f)
        {//向右滑动
            PlayerMoveAnim(true);
        }
        else if(vec2EndDragPos.x - vec2BeginDragPos.x > 20.0f)
        {//向左滑动
            PlayerMoveAnim(false);
        }
    }

    //定时器执行
    void RepetTimeCallBack(params object[] args)
    {
        // While a step is running the auto step is skipped; the next tick tries again.
        if (bDeag)
        {
            return;
        }
        PlayerMoveAnim(true);
    }

    //移动动画
    void PlayerMoveAnim(bool bLeft)
    {
        // This flag is cleared only in the last page's OnComplete, so until that tween ends
        // neither swipes nor the timer can start another step.
        bDeag = true;
        // A forward step (bLeft true) shifts every page left by one width, and a backward step
        // shifts every page right.
        float offsetVal = mFImgWidth;
        if (bLeft)
        {
            offsetVal = -mFImgWidth;
        }
        //进行index赋值
        SetCurrPageIndex(bLeft);
        //是否播动画
        for (int i = 0; i < mRectTranList.Count; ++i)
        {
            RectTransform tempRect = mRectTranList[i];
            // Targets are read after SetCurrPageIndex has moved any wrapped page, so that page
            // also tweens from its new place into line.
            Vector3 tempVec3 = tempRect.localPosition;
            tempVec3.x = offsetVal + tempVec3.x;
            if (i != mRectTranList.Count - 1)
            {//非最后一个
                tempRect.transform.DOLocalMove(tempVec3, 0.5f);
            }
            else
            {
                // Only the last page's tween carries the completion work; all tweens last 0.5 s
                // and start together.
                tempRect.transform.DOLocalMove(tempVec3, 0.5f).OnComplete(() =>
                {
                    bDeag = false;
                    //移动完成刷新下页数的图片
                    RefreshCurrPagePoint(nPageIndex);
                    tempRect.localPosition = tempVec3;
                });
            }
        }
    }

    //赋值当前显示的index
    void SetCurrPageIndex(bool bLeft)
    {
        // The sign here is the reverse of PlayerMoveAnim: on a forward step a wrapped page goes
        // one width to the right of the current page, on a backward step one width to the left.
        float offsetVal = mFImgWidth;
        if (false == bLeft)
        {
            offsetVal = -mFImgWidth;
        }

        if (bLeft)
        {//向右滑动切换
            // On a forward step, if the current page is already the rightmost, the leftmost page
            // moves to the right end. With three pages of width 200, after two forward steps the
            // positions are -400, -200, 0, the order is [0,1,2] and nPageIndex is 2. Page 0 then
            // moves to x 200, the order becomes [1,2,0], and the following tween brings page 0 to
            // 0.
            LinkedListNode<int> tempLink = indexLinkList.Last;
            int iValue = tempLink.Value;
            if (iValue == nPageIndex)
            {//需要排序一下
                tempLink = indexLinkList.First;
                int iTempValue = tempLink.Value;
                indexLinkList.RemoveFirst();
                indexLinkList.AddLast(iTempValue);
                //实际位置指向
                Vector3 tempVec3                    = mRectTranList[nPageIndex].localPosition;
                tempVec3.x                           = tempVec3.x + offsetVal;
                mRectTranList[iTempValue].localPosition = tempVec3;
            }

            //边界检测
            if (nPageIndex >= mRectTranList.Count - 1)
            {
                // The index wraps from the last page to 0, matching the page just moved in on the
                // right.
                nPageIndex = 0;
            }
            else
            {
                ++nPageIndex;
            }
        }
        else
        {//向左滑动切换
            // A backward step mirrors the forward one: if the current page is the leftmost, the
            // rightmost page moves to the left end, one width left of the current page.
            LinkedListNode<int> tempLink = indexLinkList.First;
            int iValue = tempLink.Value;
            if (iValue == nPageIndex)
            {//需要排序一下
                tempLink = indexLinkList.Last;
                int iTempValue = tempLink.Value;
                indexLinkList.RemoveLast();
                indexLinkList.AddFirst(iTempValue);
                //实际位置指向
                Vector3 tempVec3                    = mRectTranList[nPageIndex].localPosition;
                tempVec3.x                          = tempVec3.x + offsetVal;
                mRectTranList[iTempValue].localPosition = tempVec3;
            }

            //边界检测
            if (nPageIndex <= 0)
            {
                // The index wraps from 0 to the last page.
                nPageIndex = mRectTranList.Count - 1;
            }
            else
            {
                --nPageIndex;
            }
        }
    }

    //创建相应数量的页数显示节点
    void CreatePagePoints()
    {
        // Without both the template and its root no points are made, so the dictionary stays empty
        // and RefreshCurrPagePoint has nothing to update.
        if (null == pagePointItem || null == pagePointRoot)
        {
            return;
        }

        // Clearing first stops a repeated call from failing on Add with a duplicate key.
        pagePointDic.Clear();
        for (int i = 0; i < mRectTranList.Count; ++i)
        {
            // Makes one point per page, keyed by page index; a copy that fails to instantiate or
            // lacks an Image is skipped, which leaves a gap in the keys.
            GameObject tempItem = GameDefine.Instantice(pagePointItem, pagePointRoot, "PagePointItem", 0);
            if (null == tempItem)
            {
                continue;
            }

            Image tempImg = tempItem.GetComponent<Image>();
            if (null == tempImg)
            {
                continue;
            }

            pagePointDic.Add(i, tempImg);
        }
    }

    //刷新页数显示图片
    void RefreshCurrPagePoint(int nCurrPageIndex)
    {
        // Works on a copy of the keys: the point whose key equals the given index gets the
        // selected image name, and every other point gets the default one.
        List<int> currKeys = pagePointDic.Keys.ToList();
        for (int i = 0; i < currKeys.Count; ++i)
        {
            int tempKey     = currKeys[i];
            Image tempImg   = pagePointDic[tempKey];
            if (null == tempImg)
            {
                continue;
            }
            //赋值图片
            if (currKeys[i] == nCurrPageIndex)
            {
                BindDynamicImage(tempImg, strSelectPagePointImg);
            }
            else
            {
                BindDynamicImage(tempImg, strDefaultPagePointImg);
            }
        }
    }
}
