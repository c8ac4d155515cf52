/*
 * Runs the daily reward wheel: it picks candidate rewards, animates them onto wheel slots, spins
 * the wheel to a preselected slot, pays out and offers a retry. Start keeps the inspector options
 * that can currently be unlocked, draws one gold option per slot by weight, and deals all options
 * onto randomly ordered elements. ChooseOptions runs a second later: it moves the drawn elements
 * to their nearest slots, records each slot's option in m_FinalOptions and picks the winning slot
 * by m_Weight_toGet. EnableWheel then passes that slot's angle to the wheel. WheelDone shows the
 * slot nearest m_Top, OnClick_Collect grants it, and a retry closes this window and opens a fresh
 * one.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections.Generic;
using SpilGames.Unity;
using SpilGames.Unity.Helpers;
using DaltaZo;
using RenneVan;

public class DailyRewardPopup : Window {

	/// <summary>
	/// One possible reward from the inspector. m_Weight_toList is how many times it is repeated in
	/// the draw for a wheel slot, and m_Weight_toGet is how many times it is repeated in the draw
	/// for the winning slot.
	/// </summary>
	[Serializable]
	public class DailyRewardOption {
		public ResourceType m_Type;

		public RewardType m_RewardType;

		public int m_Count;

		[HideInInspector]
		public PropData m_RewardData_Props;

		public int m_Weight_toList = 1;

		public int m_Weight_toGet = 1;
	}

	[Header("Daily Reward Popup")]
	public DailyRewardOption[] m_Options;

	/// <summary>
	/// One wheel slot per entry. The count sets how many options are drawn and how the full turn is
	/// split into angles.
	/// </summary>
	public Transform[] m_Positions;

	public DailyRewardElement[] m_Elements;

	public GameObject[] m_SelectObjs;

	public DailyRewardWheel m_Wheel;

	public Transform m_Top;



	[Header("Instructions")]
	public GameObject m_SpinObj;

	public GameObject m_RewardObj;

	public GameObject m_SpinAgainObj;

	public EventButton m_BtnSpinAgain;

	public EventButton m_BtnVideo;

	public TextMeshProUGUI m_RetryCost;



	[Header("Reward")]
	public Image m_IconReward;

	public TextMeshProUGUI m_CountReward;

	public Transform m_3DReward;



	[Header("Localization")]
	public TextMeshProUGUI m_TitleLabel;

	public TextMeshProUGUI m_InstructionLabel;

	public TextMeshProUGUI m_CongratulationLabel;

	public TextMeshProUGUI m_CollectLabel;

	public TextMeshProUGUI m_SpinAgainLabel;

	public TextMeshProUGUI m_ExitLabel;

	DailyRewardOption m_Win;

	/// <summary>
	/// Element whose slot the wheel is told to stop on, chosen in ChooseOptions.
	/// </summary>
	DailyRewardElement ForceReward;

	/// <summary>
	/// Stop angle for ForceReward's slot: slot index times 360 divided by the slot count, using
	/// integer division.
	/// </summary>
	float mForceAngle;

	int mIconLeftPos = -35;

	ConfirmationPopup m_ActiveConfirmationPopup;

	float m_TimeChooseOption = 1f;

	/// <summary>
	/// Only copied onto the replacement window when spinning again.
	/// </summary>
	bool mBankFullShown;

	/// <summary>
	/// Option for each slot index, filled in ChooseOptions and read by WheelDone.
	/// </summary>
	List<DailyRewardOption> m_FinalOptions = new List<DailyRewardOption>();

	/// <summary>
	/// Options drawn in Start for the wheel slots. ChooseOptions checks membership in this list by
	/// reference to decide which elements stay.
	/// </summary>
	List<DailyRewardOption> m_Choises = new List<DailyRewardOption>();

	/// <summary>
	/// The retry cost shown is DailyRetryCost times this value.
	/// </summary>
	private int mDailyCostMultiplier = 5;

	protected override void Awake() {
		base.Awake();
		m_SpinObj.SetActive(true);
		m_RewardObj.SetActive(false);
		m_SpinAgainObj.SetActive(false);
	}

	protected override void Start() {
		base.Start();
		m_TitleLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_DailyReward_Title);
		m_InstructionLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_DailyReward_Explanation);
		m_CongratulationLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_DailyReward_Congratulations);
		m_CollectLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_DailyReward_Collect);
		m_SpinAgainLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_DailyReward_SpinAgain);
		m_ExitLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_DailyReward_Exit);
		// Only options that pass CheckUnlockOption take part. For Props, that check also picks the
		// concrete prop.
		List<DailyRewardOption> _optionsA = new List<DailyRewardOption>();
		for (int i = 0; i < m_Options.Length; i++) {
			if (CheckUnlockOption(m_Options[i])) {
				_optionsA.Add(m_Options[i]);
			}
		}
		m_Choises = new List<DailyRewardOption>();
		List<DailyRewardOption> _optionsB = new List<DailyRewardOption>();
		List<DailyRewardOption> _optionsC = new List<DailyRewardOption>();
		List<DailyRewardOption> _optionsD = new List<DailyRewardOption>();
		List<DailyRewardOption> _optionsDForce = new List<DailyRewardOption>();
		List<DailyRewardOption> _optionsCForce = new List<DailyRewardOption>();
		List<DailyRewardOption> _optionsEForce = new List<DailyRewardOption>();
		List<DailyRewardOption> _optionsFood = new List<DailyRewardOption>();
		List<DailyRewardOption> _optionsFoodForce = new List<DailyRewardOption>();
		// Options are sorted by type, checked in the order Food, Gold, Tokens, then any reward
		// type. Each Force list repeats an option m_Weight_toList times, so Random.Range over it
		// is a weighted draw: weights 1 and 3 give chances of 1 in 4 and 3 in 4.
		for (int j = 0; j < _optionsA.Count; j++) {
			if (_optionsA[j].m_Type == ResourceType.Food) {
				_optionsFood.Add(_optionsA[j]);
				for (int l = 0; l < _optionsA[j].m_Weight_toList; l++) {
					_optionsFoodForce.Add(_optionsA[j]);
				}
			}
			else if (_optionsA[j].m_Type == ResourceType.Gold) {
				_optionsC.Add(_optionsA[j]);
				for (int m = 0; m < _optionsA[j].m_Weight_toList; m++) {
					_optionsCForce.Add(_optionsA[j]);
				}
			}
			else if (_optionsA[j].m_Type == ResourceType.Tokens) {
				_optionsD.Add(_optionsA[j]);
				for (int k = 0; k < _optionsA[j].m_Weight_toList; k++) {
					_optionsDForce.Add(_optionsA[j]);
				}
			}
			else if (_optionsA[j].m_RewardType != RewardType.None) {
				_optionsB.Add(_optionsA[j]);
				for (int i = 0; i < _optionsA[j].m_Weight_toList; i++) {
					_optionsEForce.Add(_optionsA[j]);
				}
			}
		}
		int _goldCount = 0;
		int _tokensCount = 0;
		int _foodCount = 0;
		int _rewardCount = 0;
		// Every slot gets a gold option. The token, food and reward counts stay zero, so their
		// loops below draw nothing.
		_goldCount = m_Positions.Length;
		m_Choises = new List<DailyRewardOption>();
		for (int n = 0; n < _goldCount; n++) {
			DailyRewardOption _option = _optionsCForce[UnityEngine.Random.Range(0, _optionsCForce.Count)];
			m_Choises.Add(_option);
			// Removing every entry with the same count keeps the drawn gold amounts distinct. The
			// options must therefore include at least as many distinct gold counts as there are
			// slots, or the next draw indexes an empty list.
			_optionsCForce.RemoveAll((DailyRewardOption _other) => _other.m_Count == _option.m_Count);
		}
		for (int i = 0; i < _tokensCount; i++) {
			DailyRewardOption _option = _optionsDForce[UnityEngine.Random.Range(0, _optionsDForce.Count)];
			m_Choises.Add(_option);
			_optionsDForce.RemoveAll((DailyRewardOption _other) => _other.m_Count == _option.m_Count);
		}
		for (int i = 0; i < _foodCount; i++) {
			DailyRewardOption _option = _optionsFoodForce[UnityEngine.Random.Range(0, _optionsFoodForce.Count)];
			m_Choises.Add(_option);
			_optionsFoodForce.RemoveAll((DailyRewardOption _other) => _other.m_Count == _option.m_Count);
		}
		for (int i = 0; i < _rewardCount; i++) {
			DailyRewardOption _option = _optionsEForce[UnityEngine.Random.Range(0, _optionsEForce.Count)];
			m_Choises.Add(_option);
			_optionsEForce.RemoveAll((DailyRewardOption _other) => _other.m_RewardType == _option.m_RewardType);
		}
		List<int> _elementPos = new List<int>();
		for (int i = 0; i < m_Elements.Length; i++) {
			_elementPos.Add(i);
		}
		// Drawn options go onto random elements and are removed from _optionsA, so the leftover
		// elements below cannot repeat them.
		for (int i = 0; i < m_Positions.Length; i++) {
			int rand = UnityEngine.Random.Range(0, _elementPos.Count);
			m_Elements[_elementPos[rand]].SetOption(m_Choises[i]);
			_optionsA.Remove(m_Choises[i]);
			_elementPos.RemoveAt(rand);
		}
		// m_Choises holds one option per slot, so this fills the remaining elements with unused
		// options as decoys. _optionsA needs at least that many options left.
		for (int i = m_Choises.Count; i < m_Elements.Length; i++) {
			int randOption = UnityEngine.Random.Range(0, _optionsA.Count);
			int randPos = UnityEngine.Random.Range(0, _elementPos.Count);
			m_Elements[_elementPos[randPos]].SetOption(_optionsA[randOption]);
			_optionsA.RemoveAt(randOption);
			_elementPos.RemoveAt(randPos);
		}
		// The wheel layout is resolved after m_TimeChooseOption seconds, so the dealt elements are
		// visible first.
		Invoke("ChooseOptions", m_TimeChooseOption);
		Singleton<TutorialManager>.Instance.ShowDailySpin();
	}

	protected override void Update() {
		base.Update();
		// If the login is lost, the popup closes on the next frame.
		if (!Singleton<LoginManager>.Instance.m_IsLoggedIn) {
			Close(false);
		}
	}

	void ChooseOptions() {
		List<Transform> _freePos = new List<Transform>();
		// Each slot starts free and gets an empty m_FinalOptions entry. Entries are appended, so a
		// single call per window keeps their indices matching m_Positions.
		foreach (Transform _pos in m_Positions) {
			_freePos.Add(_pos);
			m_FinalOptions.Add(null);
		}
		List<DailyRewardElement> _forceList = new List<DailyRewardElement>();
		foreach (DailyRewardElement _e in m_Elements) {
			// Decoy elements leave. Each drawn element takes the nearest still-free slot, in
			// m_Elements order, so an earlier element claims a slot before a later one can.
			if (!m_Choises.Contains(_e.Option)) {
				_e.ElementOut();
				continue;
			}
			Transform _closest = GetClose(_freePos, _e);
			int _posIndex = GetPosTransform(_closest);
			_e.ElementMove(_closest.position, 0.5f);
			_e.SetFollowObj(_closest);
			_freePos.Remove(_closest);
			m_FinalOptions[_posIndex] = _e.Option;
			// Adding the element m_Weight_toGet times makes the choice of winning slot a weighted
			// draw.
			for (int j = 0; j < _e.Option.m_Weight_toGet; j++) {
				_forceList.Add(_e);
			}
		}
		ForceReward = _forceList[UnityEngine.Random.Range(0, _forceList.Count)];
		Transform followObj = ForceReward.FollowObj;
		mForceAngle = 0f;
		// With 8 slots the step is 360 / 8 = 45, so slot 3 gives 135. The division is integer, so
		// 7 slots give a 51-degree step.
		for (int i = 0; i < m_Positions.Length; i++) {
			if (followObj == m_Positions[i]) {
				mForceAngle = i * (360 / m_Positions.Length);
			}
		}
		// Elements take 0.5 s to reach their slots, and the wheel is enabled after 0.75 s.
		Invoke("EnableWheel", 0.75f);
	}

	public override bool OnBackButton() {
		// The key is swallowed during the tutorial. Otherwise it exits on the spin-again screen;
		// before that, it opens a quit confirmation, or accepts the confirmation if one is already
		// open.
		if (!Singleton<TutorialManager>.Instance.InTutorial()) {
			if (m_SpinAgainObj.activeSelf) {
				OnClick_Exit();
			}
			else if (m_ActiveConfirmationPopup == null) {
				ConfirmationPopup.LoadPopup(OnConfirmRestartLoad);
			}
			else {
				m_ActiveConfirmationPopup.OnClick_Accept();
			}
		}
		return true;
	}

	public void OnConfirmRestartLoad(ConfirmationPopup i_Popup) {
		i_Popup.SetInfoPopup(Singleton<LocalizationManager>.Instance.GetString(LocID.id_ExitDailyPopup_Title), Singleton<LocalizationManager>.Instance.GetString(LocID.id_ExitDailyPopup_Message), string.Empty, string.Empty);
		i_Popup.callback_Accept = OnAcceptQuit;
		m_ActiveConfirmationPopup = i_Popup;
		// Routing the popup's back key here means a back press while it is open accepts the quit.
		i_Popup.callback_BackButton = OnBackButton;
	}

	public void OnAcceptQuit() {
		OnClick_Exit();
	}

	void ShowReward() {
		m_IconReward.enabled = true;
		// Resource rewards show an icon and an amount aligned left. Reward-type rewards show only
		// an icon, centred.
		if (m_Win.m_Type != ResourceType.None) {
			m_IconReward.sprite = Singleton<AssetManager>.Instance.GetResourceTypeIcon(m_Win.m_Type);
			if (m_Win.m_Type == ResourceType.Food) {
				m_CountReward.text = "x" + m_Win.m_Count;
			}
			else {
				m_CountReward.text = m_Win.m_Count.ToString();
			}
			// Amounts of 1000 or more replace the text, including Food's x prefix: 2500 becomes
			// 2.5k and 1000 becomes 1k.
			if (m_Win.m_Count >= 1000) {
				m_CountReward.text = m_Win.m_Count / 1000f + "k";
			}
			Vector2 _leftPos = m_IconReward.GetComponent<RectTransform>().anchoredPosition;
			_leftPos.x = mIconLeftPos;
			m_IconReward.GetComponent<RectTransform>().anchoredPosition = _leftPos;
			return;
		}
		if (m_Win.m_RewardType == RewardType.None) {
			return;
		}
		switch (m_Win.m_RewardType) {
		case RewardType.Props:
			// Props use the first custom show object's icon when there is one, and the generic
			// Props icon otherwise.
			if (m_Win.m_RewardData_Props.customShowObject.Count == 0) {
				m_IconReward.sprite = Singleton<AssetManager>.Instance.GetRewardTypeIcon(m_Win.m_RewardType);
			}
			else {
				m_IconReward.sprite = m_Win.m_RewardData_Props.customShowObject[0].m_RelatedIcon.Load<Sprite>();
			}
			break;
		}
		m_CountReward.text = string.Empty;
		Vector2 _centerPos = m_IconReward.GetComponent<RectTransform>().anchoredPosition;
		_centerPos.x = 0f;
		m_IconReward.GetComponent<RectTransform>().anchoredPosition = _centerPos;
	}

	/// <summary>
	/// Returns the index of trans in m_Positions, compared by reference, or -1 if it is absent.
	/// </summary>
	int GetPosTransform(Transform trans) {
		for (int i = 0; i < m_Positions.Length; i++) {
			if (m_Positions[i] == trans) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns the transform in list nearest the element's position. It returns null for an empty
	/// list or when every distance is at least 100000.
	/// </summary>
	Transform GetClose(List<Transform> list, DailyRewardElement element) {
		Transform _closest = null;
		float _dif = 100000f;
		float _distance = 0f;
		foreach (Transform _t in list) {
			_distance = Vector3.Distance(_t.position, element.ElementPosition);
			if (_distance < _dif) {
				_dif = _distance;
				_closest = _t;
			}
		}
		return _closest;
	}

	/// <summary>
	/// Gives the wheel its stop angle, starts it, and turns following on for every element.
	/// </summary>
	void EnableWheel() {
		m_Wheel.FinishAngle = mForceAngle;
		m_Wheel.WheelEnabled = true;
		foreach (DailyRewardElement _e in m_Elements) {
			_e.Follow(true);
		}
	}

	public void WheelDone() {
		// The winning slot is read back from the geometry, as the slot nearest m_Top, rather than
		// taken from ForceReward.
		int _pos = GetResult();
		m_SelectObjs[_pos].SetActive(true);
		m_Win = m_FinalOptions[_pos];
		ShowReward();
		m_SpinObj.SetActive(false);
		m_RewardObj.SetActive(true);
		Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_dr_spin_result);
	}

	/// <summary>
	/// Returns the index of the slot closest to m_Top, or -1 if no slot is within 100000 units.
	/// </summary>
	int GetResult() {
		int _topIndex = -1;
		float _dif = 100000f;
		float _distance = 0f;
		int _index = 0;
		foreach (Transform _pos in m_Positions) {
			_distance = Vector3.Distance(_pos.position, m_Top.position);
			if (_distance < _dif) {
				_dif = _distance;
				_topIndex = _index;
			}
			_index++;
		}
		return _topIndex;
	}

	public void OnClick_Collect() {
		Singleton<AchievementManager>.Instance.SetAchievement(AchievementManager.AchievementType.SpinWheelConsecutive, 1);
		List<TrackingCurrency> _currency = new List<TrackingCurrency>();
		// Only gold is credited here, with a wallet tracking event carrying the new balance and
		// the delta. Other resource types fall through.
		switch (m_Win.m_Type) {
		case ResourceType.Gold:
			Singleton<ProfileManager>.Instance.Gold += m_Win.m_Count;
			_currency.Add(new TrackingCurrency());
			_currency[0].currentBalance = Singleton<ProfileManager>.Instance.Gold;
			_currency[0].delta = m_Win.m_Count;
			_currency[0].name = "coins";
			_currency[0].type = TrackingCurrency.Type.Soft;
			Spil.Instance.TrackWalletInventoryEvent("Daily Reward", "Daily Wheel", _currency);
			break;
		}
		switch (m_Win.m_RewardType) {
		case RewardType.Props:
			Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_items_unlocked);
			// A prop reward raises its count only if DataManager already has a key for its name.
			if (Singleton<DataManager>.Instance.m_CustomQtyRef.ContainsKey(m_Win.m_RewardData_Props.name)) {
				Singleton<DataManager>.Instance.m_CustomQtyRef[m_Win.m_RewardData_Props.name]++;
			}
			break;
		}
		m_RewardObj.SetActive(false);
		m_SpinAgainObj.SetActive(true);
		// With a nonzero DailyRetryCost, the paid button shows the cost times mDailyCostMultiplier
		// (a cost of 2 shows 10). With zero, the video button is offered instead.
		if (Singleton<ProfileManager>.Instance.DailyRetryCost != 0) {
			m_BtnSpinAgain.gameObject.SetActive(true);
			m_BtnVideo.gameObject.SetActive(false);
			m_RetryCost.text = (Singleton<ProfileManager>.Instance.DailyRetryCost * mDailyCostMultiplier).ToString();
			if (0 < Singleton<ProfileManager>.Instance.DailyRetryCost * mDailyCostMultiplier) {
				m_BtnSpinAgain.disabled = true;
			}
		}
		else {
			m_BtnSpinAgain.gameObject.SetActive(false);
			m_BtnVideo.gameObject.SetActive(true);
		}
		// Progress is saved to the server after each collect.
		Singleton<SaveServerManager>.Instance.SendSaveToServer();
	}

	public void OnClick_Exit() {
		// Leaving resets the retry counter, so the next visit's first retry is offered through the
		// video button again.
		Singleton<ProfileManager>.Instance.DailyRetryCost = 0;
		Close(false);
	}

	public void OnClick_SpinAgain() {
		// A nonzero counter means the paid path. Zero means a video is offered first.
		if (Singleton<ProfileManager>.Instance.DailyRetryCost != 0) {
			SpinAgain(true);
		}
		else {
			UnlockByVideoPopup.LoadPopup(UnlockByVideoPopupLoad);
		}
	}

	void UnlockByVideoPopupLoad(UnlockByVideoPopup i_Popup) {
		i_Popup.callback_Unlocked = VideoReward;
		i_Popup.callback_NotAvailable = OnVideoNotAvailable;
	}

	void OnVideoNotAvailable() {
		MessagePopup.LoadPopup(OnMessageVideoNotAvailableLoad);
	}

	void OnMessageVideoNotAvailableLoad(MessagePopup i_Popup) {
		i_Popup.SetInfoPopup(Singleton<LocalizationManager>.Instance.GetString(LocID.id_AdsPopup_Unavailable_Title), Singleton<LocalizationManager>.Instance.GetString(LocID.id_AdsPopup_Unavailable_Message));
		// When no video is available the counter goes up, which switches this window to the paid
		// retry button.
		Singleton<ProfileManager>.Instance.DailyRetryCost++;
		m_BtnSpinAgain.gameObject.SetActive(true);
		m_BtnVideo.gameObject.SetActive(false);
		m_RetryCost.text = (Singleton<ProfileManager>.Instance.DailyRetryCost * mDailyCostMultiplier).ToString();
		if (0 < Singleton<ProfileManager>.Instance.DailyRetryCost * mDailyCostMultiplier) {
			m_BtnSpinAgain.disabled = true;
		}
	}

	void VideoReward() {
		SpinAgain(false);
	}

	public void OnResourceFullLoad(ConfirmationPopup i_Popup) {
	}

	/// <summary>
	/// Only a call with pay false, which comes from VideoReward, continues; a paid request returns
	/// without changes. Continuing raises the retry counter, replaces this window with a new
	/// DailyRewardPopup whose Start deals a fresh wheel, and copies mBankFullShown to it.
	/// </summary>
	void SpinAgain(bool pay) {
		bool canSpin = true;
		if (pay) {
			canSpin = false;
		}
		if (!canSpin) {
			return;
		}
		Singleton<ProfileManager>.Instance.DailyRetryCost++;
		Close(false);
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.DailyRewardPopup);
		DailyRewardPopup _dailyPopup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.DailyRewardPopup) as DailyRewardPopup;
		_dailyPopup.mBankFullShown = mBankFullShown;
	}

	/// <summary>
	/// Does the same replacement as above, without the pay check.
	/// </summary>
	void SpinAgain() {
		Singleton<ProfileManager>.Instance.DailyRetryCost++;
		Close(false);
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.DailyRewardPopup);
		DailyRewardPopup _dailyPopup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.DailyRewardPopup) as DailyRewardPopup;
		_dailyPopup.mBankFullShown = mBankFullShown;
	}

	/// <summary>
	/// Non-Props options always pass. A Props option passes only if some prop under Minigame/Props/
	/// is editor-usable and unlocked at or below the current level. It then stores a random such
	/// prop on the option, so each call can change which prop the option grants.
	/// </summary>
	public bool CheckUnlockOption(DailyRewardOption _reward) {
		bool _canUnlock = true;
		if (_reward.m_RewardType != RewardType.None) {
			switch (_reward.m_RewardType) {
			case RewardType.Props: {
					_canUnlock = false;
					List<PropData> _listUnlockableData = new List<PropData>();
					PropData[] _datas = Resources.LoadAll<PropData>("Minigame/Props/");
					foreach (PropData _data in _datas) {
						int _unlockLevel = Singleton<DataManager>.Instance.PropUnlockDatas.GetLevelUnlocked(_data);
						if (Singleton<ProgressionManager>.Instance.GetCurrentLevel() >= _unlockLevel && _data.editorUsable) {
							_listUnlockableData.Add(_data);
						}
					}
					if (_listUnlockableData.Count > 0) {
						_canUnlock = true;
						_reward.m_RewardData_Props = _listUnlockableData[UnityEngine.Random.Range(0, _listUnlockableData.Count)];
					}
					break;
				}
			}
		}
		return _canUnlock;
	}
}
