/*
 * Keeps at most one live instance of each UI panel class, keyed by class name, with settings read
 * from the panel template of the same name. CreateUI either reactivates a registered panel or
 * loads and instantiates its prefab under the UI canvas. It then finds or adds the script,
 * registers it (which runs OnInitUI), sets up canvas sorting and the raycaster, and shows it
 * behind an open animation. CloseUI either hides the panel or unregisters and destroys it,
 * depending on the template's HideNoDestroy, and keeps a stack of Top-layer panels in step.
 * UpdateUIMgr must be called every frame to run the delayed stage change; the bubble tip and
 * loading panel helpers sit on top of the same calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CyroZa;
using PWClientLogic;
using GarteVik;
using ElnoNia;
using JALNEDOR;

namespace View
{
    //UIMgr控制所有的界面对象
    public class UIMgr : SingletonView<UIMgr>
    {
        /// <summary>
        /// Keys are typeof(T).Name or GetType().Name, so two panel classes with the same name would
        /// collide; AddUIList refuses a duplicate key.
        /// </summary>
        private Dictionary<string, UIBase> mUIDic = new Dictionary<string, UIBase>();

        private RectTransform mBubbleTipUp;         //向上的通用提示框
        private RectTransform mUIGlobalFunction;    //UI的全局节点
        private RectTransform mHpFather;            //Hp、所有的气泡，血条，状态icon都放到这个节点之下

        /// <summary>
        /// A stage change is delayed: UpdateUIMgr counts the CD down in seconds and runs
        /// ChangeStageImp once it reaches zero, using these flags and mStageId.
        /// </summary>
        private EChangeStageOption mChangeStageOption;
        private float  mChangeStageCD;

        /// <summary>
        /// Template IDs of Top-layer panels. The count of this stack sets the sorting order of the
        /// next Top panel laid out, and ColseTopPanelManage pops an entry only when it is on top.
        /// </summary>
        private Stack<string> topPanels = new Stack<string>(); 
        private string mStageId = string.Empty;
        public UIMgr()
        {}

        /// <summary>
        /// Returns null when the class has no template, the prefab fails to load or instantiate;
        /// otherwise returns the registered or new instance, whether or not it was shown.
        /// </summary>
        public UIBase CreateUI<T>(bool show = true, params object[] args) where T : UIBase
        {
            string strScriptName = typeof(T).Name;

            UiPanelTpl tpl = TemplateManager.GetTemplateData<UiPanelData>().GetTpl(strScriptName);
            if( null == tpl ) {
                return null;
            }

            // Reuse path: a registered panel is only reactivated and given OnShow again if it is
            // currently inactive. An already active one just logs a warning, and show == false
            // leaves it as it is. The existing instance is returned in every case.
            UIBase ui = Get(strScriptName);
            if( null != ui ) 
            {
                //直接设置激活即可
                if( show )
                {
                    if( !ui.gameObject.activeSelf )
                    {
                        UtilTools.SetActiveSafe(ui.gameObject, true) ;
                        // Layout is reapplied on every reopen, so a Layer > 0 panel has its
                        // raycaster disabled again and a Top panel gets a fresh sorting order.
                        SetUiPrefabLayer(ui.gameObject, tpl);
                        ui.OnShow (args) ;

                        // 动画播放完回调一下   
                        // 播放动画会有一个问题是，开始的时候显示一个全屏的黑色背景，然后动画播放完界面正常，加了一个开关控制显隐背景
                        UIBackground uiBackGround = null;
                        // Without an open animation the raycaster is turned on straight away,
                        // since SetUiPrefabLayer has just disabled it; with one, it waits for the
                        // callback below.
                        if (tpl.OpenPanelAnimType != UIAnimation.EAnimationType.EAT_NULL)
                        {
                            uiBackGround = ui.GetComponentInChildren<UIBackground>(true);
                            if (null != uiBackGround)
                            {
                                UtilTools.SetActiveSafe(uiBackGround.gameObject, false);
                            }
                        }
                        else if(null != ui.GetComponent<UnityEngine.UI.GraphicRaycaster>())
                        {
                            ui.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = true;
                        }

                        
                        // Runs for 0.2 seconds; the callback turns input back on and restores any
                        // background that was hidden for the animation.
                        UIAnimation.PlayUIAnimation(ui.gameObject, tpl.OpenPanelAnimType, 0.2f, () =>
                        {
                            if (null != ui.GetComponent<UnityEngine.UI.GraphicRaycaster>())
                            {
                                ui.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = true;
                            }

                            if (null != uiBackGround)
                            {
                                UtilTools.SetActiveSafe(uiBackGround.gameObject, true);
                            }
                        });
                    }

                    else
                    {
                        UnityEngine.Debug.LogWarningFormat("[程序]=>自检程序规范！不应该频繁刷新[{0}]界面去Show,请参考<UserDelegate>使用方式改进。", strScriptName);
                    }
                }
                
                return ui ;
            }
            
            GameObject target = Singleton<ResourceManager>.Instance.Load(tpl.ResPath) as GameObject;
            if (null == target) {
                return null ;
            };
            
            GameObject new_ui_go = GameObject.Instantiate<GameObject>(target) ;
            if( null == new_ui_go ) {
                return null ;
            }
            
            //设置父节点
            RectTransform rtf = ( new_ui_go.transform as RectTransform);
            // SetParent keeps the world position by default, which changes the local values, so
            // the prefab's own layout values are saved here and written back after reparenting.
            Vector3 tmp_z_pos = rtf.anchoredPosition3D;
            Vector2 tmp_offsetMax = rtf.offsetMax;
            Vector2 tmp_offsetMin = rtf.offsetMin;
            Vector2 tmp_sizeDelta = rtf.sizeDelta;
            rtf.SetParent (Launcher.Inst.uiCanvasTsf) ;
            rtf.localScale = Vector3.one ;
            rtf.localRotation = Quaternion.identity;
            rtf.anchoredPosition3D = tmp_z_pos;
            rtf.offsetMax = tmp_offsetMax;
            rtf.offsetMin = tmp_offsetMin;
            rtf.sizeDelta = tmp_sizeDelta;
            //获取脚本
            Component v = new_ui_go.GetComponent (strScriptName) ;
            if( null == v ) {
                //判断脚本是不是叫这个
                if(tpl.ID.Equals(strScriptName))
                {
                    ui = new_ui_go.AddComponent<T> () as UIBase ;
                }
                else
                {
                    Debug.LogError("脚本和预制件对应出现错误，请检查");
                }

            } else {
                ui = v as UIBase ;
            }
            // Registration binds UICommonBind and calls OnInitUI, so OnInitUI runs once per
            // instance and always before the first OnShow.
            this.AddUIList(ui);
            
            // Layering is applied even when the panel starts hidden, so a Top panel enters the
            // stack at creation time.
            SetUiPrefabLayer(new_ui_go, tpl);
            if( show ) 
            {
                UtilTools.SetActiveSafe(ui.gameObject, true);
                ui.OnShow (args) ;

                // 动画播放完回调一下   
                // 播放动画会有一个问题是，开始的时候显示一个全屏的黑色背景，然后动画播放完界面正常，加了一个开关控制显隐背景
                UIBackground uiBackGround = null;
                if (tpl.OpenPanelAnimType != UIAnimation.EAnimationType.EAT_NULL)
                {
                    uiBackGround = ui.GetComponentInChildren<UIBackground>(true);
                    if (null != uiBackGround)
                    {
                        UtilTools.SetActiveSafe(uiBackGround.gameObject, false);
                    }
                }
                else if (null != ui.GetComponent<UnityEngine.UI.GraphicRaycaster>())
                {
                    ui.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = true;
                }

                UIAnimation.PlayUIAnimation(ui.gameObject, tpl.OpenPanelAnimType, 0.2f, () =>
                {
                    if (null != ui.GetComponent<UnityEngine.UI.GraphicRaycaster>())
                    {
                        ui.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = true;
                    }

                    if (null != uiBackGround)
                    {
                        UtilTools.SetActiveSafe(uiBackGround.gameObject, true);
                    }
                });
            }

            else 
            {
                // A hidden panel stays registered, so a later CreateUI with show set to true takes
                // the reuse path instead of loading again.
                UtilTools.SetActiveSafe(ui.gameObject, false);
            }

            // Fired only for newly created panels; the reuse path returns earlier without raising
            // it.
            OnPanelOpen.ExecuteCalls(strScriptName);

            return ui;
        }


        public UIBase ShowUI<T>() where T : UIBase
        {
            // The same as CreateUI with show set to true and no arguments for OnShow.
            return CreateUI<T>(true);
        }

        //关闭UI
        //bUseAnim是否使用界面关闭动效
        //bForceDestroy不管界面是否缓存，强制销毁
        private void CloseUI(string strScriptName, bool bUseAnim = true,bool bForceDestroy = false)
        {
            // Does nothing when the panel is not registered or has no template, so closing twice
            // or closing an unknown panel is harmless.
            UIBase ui = Get(strScriptName);
            if (null == ui) return;

            UiPanelTpl tpl = TemplateManager.GetTemplateData<UiPanelData>().GetTpl(strScriptName);
            if (tpl == null) 
            {
                return;
            }

            //销毁的话直接调用OnClose
            if (bForceDestroy)
            {
                // Unregistering happens before the object is destroyed, so Get and HasPanel
                // already report no panel while a close animation is still playing.
                OnPanelClose.ExecuteCalls(strScriptName);
                ui.OnClose();
                ui.uiCommonBind = null;
                RemoveUIList(strScriptName);
            }
            else
            {
                //如果不销毁，那么判定一下是要调用OnHide还是OnClose
                //还是在Hide的时候尽量不要执行OnClose里面的内容
                if (tpl.HideNoDestroy == 1)
                {
                    // A HideNoDestroy panel keeps its registration and only gets OnHide;
                    // OnPanelClose and OnClose are not raised for it.
                    ui.OnHide();
                }
                else
                {
                    OnPanelClose.ExecuteCalls(strScriptName);
                    ui.OnClose();
                    ui.uiCommonBind = null;
                    RemoveUIList(strScriptName);
                }
            }

            if( bUseAnim ) 
            {
                UIBackground uiBackGround = null;
                // The background is hidden only when a close animation is configured; the 0.2
                // second animation then decides in its callback between deactivating and
                // destroying.
                if (tpl.ClosePanelAnimType != UIAnimation.EAnimationType.EAT_NULL)
                {
                    uiBackGround = ui.GetComponentInChildren<UIBackground>(true);
                    if (null != uiBackGround)
                    {
                        UtilTools.SetActiveSafe(uiBackGround.gameObject, false);
                    }
                }

                UIAnimation.PlayUIAnimation(ui.gameObject, tpl.ClosePanelAnimType, 0.2f, () =>
                {
                    if (tpl.HideNoDestroy == 1)
                    {
                        UtilTools.SetActiveSafe(ui.gameObject, false);
                    }
                    else
                    {
                        if (null != ui.gameObject)
                        {
                            GameObject.DestroyObject(ui.gameObject);
                        }
                    }
                });
            } 
            else 
            {
                // Without animation, a forced close destroys at once; otherwise HideNoDestroy
                // chooses between deactivation and destruction.
                if( bForceDestroy ) {
                    if( null != ui.gameObject ) {
                        GameObject.DestroyObject(ui.gameObject);
                    }
                } else {
                    if (tpl.HideNoDestroy == 1)
                    {
                        UtilTools.SetActiveSafe(ui.gameObject, false);
                    }
                    else
                    {
                        if (null != ui.gameObject)
                        {
                            GameObject.DestroyObject(ui.gameObject);
                        }
                    }
                }
            }


            // Runs after every close that gets past the template check, so a closed Top panel
            // leaves the stack only if it is on top.
            ColseTopPanelManage(tpl);
        }

        //关闭UI
        //bUseAnim是否使用界面关闭动效
        //bForceDestroy不管界面是否缓存，强制销毁
        public void CloseUI<T>(bool bUseAnim = true, bool bForceDestroy = false) where T : UIBase
        {
            // Uses the same class-name key that CreateUI registered, so T must be the exact panel
            // class and not a base class.
            string scriptName = typeof(T).Name;
            CloseUI(scriptName, bUseAnim, bForceDestroy);
        }

        //关闭所有的界面
        public void CloseAll()
        {
            // The values are copied to a list first because CloseUI removes entries from mUIDic,
            // and changing a Dictionary while enumerating it throws. Each panel is closed without
            // animation and destroyed.
            topPanels.Clear();
            List<UIBase> tempList = mUIDic.Values.ToList();
            for (int i = 0; i < tempList.Count; i++)
            {
                UIBase item = tempList[i];
                if (item != null && !IgnoreForeUninstallUI())
                {
                    CloseUI(item.GetType().Name, false, true);
                }
            }
        }

        //获取某个UI对象
        public UIBase Get<T>() where T : UIBase
        {
            string strScriptName = typeof(T).Name;
            return Get(strScriptName) ;
        }

        /// <summary>
        /// Returns null for a name that was never registered or has already been removed.
        /// </summary>
        public UIBase Get(string strScriptName)
        {
            UIBase ui = null;
            if (mUIDic.TryGetValue (strScriptName, out ui)) 
            {
                return ui ;
            }

            return null ;
        }

        // 当前display上是否有某个面板
        public bool HasPanel<T>() where T : UIBase
        {
            // Uses Unity's null check, so a registered entry whose object has been destroyed
            // counts as absent. A panel that is hidden but still registered counts as present.
            UIBase ui = null;
            if (mUIDic.TryGetValue(typeof(T).Name, out ui))
            {
                if(ui != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Raised with the panel's class name: OnPanelOpen when a new instance is created,
        /// OnPanelClose when a panel is unregistered on close but not when it is only hidden.
        /// </summary>
        public static UserDelegate OnPanelOpen = new UserDelegate();

        public static UserDelegate OnPanelClose = new UserDelegate();

        /// <summary>
        /// Returns false for a duplicate key without calling OnInitUI. UICommonBind is fetched
        /// before OnInitUI so the panel can use it there.
        /// </summary>
        private bool AddUIList(UIBase uiBase)
        {
            string key = uiBase.GetType().Name;
            if( mUIDic.ContainsKey(key) ) 
            {
                return false;
            }
            mUIDic.Add(key, uiBase);

            uiBase.uiCommonBind = uiBase.gameObject.GetComponent<UICommonBind>();
            uiBase.OnInitUI();

            if(null == uiBase.uiCommonBind)
            {
                Debug.LogWarningFormat("[程序]=>自检程序规范！推荐使用<uiCommonBind>的方式制作[{0}]界面，并在<OnInitUI>周期去对控件赋初值。", key);
            }

            return true;
        }

        private bool RemoveUIList(string id)
        {
            if (mUIDic.ContainsKey(id))
            {
                mUIDic.Remove(id);
                return true;
            }
            
            return false;
        }

        //设置界面的层级
        private void SetUiPrefabLayer(GameObject uiPrefab, UiPanelTpl uiPanelTpl)
        {
            // With no template, the prefab keeps whatever canvas settings it was built with.
            if (uiPanelTpl == null)
            {
                return;
            }
  
            //界面会有自己的Canvas
            Canvas uiPrefabCanvas = uiPrefab.GetComponent<Canvas>();
            // A panel without its own Canvas and with Layer <= 0 is left sorted under the parent
            // canvas; Layer > 0 gets its own Canvas added.
            if (null == uiPrefabCanvas)
            {
                if (uiPanelTpl.Layer > 0)
                {
                    uiPrefabCanvas = uiPrefab.AddComponent<Canvas>();
                }
                else
                {
                    //如果这个界面不是特殊界面，就不动它层级设置吧
                    return;
                }
            }

            //添加Raycasthr
            if (uiPanelTpl.Layer > 0)
            {
                // Input stays off until the open animation callback, or until CreateUI turns it on
                // directly when there is no open animation.
                UnityEngine.UI.GraphicRaycaster graphicRaycaster = uiPrefab.GetComponent<UnityEngine.UI.GraphicRaycaster>();
                if (null == graphicRaycaster)
                {
                    graphicRaycaster = uiPrefab.AddComponent<UnityEngine.UI.GraphicRaycaster>();
                }
                //先不接受射线，等界面动画播完再接受射线
                graphicRaycaster.enabled = false;
            }

            //设置每个界面的唯一ID
            string id = uiPanelTpl.ID;               
            // overrideSorting lets this sortingOrder apply independently of the parent canvas.
            uiPrefabCanvas.overrideSorting = true;
            //设置显示层级与数值
            UILayer uiLayer = (UILayer) uiPanelTpl.Layer;

            // Example: the first Top panel gets 4 + 1 = 5 and a second gets 6. Reopening a panel
            // whose ID is already in the stack does not push it again and gets 4 plus the current
            // count.
            if (uiLayer == UILayer.Top)
            {
                if (!topPanels.Contains(id))
                {
                    topPanels.Push(id);
                }
                //4是基础SortingOrder
                int sortingOrder = 4 + topPanels.Count();
                uiPrefabCanvas.sortingOrder = sortingOrder;
            }
            else
            {
                // Non-Top panels use the layer number itself as their order, e.g. Layer 2 gives
                // sortingOrder 2.
                uiPrefabCanvas.sortingOrder = (int) uiPanelTpl.Layer;
            }

        }

        //忽略前端关闭所有界面方法的UI
        //前端手动调用CloseAll方法，部分界面有需要直接显示，有需要长久显示
        private bool IgnoreForeUninstallUI()
        {
            // Returns false, so CloseAll skips no panel.
            return false;
        }

        #region 层级相关
        //层级管理
        //点击界面关闭时调用判定
        private void ColseTopPanelManage(UiPanelTpl tpl)
        {
            // Example: stack [A, B] with B on top. Closing A leaves the stack unchanged, and
            // closing B pops it, leaving A on top.
            if (tpl == null)
            {
                return ;
            }

            if (topPanels.Count > 0)
            {
                string TopPanel = topPanels.Peek();
                if (TopPanel.Equals(tpl.ID))
                {
                    topPanels.Pop();
                }
            }
        }
        #endregion

        #region 气泡提示相关

        public RectTransform bubbleTipUp
        {
            get { return mBubbleTipUp; }
        }

        public RectTransform hpFather
        {
            get { return mHpFather; }
        }
        #endregion


        #region 关卡相关
        /// <summary>
        /// Does nothing while the CD is zero or below. When a positive CD drops to zero or below in
        /// a frame, the stage change runs exactly once.
        /// </summary>
        public void UpdateUIMgr()
        {
            if (mChangeStageCD > 0)
            {
                mChangeStageCD -= Time.deltaTime;
                if (mChangeStageCD <= 0)
                {
                   ChangeStageImp();
                }
            }
        }

        private void ChangeStageImp()
        {
            // Battle with the TO_XXL_PVE flag starts PVE and skips the normal change; any other
            // case asks the stage manager to switch to mStageId.
            if (mStageId == "Battle")
            {
                if ((mChangeStageOption & EChangeStageOption.TO_XXL_PVE) != 0)
                {        
                    LogicStageBattle.StartPVE();
                    return;
                }
            }

            LogicSingleton<ClientLogicCore>.Inst.StageMgr.ChangeState(mStageId, true);   
        }

        public void OnAnyOpertaionImp(GameObject go)
        {
            // Any operation reported here dismisses the bubble tip.
            CloseBubbleTip();
        }
        #endregion

        //显示气泡提示
        // dir方向，target_tsf要作为目标目录对应的UI节点，offset提示框相对于target_tsf的偏移。节点一定要是UIGlobalFunction的子节点
        // 本方法只产出调用，不负责场景切换了要提前调用隐藏
        public RectTransform ShowBubbleTip(EBubbleTipDir dir, RectTransform target_tsf, Vector3 offset, string text_key)
        {
            // Returns null when the global UI node is missing or for any direction other than
            // Down; only Down positions and shows mBubbleTipUp.
            if( null == mUIGlobalFunction) {
                return null;
            }
 
            // The canvas-relative position is the summed anchored positions of target_tsf and its
            // ancestors plus offset; assigning it to anchoredPosition drops z.
            Vector3 wpos = RectTransformUtil.GetCanvasPos(target_tsf) + offset;

            if( dir == EBubbleTipDir.Down )
            {
                UtilTools.SetActiveSafe(mBubbleTipUp.gameObject, true);
                mBubbleTipUp.parent = mUIGlobalFunction;
                mBubbleTipUp.localRotation = Quaternion.identity;
                mBubbleTipUp.localScale = Vector3.one;
                mBubbleTipUp.anchoredPosition = wpos;
                BubbleTipCtrl bt = mBubbleTipUp.GetComponent<BubbleTipCtrl>();
                // The text key is passed on only if the tip object has a BubbleTipCtrl.
                if( null != bt) bt.SetText(text_key);
                return mBubbleTipUp;
            }

            return null;
        }

        //关闭提示框
        public void CloseBubbleTip()
        {
            // Only deactivates the tip; it stays parented where ShowBubbleTip last placed it.
            UtilTools.SetActiveSafe(mBubbleTipUp.gameObject, false);
        }

        public void ShowLoadindPanel(bool show, int nPercent)
        {
            // Hiding closes with animation and without forcing destruction, so the template's
            // HideNoDestroy decides whether the panel is kept.
            if(!show)
            {
                CloseUI<UILoading>(true, false);
                return;
            }

            // Checking Get first means repeated progress updates reuse the panel without going
            // through CreateUI's reuse warning.
            UILoading cc = Get<UILoading>() as UILoading;
            if (null == cc)
            {
                cc = Instance.CreateUI<UILoading>() as UILoading;
            }

            cc.SetProgressPercent(nPercent);
        }
    
    }
}
