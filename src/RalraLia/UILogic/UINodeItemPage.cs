/*
 * Shows a collection one page at a time in a fixed grid of reused item objects. _onAwake
 * instantiates ItemXNum × ItemYNum copies of ItemPrefab, sizes and places them inside this
 * RectTransform, and stores the current and max page under the object's name in its UIDataPrivate.
 * The collection is the dictionary at FilterDataName, keyed by item index strings plus an optional
 * "-1" empty entry. GetData copies the current page's entries into FilterData under per-slot keys,
 * and OnUpdateData points each item node at its slot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalraLia.UILogic
{
    /// <summary>
    /// 分页显示列表数据的UINode
    /// </summary>
    public class UINodeItemPage : UINode
    {

        /// <summary>
        /// These keys are appended to the object's name, so an object named "Bag" stores its page
        /// at Bag.NodeItemPage_CurrentPage in private data.
        /// </summary>
        public static string UINODE_ITEMPAGE_CURRENTPAGE_KEY = "NodeItemPage_CurrentPage";
        public static string UINODE_ITEMPAGE_MAXPAGE_KEY = "NodeItemPage_MaxPage";
        public static string UINODE_ITEMPAGE_NEXTPAGE_KEY = "NodeItemPage_NextPage";
        public static string UINODE_ITEMPAGE_PrevAGE_KEY = "NodeItemPage_PrevPage";

        public GameObject ItemPrefab; // 每个会被复用显示的物体

        public int ItemXNum = 1;
        public int ItemYNum = 1;
        public float SpacePercentage = 0.1f; // 物体之间的间距占整个区域的比例

        private UIDataPrivate mDataPrivate;
        private string mCurrentPageKey;
        private string mMaxPageKey;
        private int mItemPerPage; // 1页共有多少个物体
        /// <summary>
        /// The per-slot FilterData keys are this prefix plus the slot number or "Null".
        /// </summary>
        private string mItemFilterName;

        private Dictionary<int, UINode> mItemNodes = new Dictionary<int, UINode>(); // 页面上所有的Item节点

        /// <summary>
        /// Page state and items are set up before base._onAwake runs the awake command, so that
        /// command already sees page 1 of 1.
        /// </summary>
        protected override void _onAwake()
        {
            mCurrentPageKey = gameObject.name + "." + UINODE_ITEMPAGE_CURRENTPAGE_KEY;
            mMaxPageKey = gameObject.name + "." + UINODE_ITEMPAGE_MAXPAGE_KEY;
            mDataPrivate = UICommand.GetDataPrivateComponent(this);
            mItemPerPage = ItemXNum * ItemYNum;
            mItemFilterName = gameObject.name + "Item";

            UIDataGlobal.SetData(mDataPrivate.GetData(), mMaxPageKey, 1);
            UIDataGlobal.SetData(mDataPrivate.GetData(), mCurrentPageKey, 1);

            // 为了统一大小，计算一下比例缩放和相对位置
            int i = 0, j = 0;
            // 实例化，有多少就创建多少个Item，后续都在这些Item上面修改数据去更新UI
            GameObject[] itemArray = new GameObject[mItemPerPage];
            for (i = 0; i < mItemPerPage; ++i)
            {
                // Items are parented here, so a UINode on an item finds this node as its parent in
                // its own Awake and becomes a child.
                itemArray[i] = Object.Instantiate(ItemPrefab, transform);
            }

            RectTransform canvasRectT = transform.GetComponent<RectTransform>();
            RectTransform rectT = ItemPrefab.GetComponent<RectTransform>();
            float scale = 1;
            // Each cell gets an equal share after the gaps: 3 columns at SpacePercentage 0.1 give
            // (1 - 0.2) / 3 ≈ 0.267 of this rect's width.
            float width = (1f - SpacePercentage * (ItemXNum - 1)) / ItemXNum * canvasRectT.rect.width;
            float height = (1f - SpacePercentage * (ItemYNum - 1)) / ItemYNum * canvasRectT.rect.height;
            float widthScale = width / rectT.rect.width;
            scale = widthScale;
            float heightScale = height / rectT.rect.height;
            // The smaller scale wins, so the prefab keeps its aspect ratio and fits its cell.
            if (heightScale < scale)
            {
                scale = heightScale;
            }
            // rect.position is the lower-left corner relative to the pivot, so with a centred
            // pivot initX and initY are the centre of the top-left cell.
            float initX = canvasRectT.rect.position.x + width / 2;
            float initY = -canvasRectT.rect.position.y - height / 2;
            float spaceX = canvasRectT.rect.width * SpacePercentage;
            float spaceY = canvasRectT.rect.height * SpacePercentage;
            for (j = 0; j < ItemYNum; j++)
            {
                for (i = 0; i < ItemXNum; i++)
                {
                    // Slots run row by row from the top left: with 3 columns, column 1 of row 2 is
                    // slot 7.
                    int index = i + j * ItemXNum;
                    itemArray[index].name = "Item" + index;
                    RectTransform curRectT = itemArray[index].GetComponent<RectTransform>();
                    Vector2 curPos = curRectT.anchoredPosition;
                    curPos.x = initX + (spaceX + width) * i;
                    curPos.y = initY - (spaceY + height) * j;
                    curRectT.anchoredPosition = curPos;
                    Vector3 curScale = rectT.localScale;
                    curScale.x *= scale;
                    curScale.y *= scale;
                    curRectT.localScale = curScale;

                    UINode itemNode = itemArray[index].GetComponent<UINode>();
                    if (itemNode != null)
                    {
                        mItemNodes[index] = itemNode;
                    }
                }
            }

            base._onAwake();
        }

        /// <summary>
        /// Matches UINode.GetData except for the filter step, which copies only the current page
        /// instead of the whole collection.
        /// </summary>
        public override Dictionary<string, object> GetData()
        {
            Dictionary<string, object> data = ParentNode != null ? ParentNode.GetData() : new Dictionary<string, object>();
            if (!data.ContainsKey(GlobalDataKey))
            {
                data[GlobalDataKey] = UIDataGlobal.GlobalData;
            }
            if (DataArray != null && DataArray.Length > 0)
            {
                Dictionary<string, object> privateData = data.ContainsKey(PrivateDataKey) ? data[PrivateDataKey] as Dictionary<string, object> : new Dictionary<string, object>();
                foreach (var item in DataArray)
                {
                    Dictionary<string, object> localData = item.GetData();
                    if (localData == null)
                    {
                        continue;
                    }
                    foreach (var localKvp in localData)
                    {
                        privateData[localKvp.Key] = localKvp.Value;
                    }
                }
                data[PrivateDataKey] = privateData;
            }
            if (FilterDataName.Length > 0)
            {
                Dictionary<string, object> filterData = data.ContainsKey(FilterDataKey) ? data[FilterDataKey] as Dictionary<string, object> : new Dictionary<string, object>();
                Dictionary<string, object> filterRefData = UICommand.GetDataByKeys(data, FilterDataName.Split('.')) as Dictionary<string, object>;
                if (filterRefData != null)
                {
                    Dictionary<string, object> privateData = mDataPrivate.GetData();
                    // The page must already be stored in private data; _onAwake stores page 1.
                    int curPage = int.Parse(UICommand.GetDataByKeys(privateData, mCurrentPageKey.Split('.')).ToString());
                    foreach (var kvp in filterRefData)
                    {
                        // Every key must parse as an integer and is shifted to a page slot: with 6
                        // per page on page 2, key "8" lands in slot 2 and keys outside 6 to 11,
                        // including "-1", are skipped.
                        int slot = int.Parse(kvp.Key.ToString()) - (curPage - 1) * mItemPerPage;
                        if (slot >= 0 && slot < mItemPerPage)
                        {
                            filterData[mItemFilterName + slot] = kvp.Value;
                        }
                    }
                    // The empty entry is copied on every page so that slots past the last item can
                    // point at it.
                    if (filterRefData.ContainsKey((-1).ToString())) //null
                    {
                        filterData[mItemFilterName + "Null"] = filterRefData[(-1).ToString()];
                    }
                }
                data[FilterDataKey] = filterData;
            }
            return data;
        }

        public override void OnUpdateData()
        {
            // Unlike UINode.OnUpdateData, this version does not check IsAllowUpdate.
            UpdateFilterDataName();

            // 更新分页数据
            Dictionary<string, object> privateData = mDataPrivate.GetData();
            object storedPage = UICommand.GetDataByKeys(privateData, mCurrentPageKey.Split('.'));
            int curPage = storedPage == null ? 1 : int.Parse(storedPage.ToString());
            Dictionary<string, object> items = UICommand.GetDataByKeys(GetData(), FilterDataName.Split('.')) as Dictionary<string, object>;
            // If FilterDataName does not name a dictionary, no command or child update runs.
            if (items == null)
            {
                return;
            }
            // The "-1" entry for empty slots is no item. For example, 7 items at 6 per page give
            // (7 - 1) / 6 + 1 = 2 pages, and 6 items give 1.
            int itemCount = items.ContainsKey((-1).ToString()) ? items.Count - 1 : items.Count;
            // Integer division truncates toward zero, so no items gives (0 - 1) / 6 + 1 = 1 page.
            int maxPage = (itemCount - 1) / mItemPerPage + 1;
            if (curPage > maxPage)
            {
                curPage = maxPage;
            }

            // The argument is the item count from this page on: 7 items on page 2 at 6 per page
            // give 1, so slot 0 shows item 6 and slots 1 to 5 show the empty entry.
            UpdateItemFilterName(itemCount - mItemPerPage * (curPage - 1));

            // The clamped page is stored before children update, so their GetData calls slice the
            // right page.
            UIDataGlobal.SetData(mDataPrivate.GetData(), mMaxPageKey, maxPage);
            UIDataGlobal.SetData(mDataPrivate.GetData(), mCurrentPageKey, curPage);

            // 更新数据
            if (OnUpdateDataCommand != null)
            {
                OnUpdateDataCommand.Execute(this);
            }
            foreach (var child in ChildNodes)
            {
                if (child.transform == transform)
                {
                    continue;
                }
                child.OnUpdateData();
            }
        }

        private void UpdateItemFilterName(int maxItem)
        {
            if (mItemNodes.Count <= 0)
            {
                return;
            }
            foreach (var kvp in mItemNodes)
            {
                // Slot 2 of an object named Bag gets "FilterData.BagItem2", and the item then sees
                // that entry's fields in its own FilterData when the entry is a dictionary.
                kvp.Value.FilterDataName = FilterDataKey + "." + (kvp.Key < maxItem ? mItemFilterName + kvp.Key : mItemFilterName + "Null"); // 通过FilterData来将列表数据拆成单个数据
            }
        }

        public void PreviousPage()
        {
            Dictionary<string, object> privateData = mDataPrivate.GetData();
            object storedPage = UICommand.GetDataByKeys(privateData, mCurrentPageKey.Split('.'));
            int curPage = storedPage == null ? 1 : int.Parse(storedPage.ToString());
            if (curPage <= 1)
            {
                return;
            }
            // SetData notifies the node that owns mDataPrivate, so changing the page triggers a
            // refresh.
            mDataPrivate.SetData(mCurrentPageKey, curPage - 1); 
        }

        public void NextPage()
        {
            Dictionary<string, object> privateData = mDataPrivate.GetData();
            object storedPage = UICommand.GetDataByKeys(privateData, mCurrentPageKey.Split('.'));
            int curPage = storedPage == null ? 1 : int.Parse(storedPage.ToString());
            // No upper bound is checked here; OnUpdateData clamps a page past the last back to
            // maxPage.
            if (curPage < 1)
            {
                return;
            }
            mDataPrivate.SetData(mCurrentPageKey, curPage + 1);
        }
    }

}
