using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EltaVik.SigmaDrawerUtil.Example;

/// <summary>
/// The settings window a drawing program builds from the library: the shown nodes on the left,
/// the chosen node's items in a property grid, saved to KevConfig.xml on every change.
/// </summary>
static class Program
{
    [STAThread]
    static void Main()
    {
        DrawerConfig.StartupPath = Application.StartupPath;
        DrawerConfig config = DrawerConfig.Instance;
        config.ConfigChangedEvent += (property, node) => config.Save();

        PropertyGrid grid = new() { Dock = DockStyle.Fill };
        ListBox nodes = new() { Dock = DockStyle.Left, Width = 120, DisplayMember = "Caption" };
        nodes.SelectedIndexChanged += (sender, e) => grid.SelectedObject = ((ConfigNode)nodes.SelectedItem).ConfigItems;
        nodes.Items.AddRange(config.ConfigNodes.Where(node => node.Display).ToArray());
        nodes.SelectedIndex = 0;

        Form form = new() { Text = "设置", ClientSize = new Size(480, 320) };
        form.Controls.AddRange(new Control[] { grid, nodes });
        using (Graphics graphics = form.CreateGraphics())
        {
            AutoResizeForm.AutoScaleControl(form, AutoResizeForm.GetWindowsZoomRatio(graphics));
        }
        Application.Run(form);
    }
}
