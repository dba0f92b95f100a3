/*
 * Shows the equipment tab of the hero popup. Its top slots hold the focused hero's equipped items,
 * and a paged grid lists all of that hero's equipment. Awake builds the grid once: it creates
 * RowNum times ColumnNum item cells, sizes and places them to fit ItemParent, and subscribes to
 * inventory changes. UpdateData walks the hero's equipment once, putting equipped items into slots
 * in order and the current page's items into grid cells. It then clears leftover cells and locks
 * slots beyond the hero's slot count. The arrows change mCurrentPage, which UpdateData clamps and
 * UpdatePage displays.
 */
using System;
using System.Collections.Generic;
using RalraLia;
using TormeRix.Config;
using TormeRix.Gameplay;
using TormeRix.Item;
using TormeRix.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace TormeRix.UI
{
	public class PopupHeroInfo_EquipmentTab : PopupHeroInfo_Tab
	{
		[Header("Child Objects")]
		public GameObject[] DisplayObjs;
		public GameObject TabNotice;
        public GameObject Slot4Notice;
        public GameObject Slot5Notice;

        [Header("Item List")]
		public HeroInfoMiddleItem[] EquipedItems;

		public GameObject ItemParent;
		public GameObject ItemPrefab;

		/// <summary>
		/// In the layout code RowNum counts cells along x and ColumnNum counts rows along y; their
		/// product is the page size.
		/// </summary>
		public int RowNum = 5;
		public int ColumnNum = 3;
		/// <summary>
		/// Gap between cells as a fraction of the parent's width (horizontally) or height
		/// (vertically).
		/// </summary>
		public float OffsetPercent = 0.05f;

		[Header("Item List")]
		public Button PrevArrow;
		public Button NextArrow;
		public Text PageNum;

		private int mItemPerPage;
		private int mCurrentPage;
		private int mMaxPage;

		private HeroInfoRightItem[] mItems;

		protected override void Awake()
		{
			base.Awake();

			PrevArrow.onClick.AddListener(() =>
			{
				// UpdatePage hides an arrow on the first or last page, so a click reaching a
				// hidden arrow changes nothing.
				if(PrevArrow.gameObject.activeSelf)
				{
					mCurrentPage--;
					UpdateData();
				}
			});

			NextArrow.onClick.AddListener(() =>
			{
				if(NextArrow.gameObject.activeSelf)
				{
					mCurrentPage++;
					UpdateData();
				}
			});

			mItemPerPage = RowNum * ColumnNum;
			mItems = new HeroInfoRightItem[mItemPerPage];

			//Generate items
			int i;
			int j;
			GameObject[] items = new GameObject[mItemPerPage];

			for(i = 0; i < mItemPerPage; i++)
			{
				items[i] = GameObject.Instantiate(ItemPrefab, ItemParent.transform);
				mItems[i] = items[i].GetComponent<HeroInfoRightItem>();
			}

			//Find best item scale
			var parentRectTrans = ItemParent.transform.GetComponent<RectTransform>();
			var itemRectTrans = ItemPrefab.GetComponent<RectTransform>();

			var scale = 1f;
			// Cell size left after the gaps. Example: parent width 500, RowNum 5, OffsetPercent
			// 0.05 gives (1 - 0.2) / 5 * 500 = 80 per cell, and with 25-unit gaps 5*80 + 4*25
			// fills the 500 exactly.
			var useableWidth = (1f - OffsetPercent * (RowNum - 1)) / RowNum * parentRectTrans.rect.width;
			var useableHeight = (1f - OffsetPercent * (ColumnNum - 1)) / ColumnNum * parentRectTrans.rect.height;

			// The smaller of the width and height ratios is kept so an item fits its cell both
			// ways without distortion. Example: a 100x100 prefab in 80x90 cells scales by 0.8.
			var candidateScale = useableWidth / itemRectTrans.rect.width;
			scale = candidateScale;
			candidateScale = useableHeight / itemRectTrans.rect.height;

			if(candidateScale < scale)
			{
				scale = candidateScale;
			}

			//Find start position
			var startX = parentRectTrans.rect.position.x + useableWidth /2;
			// The first cell's centre sits half a cell in from the parent rect's corner, and each
			// later row steps downward from it.
			var startY = -parentRectTrans.rect.position.y - useableHeight /2;

			//Calculate expand size
			var expandX = parentRectTrans.rect.width * OffsetPercent;
			var expandY = parentRectTrans.rect.height * OffsetPercent;

			for(j = 0; j < ColumnNum; j++)
			{			
				for(i = 0; i < RowNum; i++)
				{
					// Row-major index. With RowNum 5, the cell at i=2, j=1 is id 7.
					var id = i + j * RowNum;

                    if (id == 0)
                    {
                        // Only the first cell gets this fixed name and a TutorialButton component.
                        items[id].name = "ItemTutorial";
                        items[id].AddComponent<TutorialButton>();
                    }
                    else
                    {
                        items[id].name = "Item" + id;
                    }

					var rectTrans = items[id].GetComponent<RectTransform>();

					//Reset anchored position
					var anchoredPos = rectTrans.anchoredPosition;
					anchoredPos.x = startX + (expandX + useableWidth) * i;
					anchoredPos.y = startY - (expandY + useableHeight) * j;
					rectTrans.anchoredPosition = anchoredPos;

					//Reset local scale
					var localScale = itemRectTrans.localScale;
					localScale.x *= scale;
					localScale.y *= scale;
					rectTrans.localScale = localScale;
				}
			}			

			// Subscribed for the object's whole life, until OnDestroy; while the tab is inactive,
			// UpdateData returns early.
			SingletonMono<InventoryManager>.instance.OnEquipmentUpdated += OnEquipmentUpdated;
		}

		void OnDestroy()
		{
			SingletonMono<InventoryManager>.instance.OnEquipmentUpdated -= OnEquipmentUpdated;
		}

        /// <summary>
        /// enable true means this tab is the selected one. Its button is then disabled so it cannot
        /// be reselected, and an unselected button gets the grey material.
        /// </summary>
        public override void OnTabInteract(bool enable)
		{
			TabButton.interactable = !enable;

			TabButton.GetComponent<Image>().material = TabButton.interactable ? SingletonMono<UIGlobalInfo>.instance.GreyMaterial : null;
			TabText.color = enable ? new Color(0.563f, 0.73f, 0.82f, 1) : new Color(0.512f, 0.555f, 0.539f, 1);

			foreach (var displayObj in DisplayObjs)
				displayObj.SetActive(enable);

			UpdateData();
			OnNoticeUpdated();

			// Slot notices are shown once on selection and then marked viewed, so they are gone
			// the next time the tab opens.
			if (enable)
			{
                HeroLogic hero = mParent.GetCurrentFocusHero();
				Slot4Notice.SetActive(hero.HasNewNotice("Slot4Notice"));
				hero.ViewNotice("Slot4Notice");

                Slot5Notice.SetActive(hero.HasNewNotice("Slot5Notice"));
                hero.ViewNotice("Slot5Notice");
			}

			SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.CHARACTER_EQUIPMENT.ToString() + "_Tab");
		}

		public override void UpdateData()
		{
			if (!gameObject.activeSelf)
				return;

			var hero = mParent.GetCurrentFocusHero();
			var heroStat = (HeroStat)hero.CharacterStat;

			// Cell background is picked by the item's effect count: 0 effects uses the first
			// colour, and 4 or more use the last. The clamp at the indexing line maps 7 effects to
			// index 4.
			Color[] itemBackgroundColor = new[]
			{
				new Color(0 / 255f, 0 / 255f, 0 / 255f, 1),
				new Color(0.5f, 0.5f, 0.5f, 1),
				new Color(0 / 255f, 0 / 255f, 255 / 255f, 1),
				new Color(0.5f, 0 / 255f, 0.5f, 1),
				new Color(250 / 255f, 199 / 255f, 12 / 255f, 1)
			};

			//Loop equipments that hero already owned
			int visibleElements = 0;
			int currentElements = 0;

			var equipments = SingletonMono<InventoryManager>.instance.GetHeroEquipments(hero.CharacterInfo.id);

			// Example: 16 items at 15 per page give 2 pages. No items still gives 1 page so the
			// label reads "1/1", and the clamp below pulls mCurrentPage back when items vanish
			// from the last page.
			mMaxPage = Mathf.CeilToInt((float)equipments.Count / mItemPerPage);
			if(mMaxPage == 0)
				mMaxPage = 1;

			if(mCurrentPage > mMaxPage - 1)
				mCurrentPage = mMaxPage - 1;

			// Number of items to skip before the current page; page index 1 with 15 per page skips
			// 15.
			int begin = mItemPerPage * mCurrentPage;

			foreach (int itemId in equipments.Keys)
			{
				var data = equipments[itemId];
				var template = Singleton<ConfigManager>.instance.mConfigEquipmentTemplate.GetConfig(data.TemplateId);

				// Equipped items are placed into slots before the page skip, so they fill slots in
				// dictionary order whatever page is shown.
				bool isEquiped = heroStat.IsEquiped(itemId);

				// A per-iteration copy, like data, so each click listener opens its own item.
				int capturedItemId = itemId;

				//Equiped items
				if (isEquiped)
				{
					if(currentElements >= EquipedItems.Length)
						continue;

					EquipedItems[currentElements].ItemButton.gameObject.SetActive(true);
					EquipedItems[currentElements].ItemButton.onClick.RemoveAllListeners();
					EquipedItems[currentElements].ItemButton.onClick.AddListener(() =>
					{
						SingletonMono<PopUpManager>.instance.PushPopup("PopupEquipItem", capturedItemId, data);
						if (!SingletonMono<TutorialManager>.instance.OnTutorial)
							SingletonMono<TutorialManager>.instance.ForceDoneTutorial(7);
					});

					EquipedItems[currentElements].ItemImage.sprite = ResourceManager.Load<Sprite>(template.ImagePath);
					EquipedItems[currentElements].LockImage.gameObject.SetActive(false);

					currentElements++;
				}

				//Left items
				if (begin > 0 || visibleElements == mItemPerPage)
				{
					// Items before the page are counted down here. Once the page holds
					// mItemPerPage cells, later items still pass through this check so equipped
					// ones keep filling slots.
					begin--;
					continue;
				}

				mItems[visibleElements].BackgroundColor.color = itemBackgroundColor[Mathf.Max(Mathf.Min(data.Effects.Count, itemBackgroundColor.Length - 1), 0)];
				mItems[visibleElements].Background.SetActive(true);
				mItems[visibleElements].IconImage.gameObject.SetActive(true);
				mItems[visibleElements].IconImage.sprite = ResourceManager.Load<Sprite>(template.ImagePath);

				mItems[visibleElements].EquipedIcon.gameObject.SetActive(isEquiped);
				mItems[visibleElements].NewIcon.gameObject.SetActive(!data.IsViewed);
				mItems[visibleElements].SetData(data);

				mItems[visibleElements].ItemButton.onClick.RemoveAllListeners();
				mItems[visibleElements].ItemButton.interactable = true;
				mItems[visibleElements].ItemButton.onClick.AddListener(() =>
				{
					// Marks the item as seen, which clears its new icon on the next refresh.
					data.View();
					SingletonMono<PopUpManager>.instance.PushPopup("PopupEquipItem", capturedItemId, data);

					if (!SingletonMono<TutorialManager>.instance.OnTutorial)
						SingletonMono<TutorialManager>.instance.ForceDoneTutorial(7);
				});

				visibleElements++;
			}

			// Clears cells the current page does not use, so items from a previous, fuller page do
			// not linger.
			for (; visibleElements < mItemPerPage; visibleElements++)
			{
				mItems[visibleElements].BackgroundColor.color = itemBackgroundColor[0];
				mItems[visibleElements].Background.SetActive(false);
				mItems[visibleElements].IconImage.gameObject.SetActive(false);
				mItems[visibleElements].EquipedIcon.gameObject.SetActive(false);
				mItems[visibleElements].NewIcon.gameObject.SetActive(false);
				mItems[visibleElements].SetData(null);
				mItems[visibleElements].ItemButton.interactable = false;
			}

			//LockImage
			for (; currentElements < EquipedItems.Length; currentElements++)
			{
				// An unused slot hides its button. Its lock shows only at or beyond
				// GetEquipSlotNum: with 3 usable of 5 slots, slots 3 and 4 show locks and an empty
				// slot below 3 shows neither.
				EquipedItems[currentElements].ItemButton.gameObject.SetActive(false);
				EquipedItems[currentElements].LockImage.gameObject.SetActive(currentElements >= heroStat.GetEquipSlotNum());
			}

			UpdateFastData();
			UpdatePage();
		}

		/// <summary>
		/// This tab has no currency-dependent data, so gold updates change nothing here.
		/// </summary>
		public override void UpdateFastData()
		{

		}

		private void UpdatePage()
		{
			// Example: page index 0 of 2 shows only the next arrow and reads "1/2".
			PrevArrow.gameObject.SetActive(mCurrentPage > 0);
			NextArrow.gameObject.SetActive(mCurrentPage < mMaxPage - 1);

			PageNum.text = (mCurrentPage + 1) + "/" + mMaxPage;
		}

		private void OnEquipmentUpdated()
		{
			UpdateData();
			OnNoticeUpdated();
		}

		/// <summary>
		/// The badge shows only while the tab is not selected (its button is interactable) and the
		/// hero has a new item or an unviewed slot 4 or 5 notice.
		/// </summary>
		public override void OnNoticeUpdated()
		{
			var hero = mParent.GetCurrentFocusHero();
			TabNotice.SetActive(TabButton.interactable
				&& (SingletonMono<InventoryManager>.instance.IsHeroHasNewItem(hero.CharacterInfo.id) || hero.HasNewNotice("Slot4Notice") || hero.HasNewNotice("Slot5Notice")));
		}
	}
}
