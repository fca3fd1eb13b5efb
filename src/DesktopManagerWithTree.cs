/*
 * Runs a hidden Windows Forms window as a tray-driven manager of virtual desktops. Every second it
 * reads the windows reported by the process manager and files each one under one of four
 * "Virtual-desktopN" category nodes of a tree. Each window's category is kept in a categorized
 * collection rather than in the nodes, so the window leaves can be discarded and rebuilt on every
 * timer tick while a window keeps the category it was dropped into. Ctrl+F1 to Ctrl+F4 make a
 * category primary, and Ctrl+D or a tray double-click opens or closes a preview form that shows a
 * cloned tree per category. Because preview nodes are clones, state passes between them and the
 * real categories by matching Name, and IndicateActiveDesktop recolors the preview headers after
 * each change. When the set of window handles changes, the preview is closed and reopened so its
 * clones are refreshed.
 */
using System;
using System.Windows.Forms;
using DesktopManager.Utilities;
using DesktopManager.BL;
using DesktopManager.BL.Process;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using DesktopManager.BL.Interfaces;
using System.Linq;
using DesktopManager.Tree;
using DesktopManager.Tree.Nodes;
using DesktopManager.Tree.Utilities;
using DesktopManager.Tree.DataItem.Interfaces;
using DesktopManager.Tree.DataItem.InterfaceImpl;
using DesktopManager.BL.Window;
using DesktopManager.Tree.MenuTags;

namespace DesktopManager
{
    public class DesktopManagerWithTree : System.Windows.Forms.Form, IDisposable
    {
        public class WindowStatesColoring
        {
            /// <summary>
            /// Shown and Hidden color window nodes by their display state and also color preview
            /// category headers that are not primary; the two Active colors are used only for the
            /// primary category's header in the preview.
            /// </summary>
            public static readonly Color Shown = Color.Black;
            public static readonly Color Hidden = Color.Gray;
            public static readonly Color ActiveShown = Color.Blue;
            public static readonly Color ActiveHidden = Color.LightBlue;
        }

        /// <summary>
        /// Height of every desktop tree view, and also the height added to the preview form for
        /// each completed row of desktops.
        /// </summary>
        private const int k_DesktopListHeigth = 500;
        /// <summary>
        /// After every fourth desktop placed in the preview, the form height grows by one list
        /// height and the next location moves down one row.
        /// </summary>
        private const int k_NumberOfDestopsInRow = 4;
        /// <summary>
        /// These strings are used as both Text and Name of the tray show/hide item, and
        /// showHideDesktopMenuItem_Click reads Name back as the item's current state.
        /// </summary>
        public const string k_ShowText = "Show";
        public const string k_HideText = "Hide";

        private System.ComponentModel.IContainer components;
        private TreeView treeView1;

        private IOsApiProvider m_ApiProvider;
        private InteractiveWindowCollectionManager m_ProcessesManager;
        /// <summary>
        /// Holds the category path of every window across timer ticks; the tree nodes are rebuilt
        /// each second, so this collection is what preserves a window's placement.
        /// </summary>
        private CategorizetItemCollection<IWindow> m_CategorizedWindowCollection;
        private Timer m_ProcessListUpdateTimer;
        private WindowsTreeManager m_WindowsTreeManager;

        // Hot key to desktop mapping
        private Dictionary<Keys, CategoryNode> m_ColKeysToCategoryNode;

        // Screen
        private ScreenUtility m_ScreenUtility;

        // System Tray Items
        private NotifyIcon m_notifyicon;
        private ContextMenu m_menu;

        // Desktop Preview
        private Form m_FormDestopsPreview;
        /// <summary>
        /// Clones of the real categories shown in the preview form; they are matched to the real
        /// ones by Name, never by reference.
        /// </summary>
        private List<CategoryNode> m_PreviewCategories;

        /// <summary>
        /// Number of categories created by setVirtualDesktop, which in turn fixes how many Ctrl+F
        /// hotkeys and tray entries exist.
        /// </summary>
        private int m_NumberOfVirtualDesktops = 4;
        private KeyboardHook m_KeyboardHook = new KeyboardHook();
        /// <summary>
        /// Starts at 370 for the main tree and is recomputed each time the preview opens, from the
        /// screen width divided by the category count.
        /// </summary>
        private int m_DesktopListWidth = 370;
        /// <summary>
        /// Snapshot of the previous tick's windows keyed by handle; populateTree compares against
        /// it to decide whether WindowsListChanged fires.
        /// </summary>
        private Dictionary<IntPtr, IWindow> m_PreviosWindowList = new Dictionary<IntPtr, IWindow>();
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is created late in the constructor, and it owns the tray menu, the tray
            // icon and the timer, so disposing it releases all three together with the keyboard
            // hook.
            if (disposing && (components != null))
            {
                components.Dispose();
                m_KeyboardHook.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.Location = new System.Drawing.Point(12, 12);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(370, k_DesktopListHeigth);
            this.treeView1.TabIndex = 0;
            this.treeView1.Visible = false;
            // 
            // DesktopManagerWithTree
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(392, 515);
            this.Controls.Add(this.treeView1);
            this.MaximumSize = new System.Drawing.Size(400, 542);
            this.MinimumSize = new System.Drawing.Size(400, 542);
            this.Name = "DesktopManagerWithTree";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Desktop Manager";
            this.Load += new System.EventHandler(this.DesktopManagerWithTree_Load);
            this.ResumeLayout(false);

        }

        #endregion

        public DesktopManagerWithTree()
        {
            InitializeComponent();
            m_ScreenUtility = new ScreenUtility();

            // The node-added handler is subscribed before any category or window is added, so
            // every node inserted through the manager gets its category path recorded.
            m_WindowsTreeManager = new WindowsTreeManager(treeView1);
            m_ProcessesManager = new InteractiveWindowCollectionManager();
            m_CategorizedWindowCollection = new CategorizetItemCollection<IWindow>();
            m_WindowsTreeManager.TreeNodeAddedToTree += new EventHandler(m_WindowsTreeManager_TreeNodeAddedToTree);

            // Order matters here: the categories must exist before the hotkey map is built from
            // them, and the tray menu is populated from that map, so each step depends on the one
            // before it.
            setVirtualDesktop();
            populateColHotKeyToDesktop();
            AddSystemTrayIcon();
            m_WindowsTreeManager.EventPrimaryCategoryChanged += new EventHandler<Tree.TreeManager.PrimaryCategoryChangedEventAtgs>(m_WindowsTreeManager_EventPrimaryCategoryChanged);
            // Selects the first category as primary; this relies on setVirtualDesktop having
            // already created at least one category.
            setDefaultPrimaryDesktop();
            // The first fill happens before WindowsListChanged has a subscriber, so a difference
            // from the empty initial snapshot raises no event.
            populateTree();
            setTimer();
            setDestktopListSize(treeView1);
            // Ctrl+D is routed through the same KeyPressed handler as the desktop keys and ends in
            // TryChangeActiveDesktop's second branch.
            m_KeyboardHook.RegisterHotKey(Utilities.CustomModifierKeys.Control, Keys.D); // Adding Hot key for eventing destops priview form
           
            Text = "TrayIcon test program";
            // Putting the menu, icon and timer into this container is what lets Dispose(true)
            // release them.
            components = new System.ComponentModel.Container();

            components.Add(m_menu);
            components.Add(m_notifyicon);
            components.Add(m_ProcessListUpdateTimer);
            m_ApiProvider = WindowsApiProvider.Create();
            // Until this line the preview list is null, so the null checks in
            // IndicateActiveDesktop and the click handlers skip preview work during earlier
            // constructor steps.
            m_PreviewCategories = new List<CategoryNode>();
            WindowsListChanged += new EventHandler(DesktopManagerWithTree_WindowsListChanged);
        }

        /// <summary>
        /// Toggling twice closes the open preview, whose FormClosed handler disposes it and sets
        /// the property to null, and then opens a fresh one with newly cloned categories that
        /// include the changed windows.
        /// </summary>
        void DesktopManagerWithTree_WindowsListChanged(object sender, EventArgs e)
        {
            if (m_FormDestopsPreview != null)
            {
                toggleDestopPreviw();
                toggleDestopPreviw();
            }
        }

        void m_WindowsTreeManager_EventPrimaryCategoryChanged(object sender, Tree.TreeManager.PrimaryCategoryChangedEventAtgs e)
        {
            IndicateActiveDesktop();
        }
       
        /// <summary>
        /// The form itself is never shown; the tray icon and the preview form are the only visible
        /// interface.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.WindowState = FormWindowState.Maximized;
            this.ShowInTaskbar = false;
            this.Visible = false;
        }

        #region System Tray Icon

        private void AddSystemTrayIcon()
        {
            m_menu = new ContextMenu();
            // The menu is rebuilt on every popup so each desktop's Show/Hide label follows that
            // category's current IsShowWindows flag.
            m_menu.Popup += new EventHandler(m_menu_Popup);
            PopulateTrayIconMenu();      
           
            m_notifyicon = new NotifyIcon();                 
            m_notifyicon.Text = "Right click for context menu";
            m_notifyicon.Visible = true;
            m_notifyicon.Icon = this.Icon;       
            m_notifyicon.ContextMenu = m_menu;
            m_notifyicon.DoubleClick += new System.EventHandler(m_notifyicon_DoubleClick);
        }

        private void PopulateTrayIconMenu()
        {
            // Cleared first because this runs on every popup and would otherwise append duplicate
            // entries.
            m_menu.MenuItems.Clear();         
            MenuItem menuItemDesktops = new MenuItem();
            menuItemDesktops.Text = "Goto Desktop";
            menuItemDesktops.Name = "menuItemDesktops";

            int num = 0;
            // For each hotkey entry a submenu is built holding a "Set Active" item and a Show/Hide
            // item tagged with the real category.
            foreach (KeyValuePair<Keys, CategoryNode> kvp in m_ColKeysToCategoryNode)
            {
                MenuItem desktopMenuItem = new MenuItem();
                desktopMenuItem.Text = kvp.Value.Name;
                desktopMenuItem.Name = kvp.Value.Name;
                // The displayed shortcut follows the enumeration position, e.g. the second entry
                // gets CtrlF2. The Shortcut enum names stop at CtrlF12, so Enum.Parse would throw
                // for a thirteenth desktop. The actual key press is handled by the keyboard hook,
                // not by this menu shortcut.
                Shortcut shortCut = (Shortcut)Enum.Parse(typeof(Shortcut), "CtrlF" + (num + 1).ToString());
                desktopMenuItem.Shortcut = shortCut;
                desktopMenuItem.ShowShortcut = true;
                menuItemDesktops.MenuItems.Add(desktopMenuItem);

                MenuItem setActive = createSetActiveMenuItem(kvp.Value);
                desktopMenuItem.MenuItems.Add(setActive);

                MenuItem showHideMenuItem = new MenuItem();
                showHideMenuItem.Text = kvp.Value.IsShowWindows ? k_HideText : k_ShowText;
                showHideMenuItem.Name = kvp.Value.IsShowWindows ? k_HideText : k_ShowText;
                showHideMenuItem.Tag = kvp.Value;
                showHideMenuItem.Click += new System.EventHandler(showHideDesktopMenuItem_Click); 
                desktopMenuItem.MenuItems.Add(showHideMenuItem);
                
                num++;
            }
            
            m_menu.MenuItems.Add(menuItemDesktops);
            m_menu.MenuItems.Add("Exit", new System.EventHandler(Exit_Click));
        }
        
        void m_menu_Popup(object sender, EventArgs e)
        {
            PopulateTrayIconMenu();
        }

        /// <summary>
        /// Flips the item's label between Show and Hide, toggles the real category's windows,
        /// copies the resulting flag to the preview clone with the same Name, and recolors the
        /// preview headers.
        /// </summary>
        private void showHideDesktopMenuItem_Click(object sender, EventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;            
            CategoryNode categoryNode = menuItem.Tag as CategoryNode;
            if (categoryNode != null)
            {
                if (menuItem.Name == k_ShowText)
                {
                    menuItem.Name = menuItem.Text = k_HideText;
                }
                else
                {
                    menuItem.Name = menuItem.Text = k_ShowText;
                }

                categoryNode.ToogleNodes();
                if (m_PreviewCategories != null)
                {
                    // SingleOrDefault relies on category names being unique, which
                    // setVirtualDesktop guarantees by numbering them.
                    CategoryNode previewCategory = m_PreviewCategories.Where((CategoryNode prevCategory) => { return prevCategory.Name == categoryNode.Name; }).SingleOrDefault();
                    if (previewCategory != null)
                    {
                        previewCategory.IsShowWindows = categoryNode.IsShowWindows;
                    }
                }

                IndicateActiveDesktop();
            }
        }

        private void m_notifyicon_DoubleClick(object sender, System.EventArgs e)
        {
            toggleDestopPreviw();
        }

        protected void Exit_Click(Object sender, EventArgs e)
        {
            this.Close();
        }

        protected void Show_Click(Object sender, EventArgs e)
        {
            toggleDestopPreviw();
        }

        #endregion

        private void setDestktopListSize(TreeView i_TreeView)
        {
            i_TreeView.Width = m_DesktopListWidth;
            i_TreeView.Height = k_DesktopListHeigth;
        }

        /// <summary>
        /// A node inserted by a tree manager is handled exactly like a dropped node, so its new
        /// path is written into the categorized collection.
        /// </summary>
        private void m_WindowsTreeManager_TreeNodeAddedToTree(object sender, EventArgs e)
        {
            currentWindowNode_ItemDropped(sender, e);
        }

        private void populateColHotKeyToDesktop()
        {
            // Maps Control plus F(i+1) to the i-th category, e.g. i = 0 gives Control|F1 for
            // Virtual-desktop1. The Control flag is stored in the key so it matches the value
            // TryChangeActiveDesktop builds from the hook event.
            m_ColKeysToCategoryNode = new Dictionary<Keys, CategoryNode>(m_WindowsTreeManager.ColCategories.Count);
            for (int i = 0; i < m_WindowsTreeManager.ColCategories.Count; i++)
            {
                Keys key = (Keys)Enum.Parse(typeof(Keys), "F" + (i + 1).ToString());
                m_ColKeysToCategoryNode.Add(Keys.Control | key, m_WindowsTreeManager.ColCategories[i]);
                m_KeyboardHook.RegisterHotKey(Utilities.CustomModifierKeys.Control, key); // Adding Hot key for eventing ( Control + Key)
            }

            m_KeyboardHook.KeyPressed += new EventHandler<KeyPressedEventArgs>(m_KeyboardHook_KeyPressed);
        }

        private void m_KeyboardHook_KeyPressed(object sender, KeyPressedEventArgs e)
        {
            // Hotkeys with any other modifier value are ignored.
            if (e.Modifier == Utilities.CustomModifierKeys.Control)
            {
                TryChangeActiveDesktop(Keys.Control | e.Key);
            }
        }

        private void setDefaultPrimaryDesktop()        
        {
            m_WindowsTreeManager.SetActiveCategory(m_WindowsTreeManager.ColCategories[0]);
        }         

        private void setVirtualDesktop()
        {
            for (int i = 0; i < m_NumberOfVirtualDesktops; i++)
            {
                // Text and Name are set to the same "Virtual-desktopN" string; Name is the key
                // used later to pair real categories with their preview clones and tray entries.
                CategoryNode virtualDestokpLayer = m_WindowsTreeManager.AddCategory();
                virtualDestokpLayer.Text = virtualDestokpLayer.Name = "Virtual-desktop" + (i+1).ToString();
            }
        }

        private void setTimer()
        {
            m_ProcessListUpdateTimer = new Timer();
            m_ProcessListUpdateTimer.Interval = 1000;  // 1000 milliseconds - set to update the tree every seconds
            m_ProcessListUpdateTimer.Tick += new EventHandler(m_ProcessListUpdateTimer_Tick);
            m_ProcessListUpdateTimer.Start();            
        }


        /// <summary>
        /// Called once from the constructor and then on every timer tick. It rebuilds all window
        /// leaves from scratch and raises WindowsListChanged only when the set of handles differs
        /// from the previous tick.
        /// </summary>
        private void populateTree()
        {
            List<IInteractiveWindow> windowProccesses = m_ProcessesManager.GetWindows();
            Dictionary<System.IntPtr, IWindow> newWindowsList = PopulateNewWindowsList(windowProccesses);
            bool raiseWindowListChanged = false;
            if (m_PreviosWindowList != null)
            {
                // A size difference settles it. Otherwise, since handles are unique keys, equal
                // counts plus every new handle already present means the sets are identical; e.g.
                // previous {A, B} and new {A, C} have equal counts, but C is missing from the old
                // set, so the event fires.
                if (newWindowsList.Count != m_PreviosWindowList.Count)
                {
                    raiseWindowListChanged = true;
                }
                else
                {
                    foreach (KeyValuePair<IntPtr, IWindow> windowHandle in newWindowsList)
                    {
                        if (!m_PreviosWindowList.ContainsKey(windowHandle.Key))
                        {
                            raiseWindowListChanged = true;
                            break;
                        }
                    }
                }
            }                        

            // Window nodes are recreated here on every tick, so any state that must survive has to
            // live in m_CategorizedWindowCollection, not in the nodes.
            m_WindowsTreeManager.ClearWindowLeaves();
            m_PreviosWindowList.Clear();
            PopulateMainTreeView(newWindowsList.Values);
            m_PreviosWindowList = newWindowsList;

            // The event is raised only after the tree holds the new windows, so a preview reopened
            // by the handler clones up-to-date categories.
            if (raiseWindowListChanged && WindowsListChanged != null)
            {
                WindowsListChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler WindowsListChanged;

        /// <summary>
        /// Keeps only entries that also implement IWindow, and leaves out this form and the open
        /// preview form so the manager never lists its own windows. Dictionary.Add throws if two
        /// entries share a handle.
        /// </summary>
        private Dictionary<IntPtr, IWindow> PopulateNewWindowsList(List<IInteractiveWindow> windowsList)
        {
            Dictionary<IntPtr, IWindow> currentWindowList = new Dictionary<IntPtr, IWindow>();
            foreach (IInteractiveWindow currentProccessWindow in windowsList)
            {
                IWindow currentWindow = currentProccessWindow as IWindow;
                if (currentWindow != null && currentWindow.Handle != this.Handle && !IsHandleBelongsToDesktopPreview(currentWindow.Handle))
                {
                    currentWindowList.Add(currentWindow.Handle, currentWindow);
                }
            }

            return currentWindowList;
        }

        private void PopulateMainTreeView(IEnumerable<IWindow> newWindowsList)
        {
            WindowNode currentWindowNode;
            foreach (IWindow currentWindow in newWindowsList)
            {
                m_CategorizedWindowCollection.TryAddItem(currentWindow);                
                // The node's path comes from GetItemCategory on the same collection that
                // currentWindowNode_ItemDropped writes with SetItemCategory, which is how a window
                // stays in its desktop across rebuilds.
                currentWindowNode = new WindowNode(new WindowTreeNodeDataItem(currentWindow, m_CategorizedWindowCollection.GetItemCategory(currentWindow)));
                currentWindowNode.WindowStateChangedEvent += new EventHandler<EventArgsWindowStateChanged>(currentWindowNode_WindowStateChangedEvent);
                currentWindowNode.ItemDropped += new EventHandler(currentWindowNode_ItemDropped);
                setCurrentItemForeColor(currentWindow as IInteractiveWindow, currentWindowNode);
                m_WindowsTreeManager.AddNodeByFullPath(currentWindowNode, currentWindowNode.Path);               
            }
        }

        /// <summary>
        /// Returns false whenever no preview is open, because the property is null then.
        /// </summary>
        private bool IsHandleBelongsToDesktopPreview(IntPtr i_CandidateHandle)
        {
            bool isBelogs = false;
            if (FormDestopsPreview != null)
            {
                isBelogs = i_CandidateHandle == FormDestopsPreview.Handle;
            }

            return isBelogs;
        }

        void currentWindowNode_WindowStateChangedEvent(object sender, EventArgsWindowStateChanged e)
        {
            WindowNode currentWindowNode = sender as WindowNode;
            setCurrentItemForeColor(currentWindowNode.DataSource as IInteractiveWindow, currentWindowNode);
        }

        private void m_ProcessListUpdateTimer_Tick(object sender, EventArgs e)
        {
            populateTree();
        }
          
        /// <summary>
        /// Stores the node's full path as its category. If the path does not already begin with the
        /// root node's name, the root name and the tree's separator are prefixed; e.g.
        /// "Virtual-desktop2" + separator + window text becomes root name + separator + that path.
        /// This keeps the stored paths in the same rooted form that AddNodeByFullPath receives on
        /// the next rebuild.
        /// </summary>
        void currentWindowNode_ItemDropped(object sender, EventArgs e)
        {
            WindowNode currentWindowNode = sender as WindowNode;
            IWindow currentWindow = currentWindowNode.DataSource as IWindow;
            string fullPath = currentWindowNode.FullPath;
            string rootNodePath = m_WindowsTreeManager.GetRootNode().Name;
            if (!currentWindowNode.FullPath.StartsWith(rootNodePath))
            {
                fullPath = rootNodePath + m_WindowsTreeManager.TreeView.PathSeparator + fullPath;
            }

            currentWindowNode.Path = fullPath;
            m_CategorizedWindowCollection.SetItemCategory(currentWindow, fullPath);
        }

        private void setCurrentItemForeColor(IInteractiveWindow currentProccessWindow, TreeNode listItem) 
        {
            // Only the Hidden state gives gray; every other state is drawn as shown.
            if (currentProccessWindow.State == eWindowDisplayState.Hidden)
            {
                listItem.ForeColor = WindowStatesColoring.Hidden;
                return;					
            }

            listItem.ForeColor = WindowStatesColoring.Shown;
        }

        /// <summary>
        /// Closing the main form disposes it, which releases the process manager and the components
        /// container.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            this.Dispose();
        }

        /// <summary>
        /// Releases the process manager first, then runs the form's own disposal with disposing set
        /// to true.
        /// </summary>
        public void Dispose()
        {
            m_ProcessesManager.Dispose();
            Dispose(true);
            GC.SuppressFinalize(this);
        }
            
        ~DesktopManagerWithTree()
        {
            this.Dispose();
        }

        private void TryChangeActiveDesktop(Keys keyData)
        {
            // Keys.F1 to Keys.F14 are consecutive enum values, so combined with the Control flag
            // this range accepts exactly Ctrl+F1 through Ctrl+F14. Shift-only or Alt combinations
            // fall outside it.
            if ((Keys.Control | Keys.F1) <= keyData && keyData <= (Keys.Control | Keys.F14))
            {
                CategoryNode currentActiveCategory = m_ColKeysToCategoryNode[keyData];
                m_WindowsTreeManager.PrimaryCategory = currentActiveCategory;
                if (m_PreviewCategories != null)
                {
                    // Preview categories are clones, so they are matched by Name and not by
                    // reference. Their show state is copied from the real categories, the chosen
                    // one and the others that the setter hid, so the preview colouring stays
                    // consistent.
                    foreach (CategoryNode previewCategory in m_PreviewCategories)
                    {
                        previewCategory.IsShowWindows = m_WindowsTreeManager.ColCategories.Where((CategoryNode category) => { return category.Name == previewCategory.Name; }).Single().IsShowWindows;
                    }
                }

                IndicateActiveDesktop();
            }
            else if ((Keys.D | Keys.Control) == keyData)
            {
                toggleDestopPreviw();
            }
        }

        /// <summary>
        /// The preview property doubles as the open flag: it is null only when no preview exists.
        /// </summary>
        private void toggleDestopPreviw()
        {
            if (FormDestopsPreview == null)
            {
                openDesktopsPriviewForm();
            }
            else
            {
                closeDesktopPreview();
            }
        }

        private void closeDesktopPreview()
        {
            // Close raises FormClosed, whose handler disposes the form and resets the property to
            // null, so the next toggle opens a new preview.
            FormDestopsPreview.Close();
        }

        public Form FormDestopsPreview
        {
            get
            {
                return m_FormDestopsPreview;
            }
            set
            {
                m_FormDestopsPreview = value;
            }
        }
        /// <summary>
        /// Builds a fresh preview on each call: it clears the previous clones, creates one cloned
        /// tree view per real category, colors the headers and only then sizes and shows the form.
        /// </summary>
        private void openDesktopsPriviewForm()
        {
            FormDestopsPreview = new DesktopsPriview();
            FormDestopsPreview.FormClosed += new FormClosedEventHandler(FormDestopsPreview_FormClosed);
            int formHeight = 0;
            int formWidth = 0;
            int desktopIdx = 1;
            Point destopLocationOnForm = Point.Empty;
            m_PreviewCategories.Clear();
            // Divides the first screen's working width evenly between the categories; e.g. 1920
            // pixels with four categories gives 480 per desktop.
            m_DesktopListWidth = Screen.AllScreens[0].WorkingArea.Width / m_WindowsTreeManager.ColCategories.Count;
            foreach (CategoryNode category in m_WindowsTreeManager.ColCategories)
            {
                CategoryNode newlyCreatedCategory = createDesktopPreviewForCategory(ref formHeight, ref formWidth, ref desktopIdx, 
                                                                                 ref destopLocationOnForm, category);
                m_PreviewCategories.Add(newlyCreatedCategory);
            }

            // Runs after all clones are in the list so every header is colored before the form
            // appears.
            IndicateActiveDesktop();
            FormDestopsPreview.Width = formWidth;
            FormDestopsPreview.Height = formHeight;
            FormDestopsPreview.Show();
            FormDestopsPreview.BringToFront();
            FormDestopsPreview.Activate();
        }

        /// <summary>
        /// Colors each preview header by two facts: whether its Name matches the primary
        /// category's, and whether its windows are shown. The four combinations map to ActiveShown,
        /// ActiveHidden, Shown and Hidden.
        /// </summary>
        private void IndicateActiveDesktop()
        {
            if (m_PreviewCategories != null)
            {
                bool isActive;
                foreach (CategoryNode category in m_PreviewCategories)
                {
                    isActive = m_WindowsTreeManager.PrimaryCategory.Name == category.Name;
                    if (isActive)
                    {
                        if (category.IsShowWindows)
                        {
                            category.ForeColor = WindowStatesColoring.ActiveShown;
                        }
                        else
                        {
                            category.ForeColor = WindowStatesColoring.ActiveHidden;    
                        }                        
                    }
                    else if (category.IsShowWindows)
                    {
                        category.ForeColor = WindowStatesColoring.Shown;
                    }
                    else
                    {
                        category.ForeColor = WindowStatesColoring.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// The ref parameters carry the layout from one category to the next. With four categories
        /// 480 wide, the desktops are placed at X = 0, 480, 960 and 1440, and after the fourth the
        /// form is 1920 wide and 500 high and Y moves down to 500.
        /// </summary>
        private CategoryNode createDesktopPreviewForCategory(ref int formHeight, ref int formWidth, ref int desktopIdx, 
                                                        ref Point destopLocationOnForm, CategoryNode category)
        {
            CategoryNode newlyCreatedCategory = null;
            Tree.TreeManager.CategoryTreeManager categoryTreeManager = null;
            TreeView newTreeView = populateDestipPriview(category, ref categoryTreeManager, ref newlyCreatedCategory);
            // The screen menu must come first: it assigns a new ContextMenu to the root node, and
            // addActiveDesktopMenu then appends "Set Active" to that same menu. The opposite order
            // would replace the menu and lose that item.
            addSreenMenu(category, newlyCreatedCategory, newTreeView);
            addActiveDesktopMenu(newTreeView, category, categoryTreeManager);
            newTreeView.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(newTreeView_NodeMouseDoubleClick);
            setDestktopListSize(newTreeView);
            FormDestopsPreview.Controls.Add(newTreeView);
            newTreeView.Location = destopLocationOnForm;
            destopLocationOnForm.X += m_DesktopListWidth;
            formWidth = formWidth + m_DesktopListWidth;
            // desktopIdx is 1-based, so the row completes after the 4th, 8th and so on.
            if (desktopIdx % k_NumberOfDestopsInRow == 0)
            {
                formHeight = formHeight + k_DesktopListHeigth;
                destopLocationOnForm.Y += k_DesktopListHeigth;
            }
            desktopIdx++;
            return newlyCreatedCategory;
        }

        /// <summary>
        /// Assumes the preview tree already has its category clone as Nodes[0]; it reuses that
        /// node's menu and creates one only if none is attached.
        /// </summary>
        private void addActiveDesktopMenu(TreeView i_DesktopPriveiwTree, CategoryNode i_OriginalCategory, 
                                            Tree.TreeManager.CategoryTreeManager currenCategoryTreeManager)
        {
            if (i_DesktopPriveiwTree.Nodes[0].ContextMenu == null)
            {                
                i_DesktopPriveiwTree.Nodes[0].ContextMenu = new ContextMenu();
            }

            ContextMenu contextMenu = i_DesktopPriveiwTree.Nodes[0].ContextMenu;
            MenuItem setActive = createSetActiveMenuItem(i_OriginalCategory);                                
            contextMenu.MenuItems.Add(setActive);
        }

        private MenuItem createSetActiveMenuItem(CategoryNode i_OriginalCategory)
        {
            MenuItem setActive = new MenuItem();
            setActive.Text = "Set Active";
            setActive.Click += new System.EventHandler(setActiveDesktopMenu_Click);
            // The tag points at the real category and the main tree manager, so "Set Active"
            // changes the real primary category whether it is clicked in the tray menu or in the
            // preview.
            setActive.Tag = new ActiveDesktopItemTag() { CategoryNode = i_OriginalCategory, TreeManager = m_WindowsTreeManager};
            return setActive;
        }

        private void setActiveDesktopMenu_Click(object sender, EventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            ActiveDesktopItemTag categoryNodeTag = menuItem.Tag as ActiveDesktopItemTag;
            if (categoryNodeTag != null)
            {
                categoryNodeTag.TreeManager.SetActiveCategory(categoryNodeTag.CategoryNode);
            }
        }

        /// <summary>
        /// A context menu is attached whenever the tree has a root node, but screen items are added
        /// only on multi-screen systems, so with one screen it stays empty until "Set Active" is
        /// added.
        /// </summary>
        private void addSreenMenu(CategoryNode category, CategoryNode i_NewlyCreatedCategory, TreeView newTreeView)
        {
            if (newTreeView.Nodes.Count > 0)
            {
                ContextMenu contextMenu = new ContextMenu();
                newTreeView.Nodes[0].ContextMenu = contextMenu;
                int numOfScreens = m_ScreenUtility.GetNumOfScreens();
                // 1 - there is always the primary
                if (numOfScreens > 1)
                {
                    for (int i = 0; i < numOfScreens; i++)
                    {
                        // Add Menu Item to the category
                        MenuItem currentItem = new MenuItem();
                        currentItem.Text = "Screen " + (i + 1).ToString();
                        currentItem.Click += new System.EventHandler(currentMenuItem_Click);
                        // Both the real category and its preview clone go into the tag so a click
                        // can update the tooltip on both.
                        currentItem.Tag = new ScreenMenuItemTag() { CategoryNode = category, ScreenNumber = i, CategoryNodeAtPreview = i_NewlyCreatedCategory };
                        contextMenu.MenuItems.Add(currentItem);
                    }
                }
            }
        }

        private void currentMenuItem_Click(object sender, EventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                ScreenMenuItemTag screenMenuItemTag = menuItem.Tag as ScreenMenuItemTag;
                CategoryNode categoryNode = screenMenuItemTag.CategoryNode;
                int screenNumber = screenMenuItemTag.ScreenNumber;
                // Iterates the real category's window nodes, not the clone's. Each window's state
                // is read before the move and then reapplied with Hide or Show, so moving a window
                // does not change whether it is visible.
                foreach (WindowNode windowNode in categoryNode.Nodes)
                {
                    InteractiveWindow currentInterativeWindow = windowNode.DataSourceDesciptor.DataItem as InteractiveWindow;
                    eWindowDisplayState windowStatus = currentInterativeWindow.State;
                    m_ScreenUtility.MoveWindowToScreen(currentInterativeWindow.Handle, screenNumber);
                    if (windowStatus == eWindowDisplayState.Hidden)
                    {
                        currentInterativeWindow.Hide();
                    }
                    else
                    {
                        currentInterativeWindow.Show();
                    }
                }

                // ScreenNumber is 0-based while the label is 1-based, e.g. index 1 gives "Screen
                // 2".
                categoryNode.ToolTipText = screenMenuItemTag.CategoryNodeAtPreview.ToolTipText = "Screen " + (screenNumber + 1);
            }
        }
            

        /// <summary>
        /// Unsubscribing, disposing and nulling the property together let toggleDestopPreviw treat
        /// the preview as closed and build a new one next time.
        /// </summary>
        void FormDestopsPreview_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (FormDestopsPreview != null)
            {
                FormDestopsPreview.FormClosed -= new FormClosedEventHandler(FormDestopsPreview_FormClosed);
                FormDestopsPreview.Dispose();
                FormDestopsPreview = null;
            }
        }
      
        /// <summary>
        /// A double-click on a window node toggles that window and brings it up if it is now shown.
        /// A double-click on a category node toggles the category only when the click lands inside
        /// the node's bounds, and the headers are recolored in either case.
        /// </summary>
        void newTreeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // if window then move it to the top
            WindowNode windowNode = e.Node as WindowNode;
            if (windowNode != null)
            {
                InteractiveWindow currentWindow = windowNode.DataSourceDesciptor.DataItem as InteractiveWindow;
                currentWindow.Toggle();                
                if (currentWindow.State == eWindowDisplayState.Shown)
                {                    
                    currentWindow.BringUp();
                }
                
            }

            CategoryNode categoryNode = e.Node as CategoryNode;
            if (categoryNode != null)
            {
                if (e.Node.Bounds.Contains(e.Location))
                {
                    categoryNode.ToogleNodes();
                    // Update Tray Menus
                    Dictionary<Keys, CategoryNode>.ValueCollection valueCollection = m_ColKeysToCategoryNode.Values;
                    CategoryNode desktopCategory = valueCollection.Where((CategoryNode deskCategory) => { return deskCategory.Name == categoryNode.Name; }).SingleOrDefault();
                    desktopCategory.IsShowWindows = categoryNode.IsShowWindows;
                   
                }

                IndicateActiveDesktop();
            }
        }

        /// <summary>
        /// Creates a standalone tree view for one category with its own CategoryTreeManager. Its
        /// node-added event goes to the same handler as the main tree, so drops in the preview
        /// update the shared categorized collection. The category shown is a clone, returned to the
        /// caller through the ref parameter.
        /// </summary>
        private TreeView populateDestipPriview(CategoryNode i_Category, ref Tree.TreeManager.CategoryTreeManager i_NewCategoryTreeManager, ref CategoryNode i_NewlyCreatedCategory)
        {
            TreeView newTreeView = new TreeView();
            new TreeDblClickPrevent(newTreeView);
            Tree.TreeManager.CategoryTreeManager newTreeManager = new Tree.TreeManager.CategoryTreeManager(newTreeView);
            i_NewCategoryTreeManager = newTreeManager;
            newTreeManager.TreeNodeAddedToTree += new EventHandler(m_WindowsTreeManager_TreeNodeAddedToTree);
            CategoryNode newCategoryClone = i_Category.Clone() as CategoryNode;
            i_NewlyCreatedCategory = newCategoryClone;
            // Cloned window nodes get the same drop and state-change handlers and initial coloring
            // as nodes in the main tree.
            foreach (WindowNode windowNode in newCategoryClone.Nodes)
            {
                windowNode.ItemDropped += new EventHandler(currentWindowNode_ItemDropped);
                windowNode.WindowStateChangedEvent += new EventHandler<EventArgsWindowStateChanged>(currentWindowNode_WindowStateChangedEvent);
                setCurrentItemForeColor(windowNode.DataSource as IInteractiveWindow, windowNode);
                Screen.FromHandle((windowNode.DataSource as IWindow).Handle);
            }

            // A category with no screen tooltip yet is labeled "Screen 1" on both the original and
            // the clone; otherwise the clone copies the original's label.
            if (string.IsNullOrEmpty(i_Category.ToolTipText))
            {
                i_NewlyCreatedCategory.ToolTipText = i_Category.ToolTipText = "Screen " + 1;
            }
            else
            {
                i_NewlyCreatedCategory.ToolTipText = i_Category.ToolTipText;
            }

            // The preview tree shares the main tree's image list rather than loading its own.
            newTreeView.ImageList = treeView1.ImageList;
            newTreeView.Nodes.Add(newCategoryClone);
            newCategoryClone.Expand();
            return newTreeView;
        }

        private void DesktopManagerWithTree_Load(object sender, EventArgs e)
        {

        }
    }
}
