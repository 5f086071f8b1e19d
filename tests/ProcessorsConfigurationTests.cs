using System.Windows.Forms;
using SelsaRo.AIF.MOM.ChannelProcessorsConfiguration;
using Xunit;

public class ProcessorsConfigurationTests
{
    [Fact]
    public void ControlShowsInAFormWithItsImages()
    {
        using (Form form = new Form())
        {
            ProcessorsConfiguration control = new ProcessorsConfiguration();
            form.Controls.Add(control);
            form.Show();
            Application.DoEvents();
            TreeView tree = (TreeView)control.Controls.Find("tvProcessors", true)[0];
            Assert.Equal(3, tree.ImageList.Images.Count);
        }
    }
}
