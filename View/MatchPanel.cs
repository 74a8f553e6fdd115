/*
 * Drives a match lobby screen whose nested sub-panels are opened in sequence: the first-level
 * button shows panel 2, whose create and join buttons open panel 3 (room setup) or panel 5
 * (room-number keypad), and panel 4 shows a room being waited in. Each OnStartMatchPanel_N method
 * binds that panel's buttons, resets its state and plays the open animation by setting the
 * Animator bools "scale_open" and "scale_close" to opposite values. Room setup keeps the chosen
 * reward currency, player count, time, score and reward entries in fields until Establish sends
 * them through ClientLogicCore. Keypad input builds up a six-digit room number in roomNumberList
 * and frequency, then sends a join request.
 */
using PWClientLogic;
using CyroZa;
using UnityEngine;
using UnityEngine.UI;
using View;

public class MatchPanel : UIBase
{
	private Button Button_Back;

	private Text Text_Warhead;

	private Text Text_Coupon;

	private Button Button_1;

	private Button Button_2;

	private Button Button_3;


	public GameObject MatchPanel_2;

	public GameObject MatchPanel_3;

	public GameObject MatchPanel_4;

	public GameObject MatchPanel_5;

	public Animator PanelAnim2;

	public Button Button_Back2;

	public Button Button_Establish;

	public Button Button_Join;

	public Button Button_Rule;

	public GameObject RulePanel;

	public Button Button_Back2_1;

	public Text Text_Warhead_2;

	public Text Text_Coupon_2;

	public Animator PanelAnim3;

	public Button Button_Back3;

	public Button Establish;

	public Sprite[] gameTypeIcon = new Sprite[2];

	public Button[] gameType = new Button[2];

	public Button[] ButtonGroup_Number = new Button[3];

	public Button[] ButtonGroup_Time = new Button[3];

	public Button[] ButtonGroup_Fraction = new Button[3];

	public GameObject Group_RewardObj;

	/// <summary>
	/// Filled by LoadRoomEypadVolue from the keypad's children; index i holds the button that types
	/// digit i.
	/// </summary>
	private Button[] buttons_volue = new Button[10];

	/// <summary>
	/// Reward currency for a new room: 0 means coupons and any other value means bombs. SetGameType
	/// flips it, and it selects both the icon sprite and the balance that OnClick_Establish checks.
	/// </summary>
	private int gameTypeVolue;

	/// <summary>
	/// Starts at 2, the same value as Group_NumberVolue[0], so the first two reward slots are shown
	/// before any player-count button is pressed.
	/// </summary>
	private int palyerCount = 2;

	/// <summary>
	/// Minutes option taken from Group_TimeVolue; OnClick_Establish multiplies it by 60 before
	/// sending.
	/// </summary>
	private long palyerTime = 1L;

	private long palyerFractin = 1000L;

	/// <summary>
	/// Total of all visible reward inputs, rebuilt by GetPlayerRewardInfo on each Establish click.
	/// </summary>
	private long palyerRewardSum;

	private int[] Group_NumberVolue = new int[3];

	private long[] Group_TimeVolue = new long[3];

	private long[] Group_FractionVolue = new long[3];

	private InputField[] ButtonGroup_Reward = new InputField[4];

	/// <summary>
	/// One "Coupon,&lt;amount&gt;" or "Bomb,&lt;amount&gt;" entry for each visible reward slot that
	/// is not empty, sent with the create request.
	/// </summary>
	private System.Collections.Generic.List<string> RewardInfo = new System.Collections.Generic.List<string>();

	/// <summary>
	/// Grid spacing for the reward group, indexed 0, 1 and 2 for player counts 2, 3 and 4.
	/// </summary>
	public Vector2[] Awardjianju = new Vector2[3];

	public Animator PanelAnim4;

	public Button Button_Back4;

	public Button KAISH;

	public GameObject Text_Wait;

	public Text roomNumber;

	public Text playerTime4;

	public Text palyerFractin4;

	public GameObject RewardGridobj4;

	public GameObject PlayerInfo4;

	/// <summary>
	/// Not read or written by any code in this class.
	/// </summary>
	private int LoopWork;

	public Animator PanelAnim5;

	public Button Button_Back5;

	public GameObject ButtonGroup;

	public GameObject TextGroup;

	public Button deleteAll;

	public Button deleteOne;

	private Text[] Text_Password = new Text[6];

	private int roomNumberVolue;

	/// <summary>
	/// Digits typed on the keypad, in order; it always holds exactly frequency entries.
	/// </summary>
	private System.Collections.Generic.List<int> roomNumberList = new System.Collections.Generic.List<int>();

	/// <summary>
	/// Number of password slots filled so far, from 0 to Text_Password.Length.
	/// </summary>
	private int frequency;

	public override void OnInitUI()
	{
		// Without the bind component no controls are looked up and no handlers are bound.
		if (null == this.uiCommonBind)
		{
			return;
		}
		this.Button_Back = this.uiCommonBind.Get<Button>("btnClose");
		this.Text_Warhead = this.uiCommonBind.Get<Text>("textWarhead");
		this.Text_Coupon = this.uiCommonBind.Get<Text>("textCoupon");
		this.Button_1 = this.uiCommonBind.Get<Button>("Button_1");
		this.Button_2 = this.uiCommonBind.Get<Button>("Button_2");
		this.Button_3 = this.uiCommonBind.Get<Button>("Button_3");
		base.BindButton(this.Button_Back, new PointerClickListener.VoidDelegate(OnClick_Button_Back), UIBase.ButtonAniType.shake);
		base.BindButton(this.Button_1, new PointerClickListener.VoidDelegate(OnClick_Button_1));
		base.BindButton(this.Button_2, new PointerClickListener.VoidDelegate(OnClick_Button_2));
		base.BindButton(this.Button_3, new PointerClickListener.VoidDelegate(OnClick_Button_3));
	}

	public override void OnShow(params object[] args)
	{
		// The lobby takes the place of MainPanel; OnClose creates it again.
		UIMgr.Instance.CloseUI<MainPanel>();
		LoadPlayerInfo();
	}

	public override void OnHide()
	{
	}

	public override void OnClose()
	{
		UIMgr.Instance.CreateUI<MainPanel>();
	}

	/// <summary>
	/// Copies the current coupon and bomb balances into both the top-level texts and the panel 2
	/// texts, so both show the same numbers.
	/// </summary>
	public void LoadPlayerInfo()
	{
		long coupon = ClientLogicCore.Inst.GetCoupon();
		long bomb = ClientLogicCore.Inst.GetBomb();
		Text_Coupon.text = coupon.ToString();
		Text_Warhead.text = bomb.ToString();
		Text_Coupon_2.text = coupon.ToString();
		Text_Warhead_2.text = bomb.ToString();
	}

	public void SetMatchBack()
	{
		// Hides every sub-panel before closing, so the next open starts at the first level.
		UtilTools.SetActiveSafe(MatchPanel_2, false);
		UtilTools.SetActiveSafe(MatchPanel_3, false);
		UtilTools.SetActiveSafe(MatchPanel_4, false);
		UtilTools.SetActiveSafe(MatchPanel_5, false);
		UIMgr.Instance.CloseUI<MatchPanel>();
	}

	private void OnClick_Button_Back(GameObject go)
	{
		SetMatchBack();
	}

	private void OnClick_Button_1(GameObject go)
	{
		// While the client blocks all operations, a one-button hint box appears and panel 2 stays
		// closed.
		if (ClientLogicCore.Inst.mForbidAllClientOp)
		{
			string strHint = "服务器即将关服，稍后请重新登录！";
			TipsManagerPanel.BoxTipText("CommonPanel_0001", strHint, TipsManagerPanel.ButtonNumType.UseOneButton);
		}
		else
		{
			GameDefine.SetActiveSafe(MatchPanel_2, true);
			OnStartMatchPanel_2();
		}
	}

	private void OnClick_Button_2(GameObject go)
	{
	}

	private void OnClick_Button_3(GameObject go)
	{
	}

	private void OnStartMatchPanel_2()
	{
		// Buttons are bound again each time panel 2 opens. Any exception is logged, and the
		// balances are still refreshed and the panel still animates open.
		try
		{
			base.BindButton(Button_Back2, new PointerClickListener.VoidDelegate(OnClick_Button_Back2));
			base.BindButton(Button_Establish, new PointerClickListener.VoidDelegate(OnClick_Button_Establish));
			base.BindButton(Button_Join, new PointerClickListener.VoidDelegate(OnClick_Button_Button_Join));
			base.BindButton(Button_Rule, new PointerClickListener.VoidDelegate(OnClick_Button_Rule));
			base.BindButton(Button_Back2_1, new PointerClickListener.VoidDelegate(OnClick_Button_Back2_1));
		}
		catch (System.Exception stError)
		{
			LogHelper.ErrorFormat("Exp " + stError.ToString());
		}
		LoadPlayerInfo();
		this.PanelAnim2.SetBool("scale_open", true);
		this.PanelAnim2.SetBool("scale_close", false);
	}

	private void OnClick_Button_Back2_1(GameObject go)
	{
		// Only the closing animation is requested here; the RulePanel object is not deactivated.
		Animator component = this.RulePanel.GetComponent<Animator>();
		component.SetBool("scale_open", false);
		component.SetBool("scale_close", true);
	}

	private void OnClick_Button_Back2(GameObject go)
	{
		this.PanelAnim2.SetBool("scale_open", false);
		this.PanelAnim2.SetBool("scale_close", true);
	}

	private void OnClick_Button_Rule(GameObject go)
	{
		Animator component = this.RulePanel.GetComponent<Animator>();
		component.SetBool("scale_open", true);
		component.SetBool("scale_close", false);
		// Flags are set before activation, so the Animator starts in its open state as the panel
		// appears.
		GameDefine.SetActiveSafe(this.RulePanel, true);
	}

	private void OnClick_Button_Establish(GameObject go)
	{
		// Creating a room and joining one are both gated by the same VIP table check.
		if (!GetVIPMatchCondition())
		{
			string format = TextManager.GetString("MatchPanel_01", 3);
			TipsManagerPanel.BoxTipText("CommonPanel_0001", format, TipsManagerPanel.ButtonNumType.UseOneButton);
			return;
		}
		GameDefine.SetActiveSafe(this.MatchPanel_3, true);
		OnStartMatchPanel_3();
	}

	private void OnClick_Button_Button_Join(GameObject go)
	{
		if (!GetVIPMatchCondition())
		{
			string format = TextManager.GetString("MatchPanel_01", 3);
			TipsManagerPanel.BoxTipText("CommonPanel_0001", format, TipsManagerPanel.ButtonNumType.UseOneButton);
			return;
		}
		GameDefine.SetActiveSafe(MatchPanel_5, true);
		OnStartMatchPanel_5();
	}

	/// <summary>
	/// Scans every VipCfg row and returns MatchPanelLock from the row whose VipLevel equals the
	/// player's level. If several rows match, the last one wins; if none match, the result is
	/// false.
	/// </summary>
	private bool GetVIPMatchCondition()
	{
		bool result = false;
		DataVessel vipCfg = ClientLogicCore.Inst.vipCfg;
		int num = vipCfg.TableGetRowCount("VipCfg");
		for (int i = 0; i < num; i++)
		{
			int num2 = vipCfg.TableFieldGetInt("VipCfg", i, "VipLevel");
			if (ClientLogicCore.Inst.Vip_GetLevel() == num2)
			{
				result = vipCfg.TableFieldGetBool("VipCfg", i, "MatchPanelLock");
			}
		}
		return result;
	}

	private void OnStartMatchPanel_3()
	{
		try
		{
			base.BindButton(Button_Back3, new PointerClickListener.VoidDelegate(OnClick_Button_Back3));
			base.BindButton(Establish, new PointerClickListener.VoidDelegate(OnClick_Establish));
			base.BindButton(gameType[0], new PointerClickListener.VoidDelegate(SetGameType));
			base.BindButton(gameType[1], new PointerClickListener.VoidDelegate(SetGameType));
		}
		catch (System.Exception stError)
		{
			LogHelper.ErrorFormat("Exp " + stError.ToString());
		}
		// Spacing starts at the two-player value, in line with SetRoomInitialize showing slots for
		// the current palyerCount.
		GridLayoutGroup component = Group_RewardObj.GetComponent<GridLayoutGroup>();
		component.spacing = Awardjianju[0];
		SetRoomInitialize();
		this.PanelAnim3.SetBool("scale_open", true);
		this.PanelAnim3.SetBool("scale_close", false);
	}

	private void SetRoomInitialize()
	{
		// Player-count, time and score rows each have exactly three buttons, bound to the shared
		// selection handlers.
		for (int i = 0; i < 3; i++)
		{
			base.BindButton(ButtonGroup_Number[i], new PointerClickListener.VoidDelegate(SetButtonGroup_Number));
			base.BindButton(ButtonGroup_Time[i], new PointerClickListener.VoidDelegate(SetButtonGroup_Time));
			base.BindButton(ButtonGroup_Fraction[i], new PointerClickListener.VoidDelegate(SetButtonGroup_Fraction));
		}
		for (int j = 0; j < ButtonGroup_Reward.Length; j++)
		{
			GameObject gameObject = Group_RewardObj.transform.GetChild(j).gameObject;
			// Slots below palyerCount are activated. Slots at or above it are left in whatever
			// active state they already have, and every slot's input is cleared.
			if (j < palyerCount)
			{
				GameDefine.SetActiveSafe(gameObject, true);
			}
			// The four reward slots are the group's first four children, each with a child named
			// "InputField".
			ButtonGroup_Reward[j] = gameObject.transform.Find("InputField").GetComponent<InputField>();
			ButtonGroup_Reward[j].text = string.Empty;
			SetPlayerRewardIcon(this.gameTypeVolue);
		}
		// Each button index maps to a value: index 1 gives 3 players, 2 minutes or 2000 score.
		Group_NumberVolue[0] = 2;
		Group_NumberVolue[1] = 3;
		Group_NumberVolue[2] = 4;
		Group_TimeVolue[0] = 1L;
		Group_TimeVolue[1] = 2L;
		Group_TimeVolue[2] = 3L;
		Group_FractionVolue[0] = 1000L;
		Group_FractionVolue[1] = 2000L;
		Group_FractionVolue[2] = 3000L;
	}

	private void OnClick_Button_Back3(GameObject go)
	{
		this.PanelAnim3.SetBool("scale_open", false);
		this.PanelAnim3.SetBool("scale_close", true);
	}

	private void OnClick_Establish(GameObject go)
	{
		// Stops with a warning when a visible slot is empty or the first slot is 0. Because of
		// this, GetPlayerRewardInfo only sees non-empty text in visible slots.
		if (!GetRewardCountBool())
		{
			return;
		}
		GetPlayerRewardInfo();
		long coupon = ClientLogicCore.Inst.GetCoupon();
		long bomb = ClientLogicCore.Inst.GetBomb();
		// The total is compared only with the balance of the selected currency. For example, with
		// type 0, 3 coupons held and rewards of 2 and 2, the total of 4 triggers the coupon
		// warning.
		if (this.gameTypeVolue == 0)
		{
			if (palyerRewardSum > coupon)
			{
				string text = MultiTextMgr.FormatStringByKey("ExchangeTipsPanel3_no");
				TipsManagerPanel.ShowWarningTipText(text);
				return;
			}
		}
		else if (this.palyerRewardSum > bomb)
		{
			string text2 = MultiTextMgr.FormatStringByKey("MatchTipsPanel1_02");
			TipsManagerPanel.ShowWarningTipText(text2);
			return;
		}
		if (palyerRewardSum <= coupon || palyerRewardSum <= bomb)
		{
			// Time is sent multiplied by 60, so time option 2 sends 120, along with the player
			// count, score and reward entries.
			ClientLogicCore.Instance.ReqCreateRewardRace(this.gameTypeVolue.ToString(), this.palyerCount, this.palyerTime * 60, 100L, this.palyerFractin, this.RewardInfo);
		}
	}

	/// <summary>
	/// The clicked object is not read; either button flips the type. Child 0 and child 1 of each
	/// type button are toggled in opposite ways to show which type is selected.
	/// </summary>
	private void SetGameType(GameObject go)
	{
		GameObject gameObject = gameType[0].transform.GetChild(0).gameObject;
		GameObject gameObject2 = gameType[0].transform.GetChild(1).gameObject;
		GameObject gameObject3 = gameType[1].transform.GetChild(0).gameObject;
		GameObject gameObject4 = gameType[1].transform.GetChild(1).gameObject;
		if (this.gameTypeVolue == 0)
		{
			GameDefine.SetActiveSafe(gameObject3, true);
			GameDefine.SetActiveSafe(gameObject4, false);
			GameDefine.SetActiveSafe(gameObject, false);
			GameDefine.SetActiveSafe(gameObject2, true);
			this.gameTypeVolue = 1;
		}
		else
		{
			GameDefine.SetActiveSafe(gameObject3, false);
			GameDefine.SetActiveSafe(gameObject4, true);
			GameDefine.SetActiveSafe(gameObject, true);
			GameDefine.SetActiveSafe(gameObject2, false);
			this.gameTypeVolue = 0;
		}
		// Every reward slot's icon is switched to gameTypeIcon[0] or gameTypeIcon[1] to match the
		// new type.
		SetPlayerRewardIcon(this.gameTypeVolue);
	}

	private void SetButtonGroup_Number(GameObject go)
	{
		// Works like a radio group. In the clicked button child 1 is hidden and child 2 is shown,
		// while every other button gets the reverse. Only the clicked button's value is stored.
		for (int i = 0; i < ButtonGroup_Number.Length; i++)
		{
			GameObject gameObject = ButtonGroup_Number[i].gameObject.transform.GetChild(1).gameObject;
			GameObject gameObject2 = ButtonGroup_Number[i].gameObject.transform.GetChild(2).gameObject;
			if (go == ButtonGroup_Number[i].gameObject)
			{
				GameDefine.SetActiveSafe(gameObject, false);
				GameDefine.SetActiveSafe(gameObject2, true);
				palyerCount = Group_NumberVolue[i];
				// Changes the visible reward slots at once, so validation and totals follow the
				// new count.
				SetPlayerTrench(palyerCount);
			}
			else
			{
				GameDefine.SetActiveSafe(gameObject, true);
				GameDefine.SetActiveSafe(gameObject2, false);
			}
		}
	}

	/// <summary>
	/// For a count of 3, spacing is set to Awardjianju[1], children 0 to 2 are shown and all later
	/// children are hidden. For a count outside 2 to 4, the spacing is left unchanged.
	/// </summary>
	private void SetPlayerTrench(long palyerCount)
	{
		int num = (int)palyerCount;
		GridLayoutGroup component = Group_RewardObj.GetComponent<GridLayoutGroup>();
		if (num == 2)
		{
			component.spacing = Awardjianju[0];
		}
		else if (num == 3)
		{
			component.spacing = Awardjianju[1];
		}
		else if (num == 4)
		{
			component.spacing = Awardjianju[2];
		}
		for (int i = 0; i < Group_RewardObj.transform.childCount; i++)
		{
			GameObject gameObject = Group_RewardObj.transform.GetChild(i).gameObject;
			if (i < num)
			{
				GameDefine.SetActiveSafe(gameObject, true);
			}
			else
			{
				GameDefine.SetActiveSafe(gameObject, false);
			}
		}
	}

	private void SetPlayerRewardIcon(int gameTypeVolue)
	{
		// Assumes every child of the reward group has an "Image/Image_Icon" path.
		for (int i = 0; i < Group_RewardObj.transform.childCount; i++)
		{
			GameObject gameObject = Group_RewardObj.transform.GetChild(i).gameObject;
			Image component = gameObject.transform.Find("Image/Image_Icon").GetComponent<Image>();
			component.sprite = gameTypeIcon[gameTypeVolue];
		}
	}

	/// <summary>
	/// Same radio-group pattern as the player-count row, storing the minutes option in palyerTime.
	/// </summary>
	private void SetButtonGroup_Time(GameObject go)
	{
		for (int i = 0; i < ButtonGroup_Time.Length; i++)
		{
			GameObject gameObject = ButtonGroup_Time[i].gameObject.transform.GetChild(1).gameObject;
			GameObject gameObject2 = ButtonGroup_Time[i].gameObject.transform.GetChild(2).gameObject;
			if (go == ButtonGroup_Time[i].gameObject)
			{
				GameDefine.SetActiveSafe(gameObject, false);
				GameDefine.SetActiveSafe(gameObject2, true);
				palyerTime = Group_TimeVolue[i];
			}
			else
			{
				GameDefine.SetActiveSafe(gameObject, true);
				GameDefine.SetActiveSafe(gameObject2, false);
			}
		}
	}

	/// <summary>
	/// Same radio-group pattern, storing the chosen score from Group_FractionVolue in
	/// palyerFractin.
	/// </summary>
	private void SetButtonGroup_Fraction(GameObject go)
	{
		for (int i = 0; i < ButtonGroup_Fraction.Length; i++)
		{
			GameObject gameObject = ButtonGroup_Fraction[i].gameObject.transform.GetChild(1).gameObject;
			GameObject gameObject2 = ButtonGroup_Fraction[i].gameObject.transform.GetChild(2).gameObject;
			if (go == ButtonGroup_Fraction[i].gameObject)
			{
				GameDefine.SetActiveSafe(gameObject, false);
				GameDefine.SetActiveSafe(gameObject2, true);
				palyerFractin = Group_FractionVolue[i];
			}
			else
			{
				GameDefine.SetActiveSafe(gameObject, true);
				GameDefine.SetActiveSafe(gameObject2, false);
			}
		}
	}

	/// <summary>
	/// Resets the total and the entry list, then scans visible slots only. Slot i of the group is
	/// assumed to match ButtonGroup_Reward[i].
	/// </summary>
	private void GetPlayerRewardInfo()
	{
		palyerRewardSum = 0L;
		string text = string.Empty;
		RewardInfo.Clear();
		for (int i = 0; i < Group_RewardObj.transform.childCount; i++)
		{
			GameObject gameObject = Group_RewardObj.transform.GetChild(i).gameObject;
			if (gameObject.activeSelf)
			{
				if (this.gameTypeVolue == 0)
				{
					text = UtilTools.StringBuilder("Coupon,", ButtonGroup_Reward[i].text);
				}
				else
				{
					text = UtilTools.StringBuilder("Bomb,", ButtonGroup_Reward[i].text);
				}
				if (ButtonGroup_Reward[i].text != string.Empty)
				{
					RewardInfo.Add(text);
				}
				// Values typed as 100 and 50 give a total of 150, which OnClick_Establish compares
				// with the selected balance.
				palyerRewardSum += long.Parse(ButtonGroup_Reward[i].text);
			}
		}
	}

	/// <summary>
	/// Every visible slot must contain text, and only slot 0 must also be non-zero. The scan stops
	/// at the first failure and shows its warning.
	/// </summary>
	private bool GetRewardCountBool()
	{
		for (int i = 0; i < Group_RewardObj.transform.childCount; i++)
		{
			GameObject gameObject = Group_RewardObj.transform.GetChild(i).gameObject;
			if (gameObject.activeSelf)
			{
				if (ButtonGroup_Reward[i].text == string.Empty)
				{
					string text = MultiTextMgr.FormatStringByKey("MatchTipsPanel1_01");
					TipsManagerPanel.ShowWarningTipText(text);
					return false;
				}
				if (i == 0)
				{
					int num = int.Parse(ButtonGroup_Reward[i].text);
					if (num == 0)
					{
						string text2 = MultiTextMgr.FormatStringByKey("MatchTipsPanel3_05");
						TipsManagerPanel.ShowWarningTipText(text2);
						return false;
					}
				}
			}
		}
		return true;
	}

	public void OnStartMatchPanel_4()
	{
		try
		{
			base.BindButton(Button_Back4, new PointerClickListener.VoidDelegate(OnClick_Button_Back4));
			base.BindButton(KAISH, new PointerClickListener.VoidDelegate(OnClick_KAISH));
		}
		catch (System.Exception stError)
		{
			LogHelper.ErrorFormat("Exp " + stError.ToString());
		}
		// Starts the polling coroutine that refreshes the room display.
		TaskManager.Instance.CreateTask(LoopWorkLoadMatchRoomInfo());
		this.PanelAnim4.SetBool("scale_open", true);
		this.PanelAnim4.SetBool("scale_close", false);
	}

	private void OnClick_Button_Back4(GameObject go)
	{
		// Leaving and starting a room only send requests here; this panel does not hide or change
		// itself.
		ClientLogicCore.Inst.ReqQuitRewardRace();
	}

	private void OnClick_KAISH(GameObject go)
	{
		ClientLogicCore.Inst.ReqStartRewardRace();
	}

	/// <summary>
	/// Every 0.2 seconds, while panel 4 is active and the client holds room state, that state is
	/// passed to MatchManager. The loop never ends on its own.
	/// </summary>
	private System.Collections.IEnumerator LoopWorkLoadMatchRoomInfo()
	{
		while (true)
		{
			if (null != MatchPanel_4 && MatchPanel_4.activeSelf)
			{
				DataVessel dataVessel = ClientLogicCore.Inst.rewardRaceRoomState;
				if (dataVessel != null)
				{
					MatchManager.Instance.SetMatchPanel(dataVessel);
				}
			}
			yield return new WaitForSeconds(0.2f);
		}
	}

	private void OnStartMatchPanel_5()
	{
		try
		{
			base.BindButton(Button_Back5, new PointerClickListener.VoidDelegate(OnClick_Button_Back5));
			base.BindButton(deleteAll, new PointerClickListener.VoidDelegate(OnClick_deleteAll));
			base.BindButton(deleteOne, new PointerClickListener.VoidDelegate(OnClick_deleteOne));
		}
		catch (System.Exception stError)
		{
			LogHelper.ErrorFormat("Exp " + stError.ToString());
		}
		// The typed number is cleared before the keypad and password slots are rebound, so the
		// keypad always reopens empty.
		SetInitialize();
		LoadRoomEypadVolue();
		this.PanelAnim5.SetBool("scale_open", true);
		this.PanelAnim5.SetBool("scale_close", false);
	}

	private void OnClick_Button_Back5(GameObject go)
	{
		this.PanelAnim5.SetBool("scale_open", false);
		this.PanelAnim5.SetBool("scale_close", true);
	}

	private void LoadRoomEypadVolue()
	{
		for (int i = 0; i < buttons_volue.Length; i++)
		{
			// The keypad's ten buttons are its first ten children. Each button's child index is
			// stored as the digit it types, so child 0 types 0.
			buttons_volue[i] = this.ButtonGroup.transform.GetChild(i).GetComponent<Button>();
			Data data = buttons_volue[i].gameObject.GetComponent<Data>();
			if (null == data)
			{
				data = buttons_volue[i].gameObject.AddComponent<Data>();
			}
			data.IData = i;
			base.BindButton(buttons_volue[i], OnClick_RoomEypadVolue);
		}
		// The six password texts are the first six children of TextGroup and are cleared here.
		for (int j = 0; j < Text_Password.Length; j++)
		{
			Text_Password[j] = TextGroup.transform.GetChild(j).GetComponent<Text>();
			Text_Password[j].text = string.Empty;
		}
	}

	private void OnClick_RoomEypadVolue(GameObject obj)
	{
		int iData = obj.GetComponent<Data>().IData;
		// Once all six slots are filled, further key presses are ignored until a digit is deleted.
		if (frequency < Text_Password.Length)
		{
			roomNumberList.Add(iData);
			Text_Password[frequency].text = iData.ToString();
			frequency++;
			if (frequency == Text_Password.Length)
			{
				// The six digits are joined and parsed as one number, so typing 0,1,2,3,4,5 sends
				// 12345 and the leading zero is lost. The join request goes out as the sixth digit
				// is typed.
				roomNumberVolue = int.Parse(GetRoomNumberInfo());
				ClientLogicCore.Inst.ReqJoinReqCreateRewardRace(roomNumberVolue);
			}
		}
	}

	/// <summary>
	/// Joins the digits in the order they were typed, with no separator.
	/// </summary>
	private string GetRoomNumberInfo()
	{
		string text = string.Empty;
		for (int i = 0; i < roomNumberList.Count; i++)
		{
			text = UtilTools.StringBuilder(text, roomNumberList[i]);
		}
		return text;
	}

	private void OnClick_deleteOne(GameObject go)
	{
		// When nothing has been typed this does nothing. Otherwise it removes the last digit and
		// clears its slot, keeping roomNumberList and frequency in step.
		if (frequency - 1 >= 0)
		{
			roomNumberList.RemoveAt(frequency - 1);
			Text_Password[frequency - 1].text = string.Empty;
			frequency--;
			if (frequency < 0)
			{
				frequency = 0;
			}
		}
	}

	private void OnClick_deleteAll(GameObject go)
	{
		SetInitialize();
	}

	/// <summary>
	/// Clears the typed digits and all six password slots, looks the slots up again, and resets the
	/// count and the stored room number to 0.
	/// </summary>
	private void SetInitialize()
	{
		roomNumberList.Clear();
		for (int i = 0; i < Text_Password.Length; i++)
		{
			Text_Password[i] = TextGroup.transform.GetChild(i).GetComponent<Text>();
			Text_Password[i].text = string.Empty;
		}
		frequency = 0;
		roomNumberVolue = 0;
	}
}
