/*
 * Test helpers that drive real X windows through the xlogo and xwininfo programs, and reach
 * private members of the program's main form by reflection. TestWindow starts an xlogo with a
 * given title, polls the root window's child list until that title appears, then reads the window
 * id from xwininfo output. RunningManager wraps the form, reading its private tree manager and
 * menu and calling its private handlers as if their events fired. Helpers supplies the reflection
 * calls and the polling loop. The assembly attribute turns off test parallelization, so tests run
 * one at a time against the same display.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DesktopManager.Tree;
using DesktopManager.Tree.Nodes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DesktopManager.Tests
{
    /// <summary>
    /// A real X window (xlogo) with its own title, ended by its process id.
    /// </summary>
    internal sealed class TestWindow : IDisposable
    {
        private readonly Process r_Process;

        public TestWindow(string i_Title)
        {
            Title = i_Title;
            r_Process = Process.Start(new ProcessStartInfo("xlogo", "-title " + i_Title) { UseShellExecute = false });
            // WaitUntil gives up silently after five seconds, so a window that never appears
            // surfaces as an InvalidOperationException from First on the next line.
            Helpers.WaitUntil(() => Run("xwininfo", "-root -children").Contains("\"" + i_Title + "\""));
            string line = Run("xwininfo", "-name " + i_Title).Split('\n').First(text => text.Contains("Window id:"));
            // Takes the first space-separated word starting with 0x and parses it as hex, so
            // "0x1a00001" becomes 27262977.
            Handle = new IntPtr(Convert.ToInt64(line.Split(' ').First(word => word.StartsWith("0x")), 16));
        }

        public string Title { get; private set; }

        public IntPtr Handle { get; private set; }

        public bool IsMapped
        {
            // IntPtr formats the id in decimal here; xwininfo reports IsViewable only for a window
            // that is mapped along with its ancestors.
            get { return Run("xwininfo", "-id " + Handle).Contains("IsViewable"); }
        }

        /// <summary>
        /// True when this window is above the other in the stacking order (xwininfo lists the top first).
        /// </summary>
        public bool IsAbove(TestWindow i_Other)
        {
            string children = Run("xwininfo", "-root -children");
            // IndexOf gives -1 for a missing title, so if this window is absent from the list it
            // counts as above.
            return children.IndexOf("\"" + Title + "\"") < children.IndexOf("\"" + i_Other.Title + "\"");
        }

        public void Dispose()
        {
            r_Process.Kill();
            r_Process.WaitForExit();
        }

        public static string Run(string i_File, string i_Arguments)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(i_File, i_Arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(startInfo))
            {
                // Output is read to the end before waiting, so a full pipe buffer cannot block the
                // child while we wait for it.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }

    /// <summary>
    /// The program's main form, with its private parts at hand. It is not shown: the program hides it
    /// as it loads.
    /// </summary>
    internal sealed class RunningManager : IDisposable
    {
        public RunningManager()
        {
            Form = new DesktopManagerWithTree();
        }

        public DesktopManagerWithTree Form { get; private set; }

        public WindowsTreeManager Tree
        {
            get { return Helpers.Get<WindowsTreeManager>(Form, "m_WindowsTreeManager"); }
        }

        public CategoryNode Desktop(int i_Number)
        {
            // Desktops are numbered from 1, so desktop 1 is index 0.
            return Tree.ColCategories[i_Number - 1];
        }

        public void Scan()
        {
            Helpers.Call(Form, "populateTree");
        }

        /// <summary>
        /// The tray menu as it pops up.
        /// </summary>
        public ContextMenu TrayMenu()
        {
            // Calling the popup handler with a null sender rebuilds the menu as a real popup
            // would, before the field is read.
            Helpers.Call(Form, "m_menu_Popup", null, EventArgs.Empty);
            return Helpers.Get<ContextMenu>(Form, "m_menu");
        }

        public MenuItem TrayItem(int i_Desktop, string i_Text)
        {
            // The first top-level item holds one submenu per desktop; Single throws if no item, or
            // more than one, has that text.
            return TrayMenu().MenuItems[0].MenuItems[i_Desktop - 1].MenuItems.Cast<MenuItem>().Single(item => item.Text == i_Text);
        }

        /// <summary>
        /// The preview's tree of a desktop, its top node the desktop's copy.
        /// </summary>
        public TreeView PreviewTree(int i_Desktop)
        {
            return (TreeView)Form.FormDestopsPreview.Controls[i_Desktop - 1];
        }

        public void DoubleClickInPreview(TreeNode i_Node)
        {
            // Click count 2 marks a double click, placed one pixel inside the node's bounds.
            TreeNodeMouseClickEventArgs args = new TreeNodeMouseClickEventArgs(i_Node, MouseButtons.Left, 2, i_Node.Bounds.X + 1, i_Node.Bounds.Y + 1);
            Helpers.Call(Form, "newTreeView_NodeMouseDoubleClick", i_Node.TreeView, args);
        }

        public void Dispose()
        {
            // The preview form may be null if it was never created.
            if (Form.FormDestopsPreview != null)
            {
                Form.FormDestopsPreview.Close();
            }

            Form.Dispose();
        }
    }

    internal static class Helpers
    {
        private const BindingFlags k_Private = BindingFlags.NonPublic | BindingFlags.Instance;

        public static T Get<T>(object i_Object, string i_Field)
        {
            // Only non-public instance fields found on the runtime type are searched; a wrong name
            // gives null and a NullReferenceException.
            return (T)i_Object.GetType().GetField(i_Field, k_Private).GetValue(i_Object);
        }

        public static object Call(object i_Object, string i_Method, params object[] i_Arguments)
        {
            return i_Object.GetType().GetMethod(i_Method, k_Private).Invoke(i_Object, i_Arguments);
        }

        /// <summary>
        /// Runs the message loop until the condition holds, for five seconds at most.
        /// </summary>
        public static void WaitUntil(Func<bool> i_Condition)
        {
            DateTime deadline = DateTime.Now.AddSeconds(5);
            // Returns without error at the deadline, so callers must check the condition
            // themselves.
            while (!i_Condition() && DateTime.Now < deadline)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public static string[] Titles(TreeNode i_Desktop)
        {
            return i_Desktop.Nodes.Cast<TreeNode>().Select(node => node.Text).ToArray();
        }
    }
}
