/*
 * Keeps pools of WidgetWindow objects grouped by name. Each name has a used list and an idle list,
 * and the root widget is built from the WidgetWindowBase found on the GUICamera object.
 * RequestWidget hands out an idle widget at once when one exists. Otherwise it starts a prefab
 * load, and OnPrefabLoaded wraps every WidgetWindowBase in the prefab, parents it under the root
 * and runs the callback. A Rebuild phase renumbers the tree (depth groups, hierarchical ids,
 * visibility, active state) and refills inputWidgets, which HandleInput walks from last to first.
 * Registered owners suspend tap handling and, together with entries in loadingRequests, decide
 * whether the loading widget is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using static LifeViewMonoBehaviour;
using Life.Unity.Utility;
using Algorithms;
using App.Scenes;
using Game2;
using TutorialSteps;

namespace App.Views
{
    public sealed class WidgetManager
    {
        /// <summary>
        /// OnPhase only acts on Rebuild; Idle falls through the switch and does nothing.
        /// </summary>
        public enum UpdateKind
        {
            Idle = 0,
            Rebuild,
        }

        // 로딩 상태를 표시할 위젯.
        private WidgetWindow loadingWidget;

        // 정렬 번호를 매긴 위젯들과 입력을 받는 위젯들.
        private readonly List<WidgetWindow> indexedWidgets = new List<WidgetWindow>();
        /// <summary>
        /// Filled by RebuildTree in pre-order tree order; HandleInput and the pivot search both
        /// walk it from the end, so later widgets are asked first.
        /// </summary>
        private readonly List<WidgetWindow> inputWidgets = new List<WidgetWindow>();

        // 위젯들.
        private readonly Dictionary<string, List<WidgetWindow>> idleWidgets = new Dictionary<string, List<WidgetWindow>>();
        /// <summary>
        /// CreateNamedWidget always adds a key to both dictionaries together, so any key in
        /// idleWidgets also exists in usedWidgets; MoveToIdle and TakeIdleWidget index usedWidgets
        /// on that basis.
        /// </summary>
        private readonly Dictionary<string, List<WidgetWindow>> usedWidgets = new Dictionary<string, List<WidgetWindow>>();

        // 로딩 중인 위젯들.
        private Dictionary<string, List<LoadRequest>> loadingRequests = new Dictionary<string, List<LoadRequest>>();

        private WidgetWindow rootWidget;
        // 루트 위젯.
        public WidgetWindow RootWidget
        {
            get { return rootWidget; }
            private set { rootWidget = value; }
        }

        // 두 개 이상의 컨트롤러에서 공통으로 입력을 잠그고자 할 때.
        private readonly List<object> retainedObjects = new List<object>();

        private AssetLoader context;
        public AssetLoader Context
        {
            get { return context; }
            set { context = value; }
        }

        /// <summary>
        /// The root widget's ids are set to {0}, so every id later built by AssignIndices starts
        /// with 0.
        /// </summary>
        public WidgetManager(AssetLoader loader, TapDetector input, float cameraSize, string rootName, string loadingName)
        {
            // The input check comes first, so a null detector fails before the camera or root are
            // touched.
            if (input == null)
            {
                throw new ArgumentNullException("Failed and e.UnityInput == null");
            }

            Context = loader;
            // SetCameraSize needs the GUICamera object's first child to carry a Camera; it runs
            // before the root search.
            SetCameraSize(cameraSize);

            // GameObject.Find only returns active objects, so GUICamera must be active when the
            // manager is constructed.
            GameObject guiCamera = GameObject.Find("GUICamera");
            guiCamera.gameObject.layer = guiCamera.gameObject.layer;
            guiCamera.transform.parent = guiCamera.transform.GetChild(0);
            guiCamera.transform.localPosition = Vector3.zero;
            guiCamera.transform.localRotation = Quaternion.identity;
            guiCamera.transform.localScale = Vector3.one;

            // FindComponent with true only accepts a component on the GUICamera object itself, not
            // on its descendants.
            WidgetWindowBase rootBase = guiCamera.FindComponent<WidgetWindowBase>(true);
            if (null != rootBase)
            {
                // The root is registered under rootName like any other widget, so it appears in
                // usedWidgets.
                RootWidget = CreateNamedWidget(rootName, rootBase);
                RootWidget.ApplyEnabled(true, false);

                // 루트 위젯 초기화.
                RootWidget.ApplyVisible(true, false);

                RootWidget.ComponentIds(new short[] { 0 });

                // 입력 처리 등록.
                input.AddTapped(new TapDetector.TapHandler(this.HandleInput));
            }
            else
            {
                throw new PageLoadException(string.Format("Not found widget WidgetWindowBase.", new object[] { }));
            }

            // 로딩 상태 위젯.
            RequestWidget(loadingName, new Action<WidgetWindow>(this.SetLoadingWidget));
        }

        #region GameMessageManager 콜백
        /// <summary>
        /// The args are ignored.
        /// </summary>
        public void OnPhase(UpdateKind kind, params object[] args)
        {
            switch (kind)
            {
                case UpdateKind.Rebuild:
                    // 위젯윈도우 내역을 화면과 같도록 재배치.
                    RebuildTree();
                    break;
            }
        }
        #endregion

        #region 위젯 생성 및 해제
        /// <summary>
        /// The key is the string form of a random float. The loop only retries while that string
        /// already exists as an idle key.
        /// </summary>
        public WidgetWindow CreateAnonymousWidget(WidgetWindowBase widgetBase = null)
        {
            string key;
            // 중복되지 않는 키를 만들어 낸다.
            do
            {
                key = UnityEngine.Random.Range(float.MinValue, float.MaxValue).ToString();
            }
            while (idleWidgets.ContainsKey(key));

            return CreateNamedWidget(key, widgetBase);
        }

        /// <summary>
        /// Both branches build a new WidgetWindow and record it as used; several widgets may share
        /// one key. The first widget for a key also creates both empty lists. Nothing is attached
        /// to a parent here.
        /// </summary>
        public WidgetWindow CreateNamedWidget(string key, WidgetWindowBase widgetBase = null)
        {
            WidgetWindow widget = null;
            // 처음 만드는 위젯이면 키를 추가.
            if (!idleWidgets.ContainsKey(key))
            {
                widget = new WidgetWindow(this, widgetBase, key);
                idleWidgets.Add(key, new List<WidgetWindow>());
                usedWidgets.Add(key, new List<WidgetWindow>());
                usedWidgets[key].Add(widget);
            }
            else
            {
                widget = new WidgetWindow(this, widgetBase, key);
                usedWidgets[key].Add(widget);
            }

            return widget;
        }

        /// <summary>
        /// Looks up the widget's own Name(); an unknown name changes nothing. The widget keeps its
        /// parent in the tree.
        /// </summary>
        public void MoveToIdle(WidgetWindow widget)
        {
            if (idleWidgets.ContainsKey(widget.Name()))
            {
                usedWidgets[widget.Name()].Remove(widget);
                idleWidgets[widget.Name()].Add(widget);
            }
        }

        // 위젯을 만든 다음 그룹에 붙인다.
        public WidgetWindow CreateAndName(string group, WidgetWindowBase widgetBase = null)
        {
            // Unlike CreateWidgetInGroup, the widget gets a random key, so it can only be found
            // again through the tree or the returned reference.
            WidgetWindow widget = CreateAnonymousWidget(widgetBase);
            AddChildWidget(widget, group);

            return widget;
        }

        // 위젯을 만든 다음 그룹에 붙인다.
        public WidgetWindow CreateWidgetInGroup(string key, string group, WidgetWindowBase widgetBase = null)
        {
            // The widget attaches to the first used widget under the group key, or to the root if
            // that group has none.
            WidgetWindow widget = CreateNamedWidget(key, widgetBase);
            AddChildWidget(widget, group);

            return widget;
        }

        /// <summary>
        /// When no idle widget exists, the prefab is loaded and OnPreloaded parks the resulting
        /// widget in the idle list, so a later RequestWidget for the same name is served without
        /// loading.
        /// </summary>
        public void PreloadWidget(string name)
        {
            if (TakeIdleWidget(name) != null)
            {
                return;
            }

            LoadRequest request = new LoadRequest();
            request.IsPending = true;
            request.Name = name;
            request.Callback = new Action<WidgetWindow>(OnPreloaded);

            // OnPrefabLoaded reads this array by position: index 0 is the name, index 1 the
            // request.
            PrefabLoader.Load(name, new Action<GameObject, object[]>(OnPrefabLoaded), new object[] { name, request }, Context);
        }

        /// <summary>
        /// When an idle widget is available, the callback runs before returning and the result is
        /// null. Otherwise the returned request lets the caller Release it, which makes
        /// OnPrefabLoaded skip creation and the callback.
        /// </summary>
        public IPoolable RequestWidget(string name, Action<WidgetWindow> callback)
        {
            WidgetWindow widget = TakeIdleWidget(name);
            if (widget != null)
            {
                if (callback != null)
                {
                    callback(widget);
                }

                return null;
            }

            LoadRequest request = new LoadRequest();
            request.IsPending = true;
            request.Name = name;
            request.Callback = callback;

            PrefabLoader.Load(name, new Action<GameObject, object[]>(OnPrefabLoaded), new object[] { name, request }, Context);

            return request;
        }
        #endregion

        #region 기타
        /// <summary>
        /// Looks the camera up again on each call, so it works after the constructor has run.
        /// </summary>
        public void SetCameraSize(float size)
        {
            GameObject guiCamera = GameObject.Find("GUICamera");
            guiCamera.transform.GetChild(0).FindComponent<Camera>(true).orthographicSize = size;
        }

        /// <summary>
        /// Collects one line per loading name with its request count, then each registered owner's
        /// ToString, into a StringBuilder.
        /// </summary>
        public void DumpStatus()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("//------UIController.Status------//");

            foreach (var pair in loadingRequests)
            {
                builder.AppendLine(pair.Key + ".Count is " + pair.Value.Count);
            }

            builder.AppendLine("//------MessageCallBack.Status------//");

            foreach (var each in retainedObjects)
            {
                builder.AppendLine(each.ToString());
            }
        }
        #endregion



        #region 위젯 생성 및 해제
        // 위젯 하나를 파괴.
        private void RemoveWidget(WidgetWindow widget)
        {
            foreach (var pair in idleWidgets)
            {
                if (pair.Value.Equals(widget))
                {
                    idleWidgets.Remove(pair.Key);
                    break;
                }
            }

            DetachWidget(widget);
        }

        // 리소스 로딩중인 위젯 하나 추가.
        private void AddLoadRequest(LoadRequest request)
        {
            // A request is not recorded when one with the same name and an equal Callback delegate
            // is already there (same target and method); loading is switched on only for a new
            // entry.
            if (!loadingRequests.ContainsKey(request.Name))
            {
                loadingRequests.Add(request.Name, new List<LoadRequest>());
            }

            if (!loadingRequests[request.Name].Any(each => each.Callback == request.Callback))
            {
                loadingRequests[request.Name].Add(request);
                // 아직 리소스가 적재되지 않았으니 적재 완료 했는지 확인하는 flag를 켜준다.
                SetLoading(true);
            }
        }

        // 리소스 로딩중인 위젯 하나 제거.
        private void RemoveLoadRequest(LoadRequest request)
        {
            // The loading flag is only recomputed when the last request for a name is removed.
            if (loadingRequests.ContainsKey(request.Name) && loadingRequests[request.Name].Contains(request))
            {
                loadingRequests[request.Name].Remove(request);

                if (loadingRequests[request.Name].Count == 0)
                {
                    loadingRequests.Remove(request.Name);
                    // Loading stays on while any name still has requests or any owner is
                    // registered.
                    SetLoading(0 < loadingRequests.Count || 0 < retainedObjects.Count);
                }
            }
        }

        // 리소스가 적재되었을 때 콜백함수로 생성을 마저 해준다.
        private void OnPrefabLoaded(GameObject prefab, object[] args)
        {
            // A released request still gets IsPending cleared before the early return, so it reads
            // as no longer active.
            string name = args[0] as string;
            LoadRequest request = args[1] as LoadRequest;
            request.IsPending = false;

            if (request.IsLocked)
            {
                return;
            }

            Action<WidgetWindow> callback = request.Callback;
            // Inactive objects are included, so disabled parts of the prefab also become widgets.
            WidgetWindowBase[] bases = prefab.FindComponentsRecursively<WidgetWindowBase>(true);

            WidgetWindow widget = null;
            // Every WidgetWindowBase found becomes its own widget under the same name. Each is
            // reparented directly under the root, which lifts nested ones out of their parent. The
            // callback only receives the last widget built, or null when the prefab has none; for
            // a prefab with three bases, usedWidgets[name] gains three entries and the callback
            // gets the third.
            foreach (var each in bases)
            {
                widget = CreateNamedWidget(name, each);
                AttachToRoot(each);
            }

            if (callback != null)
            {
                callback(widget);
            }
        }

        // 미리 불러온 위젯은 쉬는 위젯으로 넘긴다.
        private void OnPreloaded(WidgetWindow widget)
        {
            MoveToIdle(widget);
        }

        #endregion

        #region DontDestroyOnLoad UI 생성 및 해제
        #region Message
        /// <summary>
        /// Registering the same owner twice is ignored. While any owner is registered, the loading
        /// widget is enabled and HandleInput drops all taps.
        /// </summary>
        public void Register(object owner)
        {
            if (!retainedObjects.Contains(owner))
            {
                retainedObjects.Add(owner);
                SetLoading(true);
            }
        }

        public void Unregister(object owner)
        {
            // The flag is only recomputed when the owner was actually in the list.
            if (retainedObjects.Remove(owner))
            {
                SetLoading(0 < loadingRequests.Count || 0 < retainedObjects.Count);
            }
        }
        #endregion

        #region Apply
        // 현재 로딩중인 윈도우들이 있는지 여부.
        private void SetLoading(bool loading)
        {
            // Does nothing until the loading widget requested in the constructor has arrived.
            if (loadingWidget != null)
            {
                loadingWidget.ApplyEnabled(loading, false);
            }
        }

        // 중첩 방지를 위해서 확인용.
        private bool HasWidgetKey(string key)
        {
            return idleWidgets.ContainsKey(key);
        }

        // 쉬고 있는 위젯을 가져온 다음 사용 중으로 넘겨줌.
        private WidgetWindow TakeIdleWidget(string key)
        {
            // Takes the oldest idle widget (index 0) and appends it to the used list.
            if (HasWidgetKey(key) && 0 < idleWidgets[key].Count)
            {
                WidgetWindow widget = idleWidgets[key].ElementAt(0);

                usedWidgets[key].Add(widget);
                idleWidgets[key].RemoveAt(0);
                
                return widget;
            }

            return null;
        }

        // 부모 설정.
        private void AttachToRoot(WidgetWindowBase widgetBase)
        {
            // The position is reset to zero and then overwritten by the final assignment, so the
            // widget ends at local position (-0.25, 0.25, 0) under the root.
            widgetBase.gameObject.transform.parent = RootWidget.Value().transform;
            widgetBase.gameObject.transform.localPosition = Vector3.zero;
            widgetBase.gameObject.transform.localRotation = Quaternion.identity;
            widgetBase.gameObject.transform.localScale = Vector3.one;
            widgetBase.gameObject.transform.localPosition = new Vector3(-0.25f, 0.25f, 0);
        }

        // 로딩 상태를 표시할 위젯 설정.
        private void SetLoadingWidget(WidgetWindow widget)
        {
            // The loading widget starts visible but disabled; SetLoading(true) enables it.
            loadingWidget = widget;
            
            loadingWidget.ApplyVisible(true, false);

            loadingWidget.ApplyEnabled(false, false);
        }

        // 위젯 붙이기. 위젯 자기자신.
        public void AddChildWidget(WidgetWindow widget, string group = null)
        {
            // 키 값으로 만들어져 있던 위젯이면 불러오기.
            if (!string.IsNullOrEmpty(group) && usedWidgets.ContainsKey(group) && 0 < usedWidgets[group].Count)
            {
                // The parent is the first used widget under the group key; a null, empty or
                // unknown group, or one with no used widgets, falls back to the root.
                WidgetWindow parent = usedWidgets[group][0];
                parent.AddChild(widget);
            }
            else
            {
                RootWidget.AddChild(widget);
            }
        }

        public void DetachWidget(WidgetWindow widget)
        {
            // Only unlinks the widget from its parent window; nothing is destroyed here.
            if (widget != null && widget.Parent() != null)
            {
                widget.Parent().RemoveChild(widget);
            }
        }

        // 위젯에 정렬 번호를 매김.
        private void SetDepth(WidgetWindow widget, int depth)
        {
            widget.Value().SetDepthGroup(depth);
        }
        #endregion

        // UI 재배치.
        private void RebuildTree()
        {
            // Depth numbers cover only the root's children and their direct children, in order.
            // Widgets with no Value are skipped and use no number. For example, root children A
            // (with A1 and A2) and B get A=1, A1=2, A2=3, B=4, and the loading widget then gets 5
            // so it sorts above them all.
            int depth = 0;
            Action<WidgetWindow> visitWidget = widget =>
            {
                // 비어있으면 정렬 번호를 매길 필요가 없다.
                if (null != widget.Value())
                {
                    SetDepth(widget, ++depth);
                }
            };
            RootWidget.Children().ForEach(widget => 
            { 
                visitWidget(widget);

                widget.Children().ForEach(visitWidget);
            });

            indexedWidgets.Clear();
            // Ids must be refreshed before the visibility and input passes, because both compare
            // widgets by ids.
            AssignIndices(RootWidget);

            // 위젯의 활성/비활성 결정.
            inputWidgets.Clear();
            WidgetWindow focus = null;
            // Returning false ends the whole traversal, not just one branch, so the search stops
            // at the first widget whose parent is disabled. Focus ends as the last enabled widget,
            // in pre-order, that is Collapsed or Hidden.
            Traverse(RootWidget, widget =>
            {
                if (null != widget.Parent() && !widget.Parent().IsEnabled())
                {
                    return false;
                }

                if (widget.IsEnabled())
                {
                    switch (widget.Visibility())
                    {
                        case WidgetWindow.WindowVisibility.Collapsed:
                        case WidgetWindow.WindowVisibility.Hidden:
                            focus = widget;
                            break;
                    }
                }

                return true;
            });

            // The root itself is not visited here, only its children's subtrees.
            RootWidget.Children().ForEach(child => 
            {
                Traverse(child, (widget =>
                {
                    if (null != focus && widget == focus.Parent())
                    {
                        widget.ApplyVisible(true, false);
                    }
                    else if (null != focus && 0 < this.CompareIds(focus.ComponentIds(), widget.ComponentIds()))
                    {
                        widget.ApplyVisible(false, false);
                        widget.IsActive(false);
                    }
                    else
                    {
                        if (focus == widget)
                        {
                            widget.ApplyVisible(true, false);
                        }
                        else
                        {
                            // Other widgets are shown only when their parent reports IsHidden and
                            // is enabled.
                            widget.ApplyVisible(widget.Parent().IsHidden() && widget.Parent().IsEnabled(), false);
                        }

                        // Qualifying widgets are added in pre-order, which gives inputWidgets its
                        // bottom-to-top order.
                        if (widget.IsHidden() && widget.IsEnabled())
                        {
                            if (widget.IsEnabled())
                            {
                                inputWidgets.Add(widget);
                            }
                        }
                    }

                    return true;
                }));
            });

            // 입력을 막는 가장 위의 윈도우를 찾는다.
            WidgetWindow pivot = null;
            // Scanning from the end finds the last widget in inputWidgets that blocks input.
            int index = inputWidgets.Count - 1;
            for (; 0 <= index; index--)
            {
                if (inputWidgets[index].IsInputBlocked())
                {
                    pivot = inputWidgets[index];
                    break;
                }
            }

            RootWidget.Children().ForEach(child =>
            {
                Traverse(child, (widget =>
                {
                    // Widgets ordered before the pivot are deactivated. Enabled ones after it are
                    // activated, and disabled ones after it keep their current active state.
                    if (null != pivot && 0 < CompareIds(pivot.ComponentIds(), widget.ComponentIds()))
                    {
                        widget.IsActive(false);
                    }
                    else if (widget.IsEnabled())
                    {
                        widget.IsActive(true);
                    }

                    return true;
                }));
            });

            if (loadingWidget != null)
            {
                // Placed one above the highest depth handed out in the first pass.
                SetDepth(loadingWidget, depth + 1);
            }
        }

        // 계층 구조를 순회하고 싶을 때 사용.
        private bool Traverse(WidgetWindow widget, Func<WidgetWindow, bool> visitor)
        {
            // Pre-order walk. A false result from the visitor aborts every remaining visit, and
            // the false is passed up to the caller.
            if (!visitor(widget))
            {
                return false;
            }

            foreach (var child in widget.Children())
            {
                if (!Traverse(child, visitor))
                {
                    return false;
                }
            }

            return true;
        }

        // 그룹화된 노드 구조에 인덱스 붙이는 작업.
        private void AssignIndices(WidgetWindow widget)
        {
            // Pre-order walk in which each child's id is its parent's ids plus its own index. For
            // example, root {0}, its second child {0,1} and that child's first child {0,1,0}. The
            // index is a short, so it tops out at 32767.
            indexedWidgets.Add(widget);

            for (short i = 0; i < widget.Children().Count; i++)
            {
                short[] ids = new short[widget.ComponentIds().Length + 1];
                for (int k = 0; k < widget.ComponentIds().Length; k++)
                {
                    ids[k] = widget.ComponentIds()[k];
                }
                ids[widget.ComponentIds().Length] = i;

                widget.Children()[i].ComponentIds(ids);
                AssignIndices(widget.Children()[i]);
            }
        }

        // 배열 비교했을 때 앞쪽이 더 클 경우 양수, 둘이 같으면 0, 뒤쪽이 클 경우 음수.
        private int CompareIds(short[] left, short[] right)
        {
            // Lexicographic comparison in which a prefix sorts before its extensions, so {0,1} <
            // {0,1,0} < {0,2}, which matches AssignIndices' pre-order. For example,
            // ({0,2},{0,1,5}) returns 1 at index 1.
            for (int i = 0; i < Mathf.Min(left.Length, right.Length); i++)
            {
                if (left[i] != right[i])
                {
                    return left[i].CompareTo(right[i]);
                }
            }

            if (left.Length > right.Length)
            {
                return 1;
            }
            else if (left.Length < right.Length)
            {
                return -1;
            }

            return 0;
        }
        #endregion

        #region 입력 처리
        // 입력 처리가능여부는 컨트롤러에서 판단해줌.
        private void HandleInput(TapDetector input, float time)
        {
            // Taps are dropped entirely while any owner is registered. Otherwise widgets are asked
            // from last to first, and the first one that returns true consumes the tap.
            if (retainedObjects.Count == 0)
            {
                for (int i = inputWidgets.Count - 1; 0 <= i; i--)
                {
                    if (inputWidgets[i].HandleInput(input, time))
                    {
                        return;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// The search is delegated to the root's FindChild.
        /// </summary>
        public WidgetWindow FindWidget(string name) { return RootWidget.FindChild(name); }

        /// <summary>
        /// Builds a local string of the registered owners' ToString values, one per line.
        /// </summary>
        public void BuildSignature()
        {
            string text = "[Widow instances that has not yet been destroed]";

            foreach (var each in retainedObjects)
            {
                text += each.ToString() + "\n";
            }
        }

        // 리소스가 로딩중임을 체크하기위한 정보 자료구조
        private class LoadRequest : IPoolable
        {
            public string Name;  // 로딩하는 리소스의 태그.
            public Action<WidgetWindow> Callback;

            private bool isPending; // 프로그레스 중복 체크.
            /// <summary>
            /// Reads the flag written through IsPending; it is true from creation until
            /// OnPrefabLoaded runs.
            /// </summary>
            public bool IsActive
            {
                get { return isPending; }
            }
            public bool IsPending
            {
                set { isPending = value; }
            }

            private bool isCanceled; // 진행 도중 취소하여 생성 작업을 넘기기 위한 체크.
            /// <summary>
            /// Only Release sets this, and OnPrefabLoaded checks it after the load completes.
            /// </summary>
            public bool IsLocked
            {
                get { return isCanceled; }
                private set { isCanceled = value; }
            }

            // 로딩을 취소한다.
            public void Release()
            {
                this.IsLocked = true;
            }

            /// <summary>
            /// Explicit implementations expose the same two flags through IPoolable.
            /// </summary>
            bool IPoolable.IsActive() { return IsActive; }
            bool IPoolable.IsLocked() { return IsLocked; }
        }
    }
}
