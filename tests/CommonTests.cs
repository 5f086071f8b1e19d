/*
 * Unit tests for the static Common helpers. They cover the default runtime params for a processor,
 * filling system-typed design-time params from a table, finding a row by primary key, unwrapping a
 * tree node's tag, and calling a processor's design-time plug-in to configure or modify its
 * runtime params. On failure, Configure falls back to the default params and Modify returns the
 * caller's runtime args, each with an error text. Common.sPlugInDir is static, so the value one
 * test sets is seen by every later test in the process.
 */
using System.Collections;
using System.Data;
using System.Windows.Forms;
using SelsaRo.AIF.MOM.ChannelProcessorsConfiguration;
using Xunit;

public class CommonTests
{
    /// <summary>
    /// The exact text GetDefaultProcessorParams must give, including the space before the processor
    /// tag's closing '&gt;'; the failing-plug-in theory also expects it as the Configure fallback.
    /// </summary>
    const string DefaultParams = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><processor id=\"P1\" name=\"Logger\" enabled=\"true\" ><runtimeParameters></runtimeParameters></processor>";

    [Fact]
    public void DefaultParamsNameTheProcessorAndEnableIt()
    {
        Assert.Equal(DefaultParams, Common.GetDefaultProcessorParams("P1", "Logger"));

        string sError;
        // Both the default params and a Configure call with empty invoking info must escape '&',
        // '"' and '<' in id and name, so loading the text and reading the attributes gives the raw
        // values back.
        foreach (string args in new string[] { Common.GetDefaultProcessorParams("P&1", "R&D \"<Logger>\""), Common.CallChannelProcessorPlugDll("", "P&1", "R&D \"<Logger>\"", "CH-7", "", out sError) })
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml(args);
            Assert.Equal("P&1", doc.DocumentElement.GetAttribute("id"));
            Assert.Equal("R&D \"<Logger>\"", doc.DocumentElement.GetAttribute("name"));
        }
    }

    [Fact]
    public void BuildProcessorParamsReplacesOnlySystemParams()
    {
        // Only the param marked type="system" takes its value from the table; Mapping keeps "a=b"
        // although the table also has a Mapping key.
        string args = "<processor><designtimeParameters><param name=\"ChannelID\" type=\"system\">x</param><param name=\"Mapping\">a=b</param></designtimeParameters></processor>";
        Hashtable systemParams = new Hashtable();
        systemParams["ChannelID"] = "CH-7";
        systemParams["Mapping"] = "changed";

        Assert.Equal(args.Replace(">x<", ">CH-7<"), Common.BuildProcessorParams(args, systemParams));
        systemParams["ChannelID"] = "R&D <7>";
        // The table value is XML-escaped when written in: "R&D <7>" becomes "R&amp;D &lt;7&gt;".
        Assert.Equal(args.Replace(">x<", ">R&amp;D &lt;7&gt;<"), Common.BuildProcessorParams(args, systemParams));
        // With no table, the very same string instance comes back, not an equal copy.
        Assert.Same(args, Common.BuildProcessorParams(args, null));
    }

    [Fact]
    public void RowFoundByPrimaryKeyBecomesATable()
    {
        DataTable dt = new DataTable();
        dt.Columns.Add("ID", typeof(int));
        dt.Columns.Add("ProcessorTypeName", typeof(string));
        dt.PrimaryKey = new DataColumn[] { dt.Columns["ID"] };
        dt.Rows.Add(1, "A");
        dt.Rows.Add(2, "B");

        // On a table keyed by ID, key 2 finds row "B", and key 3, which has no row, gives null.
        Hashtable ht = Common.DataRowToHashtable(Common.FilteRowForDataTable(2, dt));

        // DataRowToHashtable keys each value by column name and keeps its type, so ID is the boxed
        // int 2.
        Assert.Equal(2, ht["ID"]);
        Assert.Equal("B", ht["ProcessorTypeName"]);
        Assert.Null(Common.FilteRowForDataTable(3, dt));
    }

    [Fact]
    public void RealNodeTagObjectIsTheTableTheControlTaggedTheNodeWith()
    {
        Hashtable ht = new Hashtable();
        TreeNode node = new TreeNode("Logger");
        // The table is wrapped twice, in a CommonNodeTag inside a TreeNodeTagInfo with the node
        // type; GetRealNodeTagObject must return that innermost Hashtable itself, and null for an
        // untagged node.
        node.Tag = new TreeNodeTagInfo(TreeNodeType.ChannelProcessor, new CommonNodeTag(ht));

        Assert.Same(ht, Common.GetRealNodeTagObject(node));
        Assert.Null(Common.GetRealNodeTagObject(new TreeNode("untagged")));
    }

    /// <summary>
    /// Empty info and type "ACX" give the same message; for the COM case the expected error is
    /// null, meaning any non-empty text passes.
    /// </summary>
    [Theory]
    [InlineData("", "没有处理器配置信息!")]
    [InlineData("<momExtendInterface type=\"DOTNET\"><interfaceInfo name=\"AssemblyPath\" value=\"Missing.dll\" /><interfaceInfo name=\"ClassFullName\" value=\"Missing.Config\" /></momExtendInterface>", "处理器DLL不存在.")]
    [InlineData("<momExtendInterface type=\"ACX\" />", "没有处理器配置信息!")]
    [InlineData("<momExtendInterface type=\"COM\"><interfaceInfo name=\"ProcID\" value=\"Legacy.Encoder\" /></momExtendInterface>", null)]
    public void FailedPlugInCallsReportTheErrorAndKeepTheArgs(string invokingInfo, string expectedError)
    {
        string sError;
        Assert.Equal(DefaultParams, Common.CallChannelProcessorPlugDll(invokingInfo, "P1", "Logger", "CH-7", "", out sError));
        AssertError(expectedError, sError);

        string runtimeArgs = "<processor id=\"P1\" enabled=\"false\"><runtimeParameters /></processor>";
        // Modify's fallback is the caller's own string instance, so enabled="false" survives.
        Assert.Same(runtimeArgs, Common.ModifyChannelProcessorRuntimeParams(invokingInfo, "P1", "Logger", "CH-7", "", runtimeArgs, out sError));
        AssertError(expectedError, sError);
    }

    [Fact]
    public void PlugInParamsComeBackUnderTheProcessorsOwnIdentity()
    {
        // The trailing separator is trimmed from the test output folder, where the relative
        // AssemblyPath StubChannelProcessor.dll must then be found for this test to pass.
        Common.sPlugInDir = System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar);
        string invokingInfo = "<momExtendInterface type=\"DOTNET\"><interfaceInfo name=\"AssemblyPath\" value=\"StubChannelProcessor.dll\" /><interfaceInfo name=\"ClassFullName\" value=\"Stubs.StubChannelProcessorConfig\" /></momExtendInterface>";
        string designtimeArgs = "<processor><designtimeParameters><param name=\"Mapping\">a=b</param></designtimeParameters></processor>";
        // The plug-in's output lacks the identity, yet the result carries id, name and
        // enabled="true" from the call's arguments, without the default params' extra space.
        string expected = "<processor id=\"P1\" name=\"Logger\" enabled=\"true\"><runtimeParameters><param name=\"Mapping\">a=b</param></runtimeParameters></processor>";
        string sError;

        Assert.Equal(expected, Common.CallChannelProcessorPlugDll(invokingInfo, "P1", "Logger", "CH-7", designtimeArgs, out sError));
        // An empty error string, not null, marks success.
        Assert.Equal("", sError);

        string runtimeArgs = "<processor id=\"old\" name=\"old\" enabled=\"false\"><runtimeParameters><param name=\"Mapping\">old</param></runtimeParameters></processor>";
        // The saved id, name and enabled="false" are all replaced by the call's identity and
        // enabled true, and the plug-in overwrites the old Mapping value.
        Assert.Equal(expected, Common.ModifyChannelProcessorRuntimeParams(invokingInfo, "P1", "Logger", "CH-7", designtimeArgs, runtimeArgs, out sError));
        Assert.Equal("", sError);
    }

    static void AssertError(string expected, string actual)
    {
        if (expected == null)
        {
            Assert.False(string.IsNullOrEmpty(actual));
        }
        else
        {
            Assert.Equal(expected, actual);
        }
    }
}
