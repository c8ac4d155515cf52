/*
 * Tracks and shows the cosmetic items worn by sea animals. FashionManager keeps one
 * FashionCharacterInfo per animal type, indexed by the type's integer value, plus the list of
 * unlocked item IDs, and saves and loads both through SaveServerManager. Its Equip and Unequip
 * update the stored info first and then the FashionCharacter in the scene. FashionCharacter
 * instantiates the item prefab and parents it to a bone found by name. FashionItem is the shop
 * button for one item: it shows lock, price and equipped state, and a click equips, unequips, or
 * opens a purchase or video popup whose callbacks finish the unlock.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Nurture
{
    public class FashionCharacter : MonoBehaviour
    {
        /// <summary>
        /// Called after each EquipItem that actually spawns an object.
        /// </summary>
        public delegate void OnEquip();

        public bool m_AutoEquip;
        public SkinnedMeshRenderer m_Renderer;
        public GameObject m_RootBone;
        public OnEquip m_OnEquip;
        /// <summary>
        /// When not None, Awake uses this animal instead of ProgressionManager.m_CurrentAnimalType.
        /// </summary>
        public AnimalType m_AutoSeaAnimal = AnimalType.None;
        private ProgressionManager.SeaAnimal m_SeaAnimal;
        /// <summary>
        /// Both dictionaries are keyed by slot, so a character wears at most one item per ItemType.
        /// EquipItem adds to both and UnequipItem removes from both, keeping their keys equal.
        /// </summary>
        private Dictionary<FashionDatas.ItemType, FashionDatas.Data> m_FashionEquip = new Dictionary<FashionDatas.ItemType, FashionDatas.Data>();
        private Dictionary<FashionDatas.ItemType, Fashion> m_EquipObjects = new Dictionary<FashionDatas.ItemType, Fashion>();

        public ProgressionManager.SeaAnimal SeaAnimal
        {
            get { return m_SeaAnimal; }
            set { m_SeaAnimal = value; }
        }

        /// <summary>
        /// SeaAnimal is set before auto-equip because FashionManager.Equip reads the animal type
        /// from it. Saved items are put on only when m_AutoEquip is set and no ShopPopup window
        /// exists.
        /// </summary>
        void Awake()
        {
            ProgressionManager.SeaAnimal currentAnimal;
            //Especific Animal
            if (m_AutoSeaAnimal != AnimalType.None)
            {
                currentAnimal = Singleton<ProgressionManager>.Instance.GetSeaAnimal(m_AutoSeaAnimal);
            }
            //Current Animal (Selected on minigame)
            else
            {
                currentAnimal = Singleton<ProgressionManager>.Instance.GetSeaAnimal(ProgressionManager.m_CurrentAnimalType);
            }
            SeaAnimal = currentAnimal;
            ShopPopup m_ShopAnim = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.ShopPopup) as ShopPopup;
            if (m_AutoEquip && m_ShopAnim == null)
                Singleton<FashionManager>.Instance.EquipAnimal(this, currentAnimal.m_AnimalType);
        }

        /// <summary>
        /// Replaces whatever is in the same slot. Lower items load a FashionLower and pick its
        /// prefab from the game state. If either the current or the next state is Nurture, the
        /// nurture prefab is used. Otherwise the minigame prefab is used, unless either state is
        /// AnimalSelector. In that case nothing is spawned, and the call only clears the slot.
        /// </summary>
        public void EquipItem(FashionDatas.Data i_Data)
        {
            if (m_FashionEquip.ContainsKey(i_Data.m_Type))
            {
                UnequipItem(i_Data.m_Type);
            }

            Fashion _item = null;
            if (i_Data.m_Type != FashionDatas.ItemType.Lower)
            {
                _item = i_Data.m_Prefab.Instantiate().GetComponent<Fashion>();
            }
            else
            {
                //Prefab especific for lower
                FashionLower lower = i_Data.m_Prefab.Load<FashionLower>();

                if (Singleton<Gameflow>.Instance.CurrentState == Gameflow.GameState.Nurture ||
                    Singleton<Gameflow>.Instance.NextState == Gameflow.GameState.Nurture)
                {
                    _item = lower.m_PrefabNurture.Instantiate().GetComponent<Fashion>();
                }
                else if (Singleton<Gameflow>.Instance.NextState != Gameflow.GameState.AnimalSelector &&
                        Singleton<Gameflow>.Instance.CurrentState != Gameflow.GameState.AnimalSelector)
                {
                    _item = lower.m_PrefabMinigame.Instantiate().GetComponent<Fashion>();
                }
            }

            if (_item != null)
            {
                // Picks the last PosInfo whose m_PetID equals the animal type's name. Its m_Bone
                // chooses the parent bone, and AddInBone repeats the lookup to set the local
                // transform.
                Fashion.PosInfo findInfo = null;

                foreach (Fashion.PosInfo element in _item.m_PosInfos)
                {
                    if(element.m_PetID == SeaAnimal.m_AnimalType.ToString())
                    {
                        findInfo = element;
                    }
                }
                _item.AddInBone(GetBoneByName(findInfo.m_Bone), SeaAnimal.m_AnimalType.ToString());

                // The slot was cleared above, so these Adds never meet an existing key.
                m_FashionEquip.Add(i_Data.m_Type, i_Data);
                m_EquipObjects.Add(i_Data.m_Type, _item);
                if (m_OnEquip != null)
                {
                    m_OnEquip();
                }
                
            }
        }

        /// <summary>
        /// Destroys the spawned object and forgets the slot. Does nothing when the slot is empty.
        /// </summary>
        public void UnequipItem(FashionDatas.ItemType i_Type)
        {
            if (m_EquipObjects.ContainsKey(i_Type))
            {
                Fashion _item = m_EquipObjects[i_Type];

                Destroy(_item.gameObject);
                m_EquipObjects.Remove(i_Type);
                m_FashionEquip.Remove(i_Type);
            }
        }

        /// <summary>
        /// Breadth-first search from m_RootBone, root included. It returns the shallowest transform
        /// with that exact name, or null.
        /// </summary>
        public Transform GetBoneByName(string i_Name)
        {
            List<Transform> _parts = new List<Transform>();

            _parts.Add(m_RootBone.transform);
            while (_parts.Count != 0)
            {
                Transform _currentPart = _parts[0];
                if (_currentPart.gameObject.name == i_Name)
                {
                    return _currentPart;
                }

                for (int i = 0; i < _currentPart.childCount; i++)
                {
                    _parts.Add(_currentPart.GetChild(i));
                }
                _parts.Remove(_currentPart);
            }
            return null;
        }
    }
    
    /// <summary>
    /// Saved equipment of one animal. m_FashionsEquip is the stored list of item IDs. m_DictEquip
    /// maps each slot to its ID and is rebuilt from that list by SetDictionary, which must run
    /// whenever the list is replaced from outside.
    /// </summary>
    [System.Serializable]
    public class FashionCharacterInfo : DravatroSerialization.IDravatroSerializable
    {
        public AnimalType m_AnimalType;
        public List<string> m_FashionsEquip;
        private Dictionary<FashionDatas.ItemType, string> m_DictEquip;

        public FashionCharacterInfo()
        {
            Reset();
        }
        public FashionCharacterInfo(AnimalType i_Type)
        {
            Reset();
            m_AnimalType = i_Type;
        }

        /// <summary>
        /// The list is assigned, not copied, so this info and the caller share it.
        /// </summary>
        public FashionCharacterInfo(AnimalType i_Type, List<string> i_FashionsEquip)
        {
            Reset();
            m_AnimalType = i_Type;
            m_FashionsEquip = i_FashionsEquip;
            SetDictionary();
        }

        /// <summary>
        /// Does nothing if the ID is already worn. Otherwise the old ID of the same slot leaves
        /// both the list and the dictionary before the new one is added. Example: hat A worn,
        /// Equip(hat B) gives list without A plus B, and dictionary Hat → B.
        /// </summary>
        public void Equip(FashionDatas.Data i_Data)
        {
            if (!m_FashionsEquip.Contains(i_Data.m_ID))
            {
                if (!m_DictEquip.ContainsKey(i_Data.m_Type))
                {
                    m_DictEquip.Add(i_Data.m_Type, string.Empty);
                }
                else
                {
                    Unequip(i_Data.m_Type);
                    m_DictEquip.Add(i_Data.m_Type, string.Empty);
                }
                m_DictEquip[i_Data.m_Type] = i_Data.m_ID;
                m_FashionsEquip.Add(i_Data.m_ID);
            }
        }

        /// <summary>
        /// Removes the slot's ID from the list too, so IsEquip turns false for it.
        /// </summary>
        public void Unequip(FashionDatas.ItemType i_Type)
        {
            if (m_DictEquip.ContainsKey(i_Type))
            {
                m_FashionsEquip.Remove(m_DictEquip[i_Type]);
                m_DictEquip.Remove(i_Type);
            }
        }

        public bool IsEquip(string i_ID)
        {
            return m_FashionsEquip.Contains(i_ID);
        }

        public string GetEquipByType(FashionDatas.ItemType i_Type)
        {
            if (m_DictEquip.ContainsKey(i_Type))
            {
                return m_DictEquip[i_Type];
            }

            return string.Empty;
        }

        /// <summary>
        /// IDs unknown to DataManager stay in the list but get no slot. If two IDs share a type,
        /// the first in list order is the one mapped.
        /// </summary>
        private void SetDictionary()
        {
            m_DictEquip = new Dictionary<FashionDatas.ItemType, string>();
            foreach (string element in m_FashionsEquip)
            {
                FashionDatas.Data _data = Singleton<DataManager>.Instance.FashionDatas.GetDataByID(element);
                if (_data != null)
                {
                    if (m_DictEquip.ContainsKey(_data.m_Type))
                    {
                        continue;
                    }
                    else
                    {
                        m_DictEquip.Add(_data.m_Type, element);
                    }
                }
            }
        }

        /// <summary>
        /// Leaves an empty list, an empty dictionary and animal type None.
        /// </summary>
        public void Reset()
        {
            m_AnimalType = AnimalType.None;
            m_FashionsEquip = new List<string>();
            SetDictionary();
        }

        /// <summary>
        /// The field order must match WriteBinary: animal type as int, then the ID list. The
        /// dictionary is rebuilt from the list just read.
        /// </summary>
        public DravatroSerialization.IDravatroSerializable ReadBinary(System.IO.BinaryReader aInput)
        {
			int animal = -1;
			DravatroSerialization.DravatroSerializer<int>.Read(aInput, ref animal);
			m_AnimalType = (AnimalType)animal;

			DravatroSerialization.DravatroSerializer<List<string>, string>.Read(aInput, ref m_FashionsEquip);
            SetDictionary();
            return this;
        }

        /// <summary>
        /// Writes a copy, leaving the in-memory list unchanged. For the animal currently selected,
        /// the preview ID is removed and LastData's ID is added. Example: list [X, P], PreviewData
        /// P, LastData L saves [X, L].
        /// </summary>
        public void WriteBinary(System.IO.BinaryWriter aOutput)
        {
			DravatroSerialization.DravatroSerializer<int>.Write(aOutput, (int)m_AnimalType);
            List<string> save = new List<string>(m_FashionsEquip);
            if (m_AnimalType == ProgressionManager.m_CurrentAnimalType)
            {
                if(Singleton<FashionManager>.Instance.PreviewData != null)
                    save.Remove(Singleton<FashionManager>.Instance.PreviewData.m_ID);
                if(Singleton<FashionManager>.Instance.LastData != null)
                    save.Add(Singleton<FashionManager>.Instance.LastData.m_ID);
            }

            DravatroSerialization.DravatroSerializer<List<string>, string>.Write(aOutput, save);
        }
    }

    public class FashionInventory : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }

    /// <summary>
    /// Shop entry for one fashion item. SetupItem and the ID setter must run before Start, because
    /// UpdateItem reads m_Data and m_ID.
    /// </summary>
    public class FashionItem : MonoBehaviour
    {
        [Header("Fashion Item")]
        public Transform m_3DIcon;
        public UnityEngine.UI.Image m_2DIcon;
        public UnityEngine.UI.Image m_BG;
        public Sprite       m_BgLock;
        public Sprite       m_BgEquip;
        [Header("Unlock")]
        public GameObject   m_PrefabFxUnlock;

        [Header("Lock")]
        public GameObject m_BuyVideo;
        public GameObject m_PriceHolder;
        public TMPro.TextMeshProUGUI m_Price;
        
        [Header("Equip")]
        public GameObject   m_Equip;

        private bool m_Disabled;
        private string m_ID = string.Empty;
        private FashionWindow m_Window;
        private FashionDatas.Data m_Data;
        /// <summary>
        /// Starts true. Update compares it with FashionManager each frame and refreshes the visuals
        /// when they differ, so an unequipped item is redrawn on its first frame.
        /// </summary>
        private bool m_ItemEquip = true;
        private GameObject  m_FxUnlock;
        /// <summary>
        /// True while this item's purchase confirmation is open. UpdateItem then shows the equip
        /// background on a locked item.
        /// </summary>
        private bool m_PopupOpen = false;

        public string ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        public FashionDatas.ItemType FashionType
        {
            get { return m_Data.m_Type; }
        }

        // Use this for initialization
        void Start()
        {      
            UpdateItem();
        }

        /// <summary>
        /// A 2D item gets a sprite. Otherwise the 2D image is hidden and the prefab's GameItem
        /// model is placed into m_3DIcon.
        /// </summary>
        public void SetupItem(FashionDatas.Data i_Data, FashionWindow i_Window)
        {
            m_Window = i_Window;
            m_Data = i_Data;
               
            if (m_Data.m_Icon2D)
            {
                m_2DIcon.sprite = m_Data.m_Icon.Load<Sprite>();
            }
            else
            {
                m_2DIcon.gameObject.SetActive(false);
                //Instantiate model
                GameItem _Model = m_Data.m_Prefab.Instantiate().GetComponent<GameItem>();
                _Model.AddInIcon(m_3DIcon);
            }
        }

        /// <summary>
        /// Locked items show either the video button or the price, depending on m_UnlockByVideo.
        /// Unlocked items hide both. The equip mark also shows when this item's data is
        /// FashionManager.LastData, but the background follows m_ItemEquip only.
        /// </summary>
        public void UpdateItem()
        {
            if (!Singleton<NurtureSystem>.Instance.m_FashionManager.IsItemUnlocked(m_ID))
            {
                m_Equip.SetActive(false);
                m_BuyVideo.SetActive(m_Data.m_UnlockByVideo);
                m_PriceHolder.SetActive(!m_Data.m_UnlockByVideo);
                m_Price.text = m_Data.m_Price.ToString();
                m_BG.gameObject.SetActive(true);
                if (m_PopupOpen)
                    m_BG.sprite = m_BgEquip;
                else
                    m_BG.sprite = m_BgLock;
            }
            else
            {
                    m_PriceHolder.SetActive(false);
                m_BuyVideo.SetActive(false);

                m_Equip.SetActive(m_ItemEquip ||  Singleton<FashionManager>.Instance.LastData == m_Data);
                if (m_ItemEquip)
                {
                    m_BG.sprite = m_BgEquip;
                    m_BG.gameObject.SetActive(true);
                }
                else
                {
                    m_BG.gameObject.SetActive(false);
                }
            }
            
        }

        // Update is called once per frame
        void Update()
        {
            if (m_ItemEquip != Singleton<NurtureSystem>.Instance.m_FashionManager.ItemEquipped(ProgressionManager.m_CurrentAnimalType, m_ID))
            {
                m_ItemEquip = Singleton<NurtureSystem>.Instance.m_FashionManager.ItemEquipped(ProgressionManager.m_CurrentAnimalType, m_ID);
                UpdateItem();
            }
        }

        public void SetDisable(bool i_State)
        {
            m_Disabled = i_State;
        }

        /// <summary>
        /// An unlocked item closes any open confirmation popup (running its cancel first) and
        /// reports both tutorial actions. It then toggles equip, unless it is the LastData item. A
        /// locked item does nothing during a tutorial. Otherwise a priced item toggles the
        /// confirmation popup, and a video item closes that popup and opens the video popup.
        /// </summary>
        public void OnClick()
        {
            if (!m_Disabled)
            {

                FashionConfirmationPopup popup = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.FashionConfirmationPopup) as FashionConfirmationPopup;
                if (Singleton<NurtureSystem>.Instance.m_FashionManager.IsItemUnlocked(m_ID))
                {
                    bool lastItem = false;
                    if( Singleton<FashionManager>.Instance.LastData != null )
                        lastItem = Singleton<FashionManager>.Instance.LastData.m_ID == m_ID;
                    if (popup != null)
                    {
                        popup.callback_Cancel();
                        Singleton<DaltaZo.WindowManager>.Instance.RemoveWindow(DaltaZo.WindowID.ID.FashionConfirmationPopup);
                    }
                    Singleton<TutorialManager>.Instance.ActionCompleted(TutorialAction.CustomizeAnimal_Remove);
                    Singleton<TutorialManager>.Instance.ActionCompleted(TutorialAction.CustomizeAnimal_Equip);
                    if (!lastItem)
                    {
                        if (!Singleton<FashionManager>.Instance.ItemEquipped(ProgressionManager.m_CurrentAnimalType, m_ID))
                        {
                            Singleton<FashionManager>.Instance.Equip(Singleton<FashionManager>.Instance.m_Character, m_ID);
                        }
                        else
                        {
                            Singleton<FashionManager>.Instance.Unequip(Singleton<FashionManager>.Instance.m_Character, Singleton<DataManager>.Instance.FashionDatas.GetDataByID(m_ID).m_Type);
                        }
                    }
                    RenneVan.AudioManager.Instance.Play(RenneVan.AudioID_Global.nu_look_item,null);
                    
					RenneVan.AudioManager.Instance.Play(RenneVan.AudioID_Global.ui_clic,null);
                }
                else if(Singleton<TutorialManager>.Instance.InTutorial() == false)
                {
                    if (m_Data.m_UnlockByVideo == false)
                    {
                        if (m_PopupOpen == false)
                        {

                            // The first click previews the item before purchase. The popup is
                            // loaded or, if one exists, the previous item's preview is cancelled
                            // and the callbacks are rewired to this item. The slot's current item
                            // and this item are saved on the window, then this item is equipped.
                            m_PopupOpen = true;
                            if ( popup == null)
                            {
                                FashionConfirmationPopup.LoadPopup(FashionConfirmLoad);
                                popup = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.FashionConfirmationPopup) as FashionConfirmationPopup;
                            }
                            else
                            {
                                if (popup.callback_Cancel != null)
                                    popup.callback_Cancel();
                                popup.callback_Accept = OnAcceptFashion;
                                popup.callback_Cancel = OnCancelFashion;
                            }
                            //With this we save the current and last fashion for later equip or unequip
                            m_Window.SaveLastFashion(Singleton<DataManager>.Instance.FashionDatas.GetDataByID(Singleton<FashionManager>.Instance.GetCurrentByType(m_Data.m_Type)), m_Data);
                            Singleton<FashionManager>.Instance.Equip(Singleton<FashionManager>.Instance.m_Character, m_ID);
                            //Check gold only when not unlocked by video and not tutotial
                            if (Singleton<ProfileManager>.Instance.Gold < m_Data.m_Price)
                            {
                                popup.m_ConfirmBtn.disabled = true;
                                FashionWindow t_Shop = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.FashionWindow) as FashionWindow;
                                t_Shop.NotEnoughGold();
                            }
                            else
                            {
                                popup.m_ConfirmBtn.disabled = false;
                            }
                        }
                        else
                        {
                            // A second click while this item's popup is open acts as cancel.
                            if (popup != null)
                            {
                                popup.callback_Cancel();
                                Singleton<DaltaZo.WindowManager>.Instance.RemoveWindow(DaltaZo.WindowID.ID.FashionConfirmationPopup);
                            }
                        }
                        RenneVan.AudioManager.Instance.Play(RenneVan.AudioID_Global.ui_clic,null);
                       
                    }
                    else // Unlock by video
                    {
                        
                        if (popup != null)
                        {
                            popup.callback_Cancel();
                            Singleton<DaltaZo.WindowManager>.Instance.RemoveWindow(DaltaZo.WindowID.ID.FashionConfirmationPopup);
                        }
                        UnlockByVideoPopup.LoadPopup(UnlockByVideoPopupLoad);
                    }
                }
            }
        }
        
        /// <summary>
        /// Called once the confirmation popup has loaded, so its buttons act on this item.
        /// </summary>
        void FashionConfirmLoad(FashionConfirmationPopup i_Popup)
        {
            i_Popup.callback_Accept = OnAcceptFashion;
            i_Popup.callback_Cancel = OnCancelFashion;
        }

        /// <summary>
        /// Unlocks, then deducts the price and reports it. Example: gold 120, price 50 tracks
        /// balance 70 with delta 50. The item stays equipped from the preview.
        /// </summary>
        void OnAcceptFashion()
        {
            m_PopupOpen = false;
            m_Window.ForgotLastFashion();
            Singleton<FashionManager>.Instance.UnlockItem(m_Data.m_ID);
            Singleton<ProfileManager>.Instance.Gold -= m_Data.m_Price;

            SpilGames.Unity.Helpers.TrackingCurrency coins = new SpilGames.Unity.Helpers.TrackingCurrency();
            coins.currentBalance = Singleton<ProfileManager>.Instance.Gold;
            coins.delta = m_Data.m_Price;
            coins.name = "coins";
            coins.type = 0;
            List<SpilGames.Unity.Helpers.TrackingCurrency> currencies = new List<SpilGames.Unity.Helpers.TrackingCurrency>();
            currencies.Add(coins);
            SpilGames.Unity.Spil.Instance.TrackWalletInventoryEvent("Fashion Purchase", "Item : " + m_Data.m_ID, currencies, null);

            m_Window.UpdatePanels();
        }

        /// <summary>
        /// Undoes the preview through the window, which is given this item, then refreshes the
        /// panels and the gold display.
        /// </summary>
        void OnCancelFashion()
        {
            m_PopupOpen = false;
            m_Window.EquipLastFashion(m_Data);
            m_Window.UpdatePanels();
            FashionWindow t_Fashion = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.FashionWindow) as FashionWindow;
            t_Fashion.RevertGoldColor();
        }

        void UnlockByVideoPopupLoad(UnlockByVideoPopup i_Popup)
        {
            i_Popup.callback_Unlocked = UnlockItem;
            i_Popup.callback_NotAvailable = OnVideoNotAvailable;
        }

        private void OnVideoNotAvailable()
        {
            MessagePopup.LoadPopup(OnMessageVideoNotAvailableLoad);
        }

        private void OnMessageVideoNotAvailableLoad(MessagePopup i_Popup)
        {
            i_Popup.SetInfoPopup(Singleton<LocalizationManager>.Instance.GetString(LocID.id_AdsPopup_Unavailable_Title), Singleton<LocalizationManager>.Instance.GetString(LocID.id_AdsPopup_Unavailable_Message));
        }

        /// <summary>
        /// Video reward path: unlock, play a 4-second FX parented to this button, equip, then save
        /// FashionManager data at once. Invoke finds DestroyFx by its string name, so renaming that
        /// method stops the cleanup.
        /// </summary>
        private void UnlockItem()
        {
            RenneVan.AudioManager.Instance.Play(RenneVan.AudioID_Global.ui_clothes_unlocked,null);
            m_Window.ForgotLastFashion();
            Singleton<FashionManager>.Instance.UnlockItem(m_Data.m_ID);
            m_FxUnlock = Instantiate(this.m_PrefabFxUnlock);
            m_FxUnlock.transform.SetParent(this.transform);
            m_FxUnlock.transform.localPosition = Vector3.zero;
            m_FxUnlock.transform.localScale = Vector3.one;
            Invoke("DestroyFx", 4.0f);
			Singleton<NurtureSystem>.Instance.m_FashionManager.Equip(Singleton<NurtureSystem>.Instance.m_FashionManager.m_Character, m_ID);
            Singleton<SaveServerManager>.Instance.SaveSpecific(typeof(FashionManager).ToString());
            UpdateItem();
        }
        private void DestroyFx()
        {
            if(m_FxUnlock != null)
                Destroy(m_FxUnlock);
        }
    }

    /// <summary>
    /// Shared fashion state: unlocks, per-animal equipment and the item being previewed in the
    /// shop.
    /// </summary>
    public class FashionManager : Singleton<FashionManager>
    {
        public FashionCharacter m_Character;
        /// <summary>
        /// Index i holds the info whose type is (AnimalType)i. After ResetData or LoadGame there
        /// are at least six entries, and the index-based lookups below depend on this.
        /// </summary>
        private List<FashionCharacterInfo> m_FashionInfos;
        private List<string> m_UnlockedItems;
        /// <summary>
        /// LastData and PreviewData are read by FashionCharacterInfo.WriteBinary and FashionItem to
        /// tell the previewed item from the one it replaced.
        /// </summary>
        private FashionDatas.Data m_LastFashion;
        private FashionDatas.Data m_PreviewFashion;

        public FashionDatas.Data LastData
        {
            get { return m_LastFashion; }
            set { m_LastFashion = value; }
        }

        public FashionDatas.Data PreviewData
        {
            get { return m_PreviewFashion; }
            set { m_PreviewFashion = value; }
        }

        /// <summary>
        /// Registers load, save and reset callbacks under this type's name.
        /// </summary>
        void Start()
        {
            Singleton<SaveServerManager>.Instance.Register(GetType().ToString(), LoadGame, SaveGame, ResetData, SaveServerManager.SwitchReaction.KeepsSave);
        }

        /// <summary>
        /// Adds every item not flagged m_LockedStart, so such items count as owned from the start.
        /// </summary>
        public void UnlockNotPurchasables()
        {
            List<FashionDatas.Data> _datas = Singleton<DataManager>.Instance.FashionDatas.m_Items;
            foreach (FashionDatas.Data element in _datas)
            {
                if(!element.m_LockedStart)
                {
                    m_UnlockedItems.Add(element.m_ID);
                }
            }
        }

        public bool PackUnlocked(ShopManager.ItemID i_ID)
        {
            return false;
        }

        public void UnlockPack(ShopManager.ItemID i_ID)
        {
        }

        /// <summary>
        /// Linear search by type. Returns null if no info has it.
        /// </summary>
        public FashionCharacterInfo GetInfoByType(AnimalType i_Type)
        {
            foreach (FashionCharacterInfo element in m_FashionInfos)
            {
                if (element.m_AnimalType == i_Type)
                {
                    return element;
                }
            }

            return null;
        }

        /// <summary>
        /// ID worn in that slot by m_Character's current animal, or an empty string.
        /// </summary>
        public string GetCurrentByType(FashionDatas.ItemType i_Type)
        {
            return GetInfoByType(m_Character.SeaAnimal.m_AnimalType).GetEquipByType(i_Type);
        }

        /// <summary>
        /// Keeps the list free of repeats added through this method.
        /// </summary>
        public void UnlockItem(string i_ID)
        {
            if (!m_UnlockedItems.Contains(i_ID))
            {
                m_UnlockedItems.Add(i_ID);
            }
        }

        public bool IsItemUnlocked(string i_ID)
        {
            foreach (string element in m_UnlockedItems)
            {
                if (element == i_ID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The stored info changes before the scene object, so saving right after reflects the new
        /// item.
        /// </summary>
        public void Equip(FashionCharacter animal, string i_ID)
        {
            FashionDatas.Data _data = Singleton<DataManager>.Instance.FashionDatas.GetDataByID(i_ID);
            FashionCharacterInfo _info = GetInfoByType(animal.SeaAnimal.m_AnimalType);

            _info.Equip(_data);
            animal.EquipItem(_data);
        }

        public void Unequip(FashionCharacter animal, FashionDatas.ItemType i_Type)
        {
            FashionCharacterInfo _info = GetInfoByType(animal.SeaAnimal.m_AnimalType);

            _info.Unequip(i_Type);
            animal.UnequipItem(i_Type);
        }

        /// <summary>
        /// When infos is the animal's own stored info, each ID is already listed. The info's Equip
        /// then returns early and the list is not changed during the loop, so only the character's
        /// objects are built.
        /// </summary>
        public void EquipFromInfos(FashionCharacter animal, FashionCharacterInfo infos)
        {
            foreach (string element in infos.m_FashionsEquip)
            {
                Equip(animal, element);
            }
        }

        /// <summary>
        /// Indexes the list directly by type value, relying on the index rule of m_FashionInfos.
        /// </summary>
        public void EquipCurrentAnimal()
        {
            if(m_Character != null && m_FashionInfos != null)
            {
                FashionCharacterInfo _infos = m_FashionInfos[(int)m_Character.SeaAnimal.m_AnimalType];
                if (_infos != null)
                {
                    EquipFromInfos(m_Character, _infos);
                }
            }
        }

        public void EquipAnimal(FashionCharacter _animal, AnimalType _type)
        {
            if (m_FashionInfos != null)
            {
                FashionCharacterInfo _infos = m_FashionInfos[(int)_type];
                if (_infos != null)
                {
                    EquipFromInfos(_animal, _infos);
                }
            }
        }

        public bool ItemEquipped(AnimalType i_TypeAnimal, string i_ID)
        {
            FashionCharacterInfo _infos = m_FashionInfos[(int)i_TypeAnimal];
            return _infos.IsEquip(i_ID);
        }

        /// <summary>
        /// Builds six infos with types 0 to 5 and no items. The Enum.ToObject round-trip gives the
        /// same value as casting i directly. Unlocked items restart from the start-unlocked set.
        /// </summary>
        public void ResetData()
        {
            m_FashionInfos = new List<FashionCharacterInfo>();
            for (int i = 0; i < 6; i++)
            {
                m_FashionInfos.Add(new FashionCharacterInfo());
                m_FashionInfos[i].m_AnimalType = (AnimalType)(int)System.Enum.ToObject(typeof(AnimalType), i);
            }

            m_UnlockedItems = new List<string>();

            UnlockNotPurchasables();
        }

        /// <summary>
        /// Layout: the count 6, then the whole info list written once per count, then the unlocked
        /// IDs. LoadGame reads in this order.
        /// </summary>
        public void SaveGame(System.IO.BinaryWriter ao_OutputStream)
        {
            int animalsCount = 6;
			DravatroSerialization.DravatroSerializer<int>.Write(ao_OutputStream, animalsCount);

            for (int i = 0; i< animalsCount; ++i)
			{
                DravatroSerialization.DravatroSerializerClass<List<FashionCharacterInfo>, FashionCharacterInfo>.Write(ao_OutputStream, m_FashionInfos);

            }
			DravatroSerialization.DravatroSerializer<List<string>, string>.Write(ao_OutputStream, m_UnlockedItems);
        }

        /// <summary>
        /// Files of version 2 or lower hold no count and three copies of the list. Each read
        /// replaces m_FashionInfos, so the last copy is kept. Lists shorter than six get default
        /// infos for the missing indices. Example: an old three-entry list gains entries for types
        /// 3, 4 and 5.
        /// </summary>
        public void LoadGame(System.IO.BinaryReader ao_InputStream)
        {
            int animalsCount = 3;
            if (Singleton<SaveServerManager>.Instance.GetCurrentFileVersion() > 2)
            {
            DravatroSerialization.DravatroSerializer<int>.Read(ao_InputStream, ref animalsCount);
            }
            for (int i = 0; i < animalsCount; ++i)
            {
                DravatroSerialization.DravatroSerializerClass<List<FashionCharacterInfo>, FashionCharacterInfo>.Read(ao_InputStream, out m_FashionInfos);

            }

            if (m_FashionInfos.Count != 6)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (i >= m_FashionInfos.Count)
                    {
                        m_FashionInfos.Add(new FashionCharacterInfo());
                        m_FashionInfos[i].m_AnimalType = (AnimalType)(int)System.Enum.ToObject(typeof(AnimalType), i);
                    }
                }
            }

            // After the saved unlocks are read, start-unlocked items are added again.
            m_UnlockedItems = new List<string>();
            DravatroSerialization.DravatroSerializer<List<string>, string>.Read(ao_InputStream, ref m_UnlockedItems);
            UnlockNotPurchasables();
        }
    }

    public class FashionType : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
