/*
 * Builds a tree of UI nodes over the Unity hierarchy: in Awake each node links to its nearest
 * ancestor UINode, registers as its child, and takes UICommand components from child objects named
 * after the lifecycle events. GetData rebuilds a merged dictionary on each call by recursing to
 * the root, layering the global data, every ancestor's private data and a filter entry.
 * OnUpdateData refreshes the filter name, then runs this node's update command and recurses into
 * children unless this node or an ancestor has updates switched off.
 */
using System.Collections.Generic;
using static RalraLia.CustomDelegate;
using UnityEngine;
using UnityEngine.UI;

namespace RalraLia.UILogic
{
    public class UINode : MonoBehaviour, IUIDataReceiver
    {
        /// <summary>
        /// These are the top-level keys of the dictionary built by GetData, so command paths start
        /// with one of them, e.g. "PrivateData.score".
        /// </summary>
        public static string GlobalDataKey = "GlobalData";
        public static string PrivateDataKey = "PrivateData";
        public static string FilterDataKey = "FilterData";

        public string[] UIDataEventNames;
        public string FilterDataFormula; // FilterData的公式，解析后附加到node树，该UINode的所有子node都可以用
        public string FilterDataName; // 最终FilterDataName = FilterDataFormula解析后的结果
        public bool DisableAfterAwake;
        /// <summary>
        /// Only UIDataPrivate components on this object are gathered, not UIDataGlobal ones.
        /// </summary>
        protected UIData[] DataArray;

        protected UICommand OnAwakeCommand;
        protected UICommand OnStartCommand;
        protected UICommand OnEnableCommand;
        protected UICommand OnInitCommand;
        protected UICommand OnUpdateDataCommand;
        protected UICommand OnClickCommand;

        protected UINode ParentNode;
        /// <summary>
        /// Filled by descendants as they wake, so it lists only children whose Awake has already
        /// run.
        /// </summary>
        protected List<UINode> ChildNodes = new List<UINode>();
        private bool mAllowUpdate = true; // 决定这个UINode树是否可以被更新，父节点关闭时所有子节点也不会更新
        public bool AllowUpdate
        {
            get { return mAllowUpdate; }
            set { mAllowUpdate = value; }
        }

        public string[] GetUIDataEventNames()
        {
            return UIDataEventNames;
        }

        public void OnUpdateUIData()
        {
            OnUpdateData();
        }

        public GameObject GetReceiverGameOject()
        {
            return gameObject;
        }

        public UIData[] GetDataComponents()
        {
            return DataArray;
        }

        public List<UINode> GetChildNodes()
        {
            return ChildNodes;
        }

        public void RegisterAsChildNode(UINode child)
        {
            ChildNodes.Add(child);
        }

        public virtual Dictionary<string, object> GetData()
        {
            // The top-level dictionary is new for each call, but nested values, including
            // GlobalData itself, are shared references.
            Dictionary<string, object> data = ParentNode != null ? ParentNode.GetData() : new Dictionary<string, object>();
            if (!data.ContainsKey(GlobalDataKey))
            {
                data[GlobalDataKey] = UIDataGlobal.GlobalData;
            }
            if (DataArray != null && DataArray.Length > 0)
            {
                // Private data of all ancestors and this node merges into one dictionary; on a key
                // clash the deeper node wins because it writes last.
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
            // FilterDataName is a dotted path into the data built so far, and the dictionary it
            // names is copied into FilterData: "PrivateData.items" exposes PrivateData.items.x as
            // FilterData.x to this node and its children.
            if (FilterDataName.Length > 0)
            {
                Dictionary<string, object> filterData = data.ContainsKey(FilterDataKey) ? data[FilterDataKey] as Dictionary<string, object> : new Dictionary<string, object>();
                Dictionary<string, object> filterRefData = UICommand.GetDataByKeys(data, FilterDataName.Split('.')) as Dictionary<string, object>;
                if (filterRefData != null)
                {
                    foreach (var kvp in filterRefData)
                    {
                        filterData[kvp.Key] = kvp.Value;
                    }
                }
                data[FilterDataKey] = filterData;
            }
            return data;
        }

        public UINode GetParentNode()
        {
            return ParentNode;
        }

        public bool IsAllowUpdate()
        {
            // Updates are allowed only when this flag and every ancestor's flag are true.
            return mAllowUpdate && (ParentNode == null || ParentNode.IsAllowUpdate());
        }

        private void Start()
        {
            _onStart();
        }

        private void Awake()
        {

            // Node components
            DataArray = transform.GetComponents<UIDataPrivate>();

            // Node commands
            Transform trans = transform.Find("OnAwake");
            // Transform.Find with a plain name looks only at direct children, so each command
            // object must sit right under the node.
            if (trans != null)
            {
                OnAwakeCommand = trans.GetComponent<UICommand>();
            }
            trans = transform.Find("OnStart");
            if (trans != null)
            {
                OnStartCommand = trans.GetComponent<UICommand>();
            }
            trans = transform.Find("OnEnable");
            if (trans != null)
            {
                OnEnableCommand = trans.GetComponent<UICommand>();
            }
            trans = transform.Find("OnInit");
            if (trans != null)
            {
                OnInitCommand = trans.GetComponent<UICommand>();
            }
            trans = transform.Find("OnUpdateData");
            if (trans != null)
            {
                OnUpdateDataCommand = trans.GetComponent<UICommand>();
            }
            trans = transform.Find("OnClick");
            if (trans != null)
            {
                OnClickCommand = trans.GetComponent<UICommand>();
            }

            // find parent node
            for (Transform ancestor = transform.parent; ParentNode == null && ancestor != null; ancestor = ancestor.parent)
            {
                // The loop stops at the first ancestor that has a UINode, skipping plain objects
                // in between.
                ParentNode = ancestor.GetComponent<UINode>();
            }
            if (ParentNode != null)
            {
                ParentNode.RegisterAsChildNode(this);
            }

            // OnClick Listener
            Button button = GetComponent<Button>();
            if (button != null)
            {
                // Other listeners are removed so clicks go only to OnClick, which subclasses
                // override.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() =>
                {
                    OnClick();
                });
            }
            
            // The awake command runs after the parent link exists, so it can already read ancestor
            // data; DisableAfterAwake deactivates the object afterwards, and the registration
            // below still runs.
            _onAwake();
            if (DisableAfterAwake)
            {
                gameObject.SetActive(false);
            }

            // UIDataManager.instance must exist before any node wakes.
            UIDataManager.instance.RegisterAsReceiver(this);
        }

        private void OnEnable()
        {
            _onEnable();
        }

        protected virtual void _onStart()
        {
            if (OnStartCommand != null)
            {
                OnStartCommand.Execute(this);
            }
        }

        protected virtual void _onAwake()
        {
            if (OnAwakeCommand != null)
            {
                OnAwakeCommand.Execute(this);
            }
        }

        protected virtual void _onEnable()
        {
            if (OnEnableCommand != null)
            {
                OnEnableCommand.Execute(this);
            }
        }

        public void Init()
        {
            if (OnInitCommand != null)
            {
                OnInitCommand.Execute(this);
            }
            // Init runs depth-first: this node's command first, then each child's whole subtree.
            foreach (var child in ChildNodes)
            {
                if (child.transform == transform)
                {
                    continue;
                }
                child.Init();
            }
        }

        public virtual void OnUpdateData()
        {
            // The filter name is refreshed before the allow check, so it stays current even while
            // updates are off.
            UpdateFilterDataName();
            if (!IsAllowUpdate())
            {
                return;
            }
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

        public virtual void OnClick()
        {
            if (OnClickCommand != null)
            {
                OnClickCommand.Execute(this);
            }
        }

        /// <summary>
        /// Replaces each {path} in FilterDataFormula with the value at that path in the node's data
        /// and keeps other text; a missing value becomes empty. With GlobalData.tab = 2,
        /// "PrivateData.list{GlobalData.tab}" gives "PrivateData.list2".
        /// </summary>
        public virtual void UpdateFilterDataName()
        {
            if (FilterDataFormula.Length == 0)
            {
                return;
            }
            // GetData still uses the previous FilterDataName here, so a formula that reads
            // FilterData sees the last resolution.
            Dictionary<string, object> data = GetData();
            string name = string.Empty;
            string format = FilterDataFormula;
            int index = format.IndexOf('{');
            while (index >= 0)
            {
                name += format.Substring(0, index);
                format = format.Substring(index + 1);
                // Each '{' needs a later '}'; without one, index is -1 and Substring throws.
                index = format.IndexOf('}');
                string varName = format.Substring(0, index);
                format = format.Substring(index + 1);
                object value = UICommand.GetDataByKeys(data, varName.Split('.'));
                name += value == null ? string.Empty : value.ToString();
                index = format.IndexOf('{');
            }
            name += format;

            FilterDataName = name;
        }

    }
}
