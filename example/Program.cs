/*
 * Hosts a ProcessorsConfiguration control in a fixed-size window. The control gets a
 * StubIntegrationPortal read from the first argument, the executable's folder as its plug-in
 * folder, a channel ID, and a table of system params that repeats that ID under "ChannelID" next
 * to a channel name. When a second argument is given, that file's text becomes the processor stack
 * to edit.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using SelsaRo.AIF.MOM.ChannelProcessorsConfiguration;
using Stubs;

// The host's part: Example.exe PORTAL_DATA_FILE [SAVED_CHANNEL_PROCESSORS_XML]
// OK prints the channel's processor stack as XML and closes.
static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        Form form = new Form();
        form.Text = "通道处理器配置";
        form.ClientSize = new System.Drawing.Size(496, 264);

        ProcessorsConfiguration control = new ProcessorsConfiguration();
        control.MOMPortal = new StubIntegrationPortal(args[0]);
        control.PlugInDir = Path.GetDirectoryName(typeof(Program).Assembly.Location);
        control.sChannelID = "CH-001";
        control.systemParams = new Hashtable();
        control.systemParams["ChannelID"] = control.sChannelID;
        control.systemParams["ChannelName"] = "Orders";
        if (args.Length > 1)
        {
            // IsAppend is cleared before the saved XML is assigned, the same order the tests use
            // when they reopen a saved stack.
            control.IsAppend = false;
            control.sChannelProcessorsLinkXml = File.ReadAllText(args[1]);
        }

        Button ok = new Button();
        ok.Text = "OK";
        ok.Location = new System.Drawing.Point(408, 236);
        ok.Click += delegate
        {
            Console.WriteLine(control.GetChannelProcessors());
            form.Close();
        };

        form.Controls.Add(control);
        form.Controls.Add(ok);
        Application.Run(form);
    }
}
