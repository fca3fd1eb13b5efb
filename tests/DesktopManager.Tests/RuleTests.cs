/*
 * Tests, each on its own, the parts that the whole-program tests rely on. These are the
 * categorized item collection, an InteractiveWindow's hide, show and toggle, the window collection
 * manager's scan, the tree manager's placement of window nodes, and the root and category nodes'
 * toggling and receiving. The scan test swaps the manager's private provider for ListedWindows
 * through reflection, so the scan sees exactly the windows the test lists. Helper methods wrap
 * ProcessWindow records in the interactive window and node types these parts take.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DesktopManager.BL;
using DesktopManager.BL.Interfaces;
using DesktopManager.BL.Process;
using DesktopManager.BL.Window;
using DesktopManager.Tree;
using DesktopManager.Tree.DataItem.InterfaceImpl;
using DesktopManager.Tree.Nodes;
using Xunit;

namespace DesktopManager.Tests
{
    /// <summary>
    /// The rules that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        private static InteractiveWindow interactive(IntPtr i_Handle, string i_Title)
        {
            // Class XLogo, no icon and process id 0: only the handle and the title matter to these
            // tests.
            return new InteractiveWindow(new ProcessWindow(i_Handle, "XLogo", i_Title, null, 0));
        }

        private static WindowNode windowNode(IntPtr i_Handle, string i_Title, string i_Path)
        {
            // i_Path is the node's category path, with names joined by @ as in
            // Windows@Second@Mail.
            return new WindowNode(new WindowTreeNodeDataItem(interactive(i_Handle, i_Title), i_Path));
        }

        [Fact]
        public void CategorizedItems_TryAddItemAnswersWhetherTheItemWasKnown_AnUnknownItemsCategoryThrows()
        {
            CategorizetItemCollection<object> collection = new CategorizetItemCollection<object>();
            object item = new object();

            // TryAddItem answers whether the item was already known: false on the first add, true
            // on the second.
            Assert.False(collection.TryAddItem(item));
            Assert.True(collection.TryAddItem(item));
            // A newly added item has the empty category until one is set.
            Assert.Equal(string.Empty, collection.GetItemCategory(item));
            collection.SetItemCategory(item, "Windows@Virtual-desktop2@Mail");
            Assert.Equal("Windows@Virtual-desktop2@Mail", collection.GetItemCategory(item));
            // Asking for an item that was never added throws instead of answering empty.
            Assert.Throws<InvalidOperationException>(() => collection.GetItemCategory(new object()));
        }

        [Fact]
        public void InteractiveWindow_OneEventPerRealChange_ToggleFromEachState_DisposeShowsTheWindow()
        {
            using (TestWindow window = new TestWindow("RuleWindow"))
            {
                InteractiveWindow interactiveWindow = interactive(window.Handle, window.Title);
                List<eWindowDisplayState> events = new List<eWindowDisplayState>();
                interactiveWindow.WindowStateChangedEvent += (sender, e) => events.Add(e.State);

                interactiveWindow.Hide();
                // The second Hide changes nothing, so exactly one Hidden event is raised.
                interactiveWindow.Hide();
                Assert.Equal(eWindowDisplayState.Hidden, Assert.Single(events));
                Assert.False(window.IsMapped);

                // Toggle works from either state: hidden becomes shown and shown becomes hidden,
                // with State following.
                interactiveWindow.Toggle();
                Assert.True(window.IsMapped);
                interactiveWindow.Toggle();
                Assert.False(window.IsMapped);
                Assert.Equal(eWindowDisplayState.Hidden, interactiveWindow.State);

                // Disposing leaves the window shown, so no window stays hidden once it is let go.
                interactiveWindow.Dispose();
                Assert.True(window.IsMapped);
            }
        }

        [Fact]
        public void Scan_RemovesADeadWindowBeforeAddingAWindowThatReusesItsHandle()
        {
            TestWindow window = new TestWindow("ReusedHandle");
            ListedWindows provider = new ListedWindows();
            InteractiveWindowCollectionManager manager = new InteractiveWindowCollectionManager();
            // Replaces the private provider so that GetWindows lists only the test's windows.
            typeof(InteractiveWindowCollectionManager).GetField("m_OsApiProvider", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(manager, provider);
            provider.Windows.Add(new ProcessWindow(window.Handle, "XLogo", "Old", null, 0));
            IInteractiveWindow old = manager.GetWindows().Single();

            window.Dispose();
            // The scan must see the old window as dead before a new one with the same handle is
            // listed.
            Helpers.WaitUntil(() => !old.IsAlive());
            // Same handle, new title: the result must hold only the new window, so the dead entry
            // is dropped before the new one is added.
            provider.Windows[0] = new ProcessWindow(window.Handle, "XLogo", "New", null, 0);
            List<IInteractiveWindow> windows = manager.GetWindows();

            Assert.Single(windows);
            Assert.Equal("New", ((IWindow)windows[0]).Title);
        }

        [Fact]
        public void TreeManager_AddNodeByFullPathPlacesByPathOrUnderThePrimary_ClearWindowLeavesKeepsCategories()
        {
            WindowsTreeManager manager = new WindowsTreeManager(new TreeView());
            CategoryNode first = manager.AddCategory();
            CategoryNode second = manager.AddCategory();
            first.Name = first.Text = "First";
            second.Name = second.Text = "Second";
            // First becomes the primary category, where nodes without a path go.
            manager.SetActiveCategory(first);
            List<object> added = new List<object>();
            // Records the sender of each added-node event, to check one event per node in the
            // order the nodes were added.
            manager.TreeNodeAddedToTree += (sender, e) => added.Add(sender);
            WindowNode byPath = windowNode(new IntPtr(1), "Mail", "Windows@Second@Mail");
            WindowNode withoutPath = windowNode(new IntPtr(2), "Clock", string.Empty);

            // Mail's path names Second, so it goes there; Clock's path is empty, so it goes under
            // the primary category, First.
            manager.AddNodeByFullPath(byPath, byPath.Path);
            manager.AddNodeByFullPath(withoutPath, withoutPath.Path);
            Assert.Same(second, byPath.Parent);
            Assert.Same(first, withoutPath.Parent);
            Assert.Equal(new object[] { byPath, withoutPath }, added);

            // Removes the window nodes only; both categories stay, now empty.
            manager.ClearWindowLeaves();
            Assert.Equal(new[] { "First", "Second" }, Helpers.Titles(manager.GetRootNode()));
            Assert.Empty(first.Nodes);
            Assert.Empty(second.Nodes);
        }

        [Fact]
        public void RootNode_ToogleNodesPutsAllWindowsInOneState_ReceiversMoveANodeAndKeepAFilePath()
        {
            using (TestWindow shown = new TestWindow("RootShown"))
            using (TestWindow hidden = new TestWindow("RootHidden"))
            {
                RootNode root = new RootNode();
                CategoryNode category = new CategoryNode();
                root.Nodes.Add(category);
                WindowNode hiddenNode = windowNode(hidden.Handle, hidden.Title, null);
                category.Nodes.Add(windowNode(shown.Handle, shown.Title, null));
                category.Nodes.Add(hiddenNode);
                // Hides one window so the two start in different states.
                hiddenNode.SetWindowState(false);

                // From mixed states the first ToogleNodes hides every window and the second shows
                // every one.
                root.ToogleNodes();
                Assert.False(shown.IsMapped);
                Assert.False(hidden.IsMapped);
                root.ToogleNodes();
                Assert.True(shown.IsMapped);
                Assert.True(hidden.IsMapped);

                CategoryNode other = new CategoryNode();
                root.Nodes.Add(other);
                // Receiving a node moves it out of its category into this one; receiving a string
                // records it in ListStandByFilePaths.
                other.Receive(hiddenNode);
                other.Receive("/home/user/notes.txt");
                Assert.Same(other, hiddenNode.Parent);
                Assert.Single(category.Nodes);
                Assert.Equal(new[] { "/home/user/notes.txt" }, other.ListStandByFilePaths);
            }
        }

        /// <summary>
        /// A window list that the test sets; nothing else of the OS is asked.
        /// </summary>
        private class ListedWindows : IOsApiProvider
        {
            /// <summary>
            /// The windows that GetWindows reports, filled by the test.
            /// </summary>
            public readonly List<IWindow> Windows = new List<IWindow>();

            public List<IWindow> GetWindows()
            {
                // A copy, so changing Windows later leaves a list already returned as it was.
                return new List<IWindow>(Windows);
            }

            /// <summary>
            /// Every other member throws, so only GetWindows gives an answer.
            /// </summary>
            public string GetWindowTitle(IntPtr i_WindowHandle) { throw new NotSupportedException(); }
            public Icon GetWindowIcon(IntPtr i_WindowHandle) { throw new NotSupportedException(); }
            public string GetWindowClassName(IntPtr i_WindowHandle) { throw new NotSupportedException(); }
            public bool IsWinVisible(IntPtr i_WindowHandle) { throw new NotSupportedException(); }
            public bool IsWindowAlive(IntPtr i_WindowHandle) { throw new NotSupportedException(); }
            public void HideWindow(IntPtr i_WindowHandle) { throw new NotSupportedException(); }
            public void ShowWindow(IntPtr i_WindowHandle) { throw new NotSupportedException(); }
            public void BringUpWindow(IntPtr i_WindowHandle) { throw new NotSupportedException(); }
            public void GetPlacement(IntPtr hWnd, ref WindowsApiProvider.WINDOWPLACEMENT lpwndpl) { throw new NotSupportedException(); }
            public bool MyMoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint) { throw new NotSupportedException(); }
            public bool SetPlacement(IntPtr hWnd, ref WindowsApiProvider.WINDOWPLACEMENT lpwndpl) { throw new NotSupportedException(); }
            public void GetRect(IntPtr hWnd, ref WindowsApiProvider.RECT lpRect) { throw new NotSupportedException(); }
        }
    }
}
