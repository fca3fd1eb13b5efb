/*
 * Runs the whole program against real X windows and acts on it as a person would. Each test opens
 * test windows and a RunningManager, then works through tray menu items, the form's private
 * handlers called by name, or keys and mouse clicks sent with xdotool. The checks look at the tree
 * of desktops, the tray menu, the preview form and whether each X window is mapped. Windows opened
 * before the manager are already placed when the first assertion runs, while windows opened later
 * need a scan. In the nested using blocks the manager is disposed before the windows it manages.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DesktopManager.Tree.MenuTags;
using DesktopManager.Tree.Nodes;
using DesktopManager.Tree.Nodes.Interfaces;
using Xunit;

namespace DesktopManager.Tests
{
    /// <summary>
    /// One test a job, through the program's main form as a person reaches it.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void Start_FourDesktopsUnderWindows_Desktop1Active_TrayMenu_WindowsScannedAtOnce()
        {
            // Opened before the manager, so desktop 1 must list it with no explicit Scan call.
            using (TestWindow window = new TestWindow("StartMail"))
            using (RunningManager manager = new RunningManager())
            {
                TreeNode root = manager.Tree.GetRootNode();
                Assert.Equal("Windows", root.Text);
                Assert.Equal(new[] { "Virtual-desktop1", "Virtual-desktop2", "Virtual-desktop3", "Virtual-desktop4" }, Helpers.Titles(root));
                Assert.Equal("Virtual-desktop1", manager.Tree.PrimaryCategory.Name);
                Assert.Contains(window.Title, Helpers.Titles(manager.Desktop(1)));

                ContextMenu menu = manager.TrayMenu();
                Assert.Equal(new[] { "Goto Desktop", "Exit" }, menu.MenuItems.Cast<MenuItem>().Select(item => item.Text));
                for (int i = 0; i < 4; i++)
                {
                    // Shortcut.CtrlF1 + i relies on the F-key shortcuts being consecutive: desktop
                    // 2 (i = 1) must carry CtrlF2.
                    MenuItem desktopItem = menu.MenuItems[0].MenuItems[i];
                    Assert.Equal("Virtual-desktop" + (i + 1), desktopItem.Text);
                    Assert.Equal(Shortcut.CtrlF1 + i, desktopItem.Shortcut);
                    Assert.Equal(new[] { "Set Active", "Hide" }, desktopItem.MenuItems.Cast<MenuItem>().Select(item => item.Text));
                }
            }
        }

        [Fact]
        public void Tracking_NewWindowJoinsTheActiveDesktopOnTheTimersScan_ClosedOneDropsOut_OwnFormsNeverAppear()
        {
            using (RunningManager manager = new RunningManager())
            {
                // Created after the manager and kept out of a using block, because the test
                // disposes it midway to check that it drops out.
                TestWindow window = new TestWindow("Tracked@Clock");
                // Waits for the manager's own timer to pick the window up; the Scan that follows
                // only confirms the listing stays.
                Helpers.WaitUntil(() => Helpers.Titles(manager.Desktop(1)).Contains(window.Title));
                manager.Scan();
                Assert.Contains(window.Title, Helpers.Titles(manager.Desktop(1)));

                window.Dispose();
                Helpers.WaitUntil(() => !Helpers.Titles(manager.Desktop(1)).Contains(window.Title));
                Assert.DoesNotContain(window.Title, Helpers.Titles(manager.Desktop(1)));

                // Opening the preview through the tray double-click handler lets the next scan
                // prove that the program's own preview form is never listed as a desktop window.
                Helpers.Call(manager.Form, "m_notifyicon_DoubleClick", null, EventArgs.Empty);
                manager.Scan();
                Assert.DoesNotContain(manager.Form.FormDestopsPreview.Text, Helpers.Titles(manager.Desktop(1)));
            }
        }

        [Fact]
        public void TrayHideShow_UnmapsThenMapsTheDesktopsWindows_AndFlipsTheCaption()
        {
            using (TestWindow window = new TestWindow("TrayMail"))
            using (RunningManager manager = new RunningManager())
            {
                // This same MenuItem object changes its caption to Show, and the item is later
                // looked up by that new caption.
                MenuItem hide = manager.TrayItem(1, "Hide");
                hide.PerformClick();
                Assert.False(window.IsMapped);
                Assert.Equal("Show", hide.Text);

                manager.TrayItem(1, "Show").PerformClick();
                Assert.True(window.IsMapped);
                Assert.NotNull(manager.TrayItem(1, "Hide"));
            }
        }

        [Fact]
        public void SetActive_WindowsFirstSeenAfterwardsGoToThatDesktop()
        {
            using (RunningManager manager = new RunningManager())
            {
                // Makes desktop 2 the primary category, so a window first seen at the next scan
                // lands there and not on desktop 1.
                manager.TrayItem(2, "Set Active").PerformClick();
                Assert.Same(manager.Desktop(2), manager.Tree.PrimaryCategory);

                using (TestWindow window = new TestWindow("ActiveNotes"))
                {
                    manager.Scan();
                    Assert.Contains(window.Title, Helpers.Titles(manager.Desktop(2)));
                    Assert.DoesNotContain(window.Title, Helpers.Titles(manager.Desktop(1)));
                }
            }
        }

        [Fact]
        public void Hotkey_CtrlF2PressedOnTheDisplay_ShowsDesktop2AndHidesTheOthers_CtrlF1GoesBack()
        {
            // first lands on desktop 1 at start-up; second, opened after Set Active on desktop 2,
            // lands on desktop 2 at the scan.
            using (TestWindow first = new TestWindow("HotkeyMail"))
            using (RunningManager manager = new RunningManager())
            {
                manager.TrayItem(2, "Set Active").PerformClick();
                using (TestWindow second = new TestWindow("HotkeyNotes"))
                {
                    manager.Scan();
                    // The preview is opened so the nodes' colours can be checked after each
                    // hotkey.
                    Helpers.Call(manager.Form, "m_notifyicon_DoubleClick", null, EventArgs.Empty);
                    // The key goes through X so it reaches the system-wide hotkey rather than a
                    // focused control.
                    TestWindow.Run("xdotool", "key ctrl+F2");
                    Helpers.WaitUntil(() => !first.IsMapped);
                    Assert.False(first.IsMapped);
                    Assert.True(second.IsMapped);
                    // Desktop 1 is hidden but is not the active desktop, hence Hidden rather than
                    // ActiveHidden.
                    Assert.Equal(DesktopManagerWithTree.WindowStatesColoring.Hidden, manager.PreviewTree(1).Nodes[0].ForeColor);

                    TestWindow.Run("xdotool", "key ctrl+F1");
                    Helpers.WaitUntil(() => first.IsMapped);
                    Assert.True(first.IsMapped);
                    Assert.False(second.IsMapped);
                    // Desktop 2 stays the active desktop after Ctrl+F1, so its hidden node is
                    // coloured ActiveHidden rather than Hidden.
                    Assert.Equal(DesktopManagerWithTree.WindowStatesColoring.ActiveHidden, manager.PreviewTree(2).Nodes[0].ForeColor);
                }
            }
        }

        [Fact]
        public void Preview_CtrlDOpensOneTreePerDesktop_TrayDoubleClickClosesIt()
        {
            using (TestWindow window = new TestWindow("PreviewMail"))
            using (RunningManager manager = new RunningManager())
            {
                // Ctrl+D is sent through X to open the preview; the wait covers the time until the
                // hotkey is handled.
                TestWindow.Run("xdotool", "key ctrl+d");
                Helpers.WaitUntil(() => manager.Form.FormDestopsPreview != null);

                Form preview = manager.Form.FormDestopsPreview;
                Assert.True(preview.Visible);
                Assert.Equal(4, preview.Controls.Count);
                // Each of the four trees is a quarter of the primary screen's working width,
                // rounded down. With 1366 pixels that is 341, so the form is 1364 wide and the
                // second tree starts at x = 341.
                int columnWidth = Screen.AllScreens[0].WorkingArea.Width / 4;
                Assert.Equal(columnWidth * 4, preview.Width);
                Assert.Equal(500, preview.Height);
                Assert.Equal(columnWidth, manager.PreviewTree(2).Left);
                Assert.Equal("Virtual-desktop1", manager.PreviewTree(1).Nodes[0].Text);
                Assert.Contains(window.Title, Helpers.Titles(manager.PreviewTree(1).Nodes[0]));

                Helpers.Call(manager.Form, "m_notifyicon_DoubleClick", null, EventArgs.Empty);
                // The tray double-click closes an open preview: the property is cleared and the
                // form disposed.
                Assert.Null(manager.Form.FormDestopsPreview);
                Assert.True(preview.IsDisposed);
            }
        }

        [Fact]
        public void PreviewDoubleClickOnWindow_HidesIt_ThenShowsItOnTop()
        {
            using (TestWindow window = new TestWindow("PreviewClock"))
            using (TestWindow other = new TestWindow("PreviewOther"))
            using (RunningManager manager = new RunningManager())
            {
                Helpers.Call(manager.Form, "m_notifyicon_DoubleClick", null, EventArgs.Empty);
                // Nodes[0] of the first preview tree is desktop 1's category node; its child with
                // the window's title is the target.
                TreeNode node = manager.PreviewTree(1).Nodes[0].Nodes.Cast<TreeNode>().Single(item => item.Text == window.Title);

                // The first double-click hides the window and colours its node Hidden; the second
                // shows it again and must raise it above the other window.
                manager.DoubleClickInPreview(node);
                Assert.False(window.IsMapped);
                Assert.Equal(DesktopManagerWithTree.WindowStatesColoring.Hidden, node.ForeColor);

                manager.DoubleClickInPreview(node);
                Assert.True(window.IsMapped);
                Assert.True(window.IsAbove(other));
            }
        }

        [Fact]
        public void PreviewDoubleClickOnDesktop_HidesAllItsWindows_AndTheTrayCaptionFollows()
        {
            using (TestWindow window = new TestWindow("DesktopMail"))
            using (RunningManager manager = new RunningManager())
            {
                Helpers.Call(manager.Form, "m_notifyicon_DoubleClick", null, EventArgs.Empty);
                // Waits until X reports the preview window as viewable, since the clicks below
                // need it on screen.
                Helpers.WaitUntil(() => TestWindow.Run("xwininfo", "-name DesktopsPriview").Contains("IsViewable"));
                TreeNode desktop = manager.PreviewTree(1).Nodes[0];
                // Aims 5 pixels into the desktop node's label at half its height, converted to
                // screen coordinates for xdotool.
                Point label = desktop.TreeView.PointToScreen(new Point(desktop.Bounds.X + 5, desktop.Bounds.Y + desktop.Bounds.Height / 2));

                // A real double-click with 80 ms between the clicks, so the tree sees a
                // double-click; the tree's own expand or collapse must not fire, so the node is
                // still expanded afterwards.
                TestWindow.Run("xdotool", "mousemove " + label.X + " " + label.Y + " click --repeat 2 --delay 80 1");
                Helpers.WaitUntil(() => !window.IsMapped);
                Assert.False(window.IsMapped);
                Assert.True(desktop.IsExpanded);
                Assert.False(manager.Desktop(1).IsShowWindows);
                Assert.NotNull(manager.TrayItem(1, "Show"));
                // Desktop 1 is still the active desktop, so its hidden node is coloured
                // ActiveHidden.
                Assert.Equal(DesktopManagerWithTree.WindowStatesColoring.ActiveHidden, desktop.ForeColor);
            }
        }

        [Fact]
        public void ScreenMenu_MovesTheDesktopsWindowsKeepingSizeOffsetAndHiddenState_AndSetsTheTooltip()
        {
            using (TestWindow window = new TestWindow("ScreenMail"))
            using (RunningManager manager = new RunningManager())
            {
                // Moved to a known spot so that the later geometry comparison checks position as
                // well as size.
                TestWindow.Run("xdotool", "windowmove " + window.Handle + " 300 200");
                string geometry = TestWindow.Run("xwininfo", "-id " + window.Handle).Split('\n').First(line => line.Contains("-geometry"));
                // Hidden before the move, so the test also checks that moving keeps the window
                // hidden.
                manager.TrayItem(1, "Hide").PerformClick();
                Helpers.Call(manager.Form, "m_notifyicon_DoubleClick", null, EventArgs.Empty);
                // A menu item is built here carrying the tag the click handler reads: the desktop,
                // screen index 0 and that desktop's node in the preview.
                MenuItem screenItem = new MenuItem();
                screenItem.Tag = new ScreenMenuItemTag() { CategoryNode = manager.Desktop(1), ScreenNumber = 0, CategoryNodeAtPreview = (CategoryNode)manager.PreviewTree(1).Nodes[0] };

                Helpers.Call(manager.Form, "currentMenuItem_Click", screenItem, EventArgs.Empty);
                Assert.False(window.IsMapped);
                Assert.Equal(geometry, TestWindow.Run("xwininfo", "-id " + window.Handle).Split('\n').First(line => line.Contains("-geometry")));
                // Screen index 0 is shown as Screen 1 in both tooltips.
                Assert.Equal("Screen 1", manager.Desktop(1).ToolTipText);
                Assert.Equal("Screen 1", manager.PreviewTree(1).Nodes[0].ToolTipText);
            }
        }

        [Fact]
        public void Drag_WindowReceivedByAnotherDesktopInThePreview_StaysThereAtTheNextScans()
        {
            using (TestWindow window = new TestWindow("DraggedMail"))
            using (RunningManager manager = new RunningManager())
            {
                Helpers.Call(manager.Form, "m_notifyicon_DoubleClick", null, EventArgs.Empty);
                TreeNode dragged = manager.PreviewTree(1).Nodes[0].Nodes.Cast<TreeNode>().Single(item => item.Text == window.Title);

                ((IReceiver)manager.PreviewTree(3).Nodes[0]).Receive(dragged);
                ((IDragAndDropable)dragged).OnDropped();
                // The two lines above perform the drop without the mouse; scanning twice checks
                // that the new desktop survives more than one scan.
                manager.Scan();
                manager.Scan();

                Assert.Contains(window.Title, Helpers.Titles(manager.Desktop(3)));
                Assert.DoesNotContain(window.Title, Helpers.Titles(manager.Desktop(1)));
            }
        }

        [Fact]
        public void Exit_ShowsTheHiddenWindowsAgain()
        {
            using (TestWindow window = new TestWindow("ExitMail"))
            using (RunningManager manager = new RunningManager())
            {
                // Hidden through the tray first, so Exit has a hidden window to show again.
                manager.TrayItem(1, "Hide").PerformClick();
                Assert.False(window.IsMapped);

                Helpers.Call(manager.Form, "Exit_Click", null, EventArgs.Empty);
                Assert.True(window.IsMapped);
                Assert.True(manager.Form.IsDisposed);
            }
        }
    }
}
