/*
 * Drives ProcessorsConfiguration through its private WinForms children. Reflection fetches the
 * tree of types and processors, the checked list holding the chosen stack, and the buttons, which
 * are pressed with PerformClick. Every test first calls Open, which builds the portal from
 * portal.xml in the test folder, optionally sets a saved stack, then shows the form. Results are
 * read back as a compact string of the stack or as the XML from GetChannelProcessors.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SelsaRo.AIF.MOM.ChannelProcessorsConfiguration;
using Stubs;
using Xunit;

// The control as the example joins it: in a shown Form, over the stand-in portal.
public class ProcessorsConfigurationTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance per test, so each test gets a fresh form and control; disposing
    /// the form also disposes the control added to it.
    /// </summary>
    readonly Form form = new Form();
    readonly ProcessorsConfiguration control = new ProcessorsConfiguration();

    public void Dispose()
    {
        form.Dispose();
    }

    void Open(string savedXml)
    {
        control.MOMPortal = new StubIntegrationPortal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "portal.xml"));
        if (savedXml != null)
        {
            // Both are set before the control is added and shown, in the same order the example
            // uses.
            control.IsAppend = false;
            control.sChannelProcessorsLinkXml = savedXml;
        }
        form.Controls.Add(control);
        form.Show();
        // Lets the shown form handle its pending window messages before the test reads the tree.
        Application.DoEvents();
    }

    T Field<T>(string name)
    {
        // A renamed field makes GetField return null, and the GetValue call then throws.
        return (T)typeof(ProcessorsConfiguration).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
    }

    TreeView Tree { get { return Field<TreeView>("tvProcessors"); } }

    CheckedListBox Stack { get { return Field<CheckedListBox>("chlSelectedProcessors"); } }

    void Press(string button)
    {
        Field<Button>(button).PerformClick();
    }

    TreeNode Node(string type, string processor)
    {
        // First throws when no node has the text, so a missing type or processor fails the test at
        // once.
        TreeNode typeNode = Tree.Nodes.Cast<TreeNode>().First(n => n.Text == type);
        return processor == null ? typeNode : typeNode.Nodes.Cast<TreeNode>().First(n => n.Text == processor);
    }

    void Add(string type, string processor)
    {
        Tree.SelectedNode = Node(type, processor);
        Press("butSel");
    }

    // The stack in order, a disabled processor marked "(off)".
    string Shown()
    {
        // For example, a1 unchecked and a2 checked give "a1(off) a2".
        return string.Join(" ", Stack.Items.Cast<object>().Select((o, i) => o + (Stack.GetItemChecked(i) ? "" : "(off)")));
    }

    [Fact]
    public void ControlShowsInAFormWithItsImages()
    {
        Open(null);
        Assert.Equal(3, Tree.ImageList.Images.Count);
    }

    [Fact]
    public void TreeListsTheTypesWithTheirProcessors()
    {
        Open(null);
        // portal.xml yields type A with a1 and a2, and type B with b1, in that order.
        Assert.Equal("A[a1 a2] B[b1]", string.Join(" ", Tree.Nodes.Cast<TreeNode>().Select(
            t => t.Text + "[" + string.Join(" ", t.Nodes.Cast<TreeNode>().Select(p => p.Text)) + "]")));
    }

    [Fact]
    public void AddButtonAddsTheChosenProcessorOnce()
    {
        Open(null);
        // A type node is selected, so pressing Add adds nothing and the XML stays empty.
        Add("A", null);
        Assert.Equal("", control.GetChannelProcessors());

        Add("A", "a1");
        // A second press with a1 still selected must not add a duplicate.
        Press("butSel");
        Assert.Equal("<?xml version=\"1.0\" encoding=\"utf-8\" ?><channelProcessors><processor id=\"a1\" name=\"a1\" enabled=\"true\"><runtimeParameters></runtimeParameters></processor></channelProcessors>",
            control.GetChannelProcessors());
    }

    [Fact]
    public void DownAndUpSwapProcessorsAndKeepTheirCheckStates()
    {
        Open(null);
        Add("A", "a1");
        Add("A", "a2");
        // a1 is unchecked and selected, so moving it down and back up checks that its check state
        // moves with it.
        Stack.SetItemChecked(0, false);
        Stack.SelectedIndex = 0;

        Press("butDown");
        Assert.Equal("a2 a1(off)", Shown());
        Press("butUp");
        Assert.Equal("a1(off) a2", Shown());
    }

    [Fact]
    public void DeleteRemovesTheSelectedProcessor()
    {
        Open(null);
        Add("A", "a1");
        Add("A", "a2");
        // Delete removes a2, the processor added last, though the test never selects it.
        Press("butDel");
        Assert.Equal("a1", Shown());
    }

    [Fact]
    public void UncheckingDisablesTheProcessorInTheSavedXml()
    {
        Open(null);
        Add("B", "b1");
        Stack.SetItemChecked(0, false);
        Assert.Contains("<processor id=\"b1\" name=\"b1\" enabled=\"false\">", control.GetChannelProcessors());
    }

    [Fact]
    public void SavedStackReopensReloadsAndResets()
    {
        // The saved zz is not among the portal's processors and is not shown; a2 shows unchecked
        // from enabled="false".
        Open("<channelProcessors><processor id=\"a2\" name=\"a2\" enabled=\"false\" /><processor id=\"zz\" name=\"zz\" enabled=\"true\" /><processor id=\"a1\" name=\"a1\" enabled=\"true\" /></channelProcessors>");
        Assert.Equal("a2(off) a1", Shown());

        Stack.SelectedIndex = 1;
        Press("butDel");
        control.GetChannelProcessors();
        Add("B", "b1");
        // ReLoad gives a2 alone: the deleted a1 stays gone, and b1, added after the
        // GetChannelProcessors call, is dropped.
        control.ReLoad();
        Assert.Equal("a2(off)", Shown());

        control.Reset();
        Assert.Equal("", Shown());
    }

    void Raise(string onEvent, EventArgs e)
    {
        // Invokes the tree's protected Control handler by name, raising the matching event as a
        // user action would.
        typeof(Control).GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Tree, new object[] { e });
    }

    [Fact]
    public void DoubleClickAddsTheProcessorUnderALeftPressOnly()
    {
        Open(null);
        // Expanding gives a2 on-screen bounds, so the press lands inside it.
        Tree.ExpandAll();
        TreeNode a2 = Node("A", "a2");
        Raise("OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, a2.Bounds.X + 2, a2.Bounds.Y + 2, 0));
        Raise("OnDoubleClick", EventArgs.Empty);
        Assert.Equal("a2", Shown());

        // A right press followed by a double click must leave a2 as the selected node.
        Raise("OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 2, Tree.ClientSize.Height - 2, 0));
        Raise("OnDoubleClick", EventArgs.Empty);
        Assert.Same(a2, Tree.SelectedNode);
    }
}
