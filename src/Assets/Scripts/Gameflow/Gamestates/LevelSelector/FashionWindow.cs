/*
 * Builds the outfit screen. On Awake every fashion entry from DataManager is sorted by m_Order and
 * cloned as a FashionItem under the Hats, Upper or Lower container. The three tab handlers switch
 * which container's scroll view and tab highlight are shown. A gold readout follows
 * ProfileManager's static gold animation callback. The pending outfit choice lives in
 * FashionManager's LastData and PreviewData: SaveLastFashion fills them, and EquipLastFashion
 * resolves and clears them, either on close after a short coroutine delay or when the window is
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using RenneVan;
using DaltaZo;
using System.Collections;

namespace Nurture
{
    public class FashionWindow : Window 
    {
        [Header("Fashion Window")]
        public EventButton m_ExitBtn = null;
        //COINS
        public TextMeshProUGUI m_CoinCount = null;

        /// <summary>
        /// m_PanelHats is the prefab AddItem clones for every item, whatever its category; only the
        /// parent container differs.
        /// </summary>
        [Header("Hats")]
        public GameObject m_PanelHats = null;
        /// <summary>
        /// Per-category containers for the cloned items; the matching m_GOScroll objects are what
        /// UpdateWindow switches on and off.
        /// </summary>
        public Transform m_ParentPanelsHats = null;
        public ScrollRect m_ScrollHats;
        public GameObject m_GOScrollHats;
        /// <summary>
        /// Tab images; UpdateWindow enables only the one matching m_Category.
        /// </summary>
        public Image m_BtnHats = null;

        [Header("Upper")]
        public GameObject m_PanelUpper = null;
        public Transform m_ParentPanelsUpper = null;
        public GameObject m_GOScrollUpper;
        public Image m_BtnUpper = null;
        /// <summary>
        /// Drives the coin readout's feedback through an "Unlocked" bool and a "Locked" trigger,
        /// set by NotEnoughGold and RevertGoldColor.
        /// </summary>
        public Animator m_CoinAnimator;

        [Header("Lower")]
        public GameObject m_PanelLower = null;
        public Transform m_ParentPanelsLower = null;
        public GameObject m_GOScrollLower;
        public Image m_BtnLower = null;

        /// <summary>
        /// Every FashionItem created by AddItem, in m_Order order; UpdatePanels and GetFirstFashion
        /// walk it.
        /// </summary>
        private List<FashionItem> m_Panels = null;

        /// <summary>
        /// Starts on Hats, so the first UpdateWindow in Start shows the hat list.
        /// </summary>
        private FashionCategory m_Category = FashionCategory.Hats;

        public enum FashionCategory
        {
            Hats, Upper, Lower
        }

        /// <summary>
        /// Items are built in Awake, so m_Panels is filled before Start and before any UpdatePanels
        /// or GetFirstFashion call.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            CreateListItems();
        }

        protected override void Start()
        {
            base.Start();

            UpdateWindow();

            TutorialManager.Instance.ShowCustomizeAnimal();

            // m_GoldAnim is reached through the class, so this subscription stays until OnDestroy
            // removes it; the direct call fills the text before the first change fires.
            ProfileManager.m_GoldAnim.m_CallbackChange += Update_Coin;
            Update_Coin();
        }

        private void OnDestroy()
        {
            // PreviewData is the fallback here: if LastData is set it is re-equipped, otherwise
            // the slot of the previewed item is emptied.
            if (FashionManager.Exists())
            {
                EquipLastFashion(FashionManager.Instance.PreviewData);
            }

            if (ProfileManager.Exists())
            {
                ProfileManager.m_GoldAnim.m_CallbackChange -= Update_Coin;
            }
        }

        /// <summary>
        /// Both branches need NurtureSystem to exist. With LastData set, the character is
        /// re-dressed by LastData's ID and i_Current is ignored. With LastData null and i_Current
        /// given, the slot of i_Current.m_Type is unequipped. Either branch clears both stored
        /// values; if neither applies, they stay set.
        /// </summary>
        public void EquipLastFashion(FashionDatas.Data i_Current)
        {
            if (FashionManager.Instance.LastData != null && NurtureSystem.Exists())
            {
                FashionManager.Instance.Equip(FashionManager.Instance.m_Character, FashionManager.Instance.LastData.m_ID);
                ForgotLastFashion();
            }
            else if (NurtureSystem.Exists() && i_Current != null)
            {
                FashionManager.Instance.Unequip(FashionManager.Instance.m_Character, i_Current.m_Type);
                ForgotLastFashion();
            }
        }

        public void ForgotLastFashion()
        {
            FashionManager.Instance.LastData = null;
            FashionManager.Instance.PreviewData = null;
        }

        /// <summary>
        /// i_Fashion becomes LastData, the item re-equipped later, and i_CurrentData becomes
        /// PreviewData, whose slot is emptied on destroy when LastData is null.
        /// </summary>
        public void SaveLastFashion(FashionDatas.Data i_Fashion, FashionDatas.Data i_CurrentData)
        {
            FashionManager.Instance.LastData = i_Fashion;
            FashionManager.Instance.PreviewData = i_CurrentData;
        }

        /// <summary>
        /// The animated gold value is cast to int, so a mid-animation 12.7 shows as "12".
        /// </summary>
        public void Update_Coin()
        {
            m_CoinCount.text = ((int)ProfileManager.m_GoldAnim.Current()).ToString();
        }

        public void NotEnoughGold()
        {
            m_CoinAnimator.SetBool("Unlocked", false);
            m_CoinAnimator.SetTrigger("Locked");

            m_CoinCount.color = Color.red;
        }

        public void RevertGoldColor()
        {
            m_CoinAnimator.SetBool("Unlocked", true);
            m_CoinCount.color = Color.white;
        }

        /// <summary>
        /// Each comparison is true for exactly one category, so one scroll root is active and one
        /// tab image is enabled; a new category needs its own pair of lines here.
        /// </summary>
        private void UpdateWindow()
        {
            m_GOScrollHats.SetActive(m_Category == FashionCategory.Hats);
            m_GOScrollUpper.SetActive(m_Category == FashionCategory.Upper);
            m_GOScrollLower.SetActive(m_Category == FashionCategory.Lower);

            m_BtnHats.enabled = m_Category == FashionCategory.Hats;
            m_BtnUpper.enabled = m_Category == FashionCategory.Upper;
            m_BtnLower.enabled = m_Category == FashionCategory.Lower;
        }

        private void CreateListItems()
        {
            m_Panels = new List<FashionItem>();

            // m_Items is the list held by DataManager, and Sort reorders that same list in place.
            List<FashionDatas.Data> Datas = DataManager.Instance.FashionDatas.m_Items;

            Datas.Sort(SortDatas);

            for (int nItem = 0; nItem < Datas.Count; nItem++)
            {
                AddItem(Datas[nItem], Datas[nItem].m_Type);
            }
        }

        /// <summary>
        /// Ascending by m_Order: orders 3 and 5 give -2, so the 3 comes first. Equal orders give 0,
        /// and List.Sort does not keep their original order.
        /// </summary>
        int SortDatas(FashionDatas.Data x, FashionDatas.Data y)
        {
            return x.m_Order - y.m_Order;

        }

        /// <summary>
        /// The item type picks the parent; a type outside the three cases leaves the clone at the
        /// scene root. Local position and scale are reset afterwards because SetParent keeps world
        /// values.
        /// </summary>
        public void AddItem(FashionDatas.Data i_Data, FashionDatas.ItemType i_Category)
        {
            FashionItem item = Instantiate(m_PanelHats).GetComponent<FashionItem>();

            switch (i_Category)
            {
                case FashionDatas.ItemType.Hat:
                    item.transform.SetParent(m_ParentPanelsHats);
                    break;

                case FashionDatas.ItemType.Upper:
                    item.transform.SetParent(m_ParentPanelsUpper);
                    break;

                case FashionDatas.ItemType.Lower:
                    item.transform.SetParent(m_ParentPanelsLower);
                    break;
            }

            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;

            item.ID = i_Data.m_ID;
            item.SetupItem(i_Data, this);
            m_Panels.Add(item);
        }

        public void UpdatePanels()
        {
            for (int nPanel = 0; nPanel < m_Panels.Count; ++nPanel)
            {
                m_Panels[nPanel].UpdateItem();
            }
        }

        /// <summary>
        /// Steps run in this order: the confirmation popup is removed and this window closed, the
        /// re-equip of LastData is deferred to a later frame, the nurture window is added, and a
        /// save of FashionManager is requested under its type name.
        /// </summary>
        public void OnClick_Close()
        {
            WindowManager.Instance.RemoveWindow(WindowID.ID.FashionConfirmationPopup);
            Close(false);

            StartCoroutine(SetLastFashion());

            WindowManager.Instance.AddWindow(WindowID.ID.NurtureWindow);

            SaveServerManager.Instance.SaveSpecific(typeof(FashionManager).ToString());
        }

        IEnumerator SetLastFashion()
        {
            // Waits at least one frame. If LastData is null by then, EquipLastFashion receives
            // null and changes nothing.
            yield return new WaitForSeconds(0.01f);

            EquipLastFashion(FashionManager.Instance.LastData);
        }

        /// <summary>
        /// Returns true on both paths; during a tutorial the press does nothing else.
        /// </summary>
        public override bool OnBackButton()
        {
            if (!TutorialManager.Instance.InTutorial())
            {
                AudioManager.Instance.Play(AudioID_Global.ui_clic);

                OnClick_Close();
            }

            return true;
        }

        //SCREEN CHANGE
        public void OnClick_Quit()
        {
            // These statics are read later by LoadingWindow's queued steps: target scene Gameplay,
            // state Park, and this window to remove.
            LoadingWindow.m_NextScene = SceneID.ID.Gameplay;
            LoadingWindow.m_NextState = Gameflow.GameState.Park;
            LoadingWindow.m_RemoveWindow = WindowID.ID.FashionWindow;

            LoadingWindow.LoadWindow(LoadingWindow.LoadingType.TransitionGeneric);

            AudioManager.Instance.Stop(ProfileManager.Instance.m_CurrentMusic);
        }

        /// <summary>
        /// The three tab handlers only change m_Category and rerun UpdateWindow; items are not
        /// rebuilt.
        /// </summary>
        public void OnClick_Hats()
        {
            m_Category = FashionCategory.Hats;

            UpdateWindow();
        }

        public void OnClick_Upper()
        {
            m_Category = FashionCategory.Upper;

            UpdateWindow();
        }

        public void OnClick_Lower()
        {
            m_Category = FashionCategory.Lower;

            UpdateWindow();
        }

        /// <summary>
        /// Returns the first hat item in m_Order order, or null when there are no hats; upper and
        /// lower items are never returned.
        /// </summary>
        public FashionItem GetFirstFashion()
        {
            for (int nPanel = 0; nPanel < m_Panels.Count; ++nPanel)
            {
                if (m_Panels[nPanel].FashionType == FashionDatas.ItemType.Hat)
                    return m_Panels[nPanel];
            }

            return null;
        }

    }
}
