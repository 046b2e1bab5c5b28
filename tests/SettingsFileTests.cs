/*
 * Tests the XML-backed settings objects. For DrawerGlobalConfig they cover the defaults, save and
 * reload, and how its nodes appear in a property grid. For RecentFileConfig they cover the
 * most-recent list and its key and value pairs. Both classes use fixed files in the application
 * folder, so tests delete the file first to start from defaults.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using Xunit;

namespace EltaVik.SigmaDrawerUtil.Tests
{
    public class SettingsFileTests
    {
        /// <summary>
        /// Drops the loaded instance, as a program restart does.
        /// </summary>
        static DrawerGlobalConfig ReloadGlobalConfig()
        {
            // Instance keeps the loaded config in a private static field, and clearing that field
            // by reflection makes the next Instance read load from the file again.
            typeof(DrawerGlobalConfig).GetField("_globalConfig", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            return DrawerGlobalConfig.Instance;
        }

        [Fact]
        public void GlobalConfig_DefaultsWithoutFile_AndSavedChangesReadBack()
        {
            string file = Path.Combine(Application.StartupPath, "DrawGlobalConfig.xml");
            File.Delete(file);
            // With no file, the defaults apply, such as an extension length of 5000.
            Assert.Equal(5000, ReloadGlobalConfig().FillNode.IntersectionExtendLength);

            DrawerGlobalConfig.Instance.FillNode.IntersectionExtendLength = 120;
            DrawerGlobalConfig.Instance.MeshNode.AntiAliasingEnable = true;
            Assert.True(DrawerGlobalConfig.Instance.Save());
            DrawerGlobalConfig loaded = ReloadGlobalConfig();
            // The file is deleted before the asserts so that a failing assert leaves no saved
            // values for later runs; the reloaded object already holds them.
            File.Delete(file);
            Assert.Equal(120, loaded.FillNode.IntersectionExtendLength);
            Assert.True(loaded.MeshNode.AntiAliasingEnable);
            // A setting that was never changed keeps its default after the round trip.
            Assert.Equal(100, loaded.RangSelectNode.AreaFactor);
        }

        [Fact]
        public void GlobalConfig_NodesShowCategoriesDisplayNamesAndYesNo()
        {
            DrawerGlobalConfig config = DrawerGlobalConfig.Instance;
            object[] nodes = { config.RangSelectNode, config.FillNode, config.MeshColorEditNode, config.MeshNode };
            // Rows are read node by node, in declaration order within each node. The two yes/no
            // rows use a converter that shows the Chinese yes and no texts.
            PropertyDescriptor[] rows = nodes.SelectMany(n => TypeDescriptor.GetProperties(n).Cast<PropertyDescriptor>()).ToArray();
            Assert.Equal(new[] { "面积百分比", "线段延伸长度", "实时应用", "循环获得颜色", "是否抗锯齿" }, rows.Select(r => r.DisplayName));
            Assert.Equal(new[] { "相交面积", "相交填充", "曲面颜色编辑设置", "曲面颜色编辑设置", "抗锯齿设置" }, rows.Select(r => r.Category));
            Assert.Equal("否", rows[2].Converter.ConvertToString(false));
            Assert.Equal("是", rows[4].Converter.ConvertToString(true));
        }

        [Fact]
        public void RecentFiles_KeepTheNewestTenFirst_AndSurviveSave()
        {
            File.Delete(Path.Combine(Application.StartupPath, "SigmaConfig.xml"));
            RecentFileConfig recent = new();
            Assert.Empty(recent.Files);
            for (int i = 0; i < 12; i++)
            {
                // All twelve new paths return true, but only ten are kept, newest first, so 0 and
                // 1 drop off.
                Assert.True(recent.AddTop($"/maps/{i}.dfd"));
            }
            // Adding the path already at the top returns false and changes nothing. Adding 5 moves
            // it to the front and returns true.
            Assert.False(recent.AddTop("/maps/11.dfd"));
            Assert.True(recent.AddTop("/maps/5.dfd"));
            Assert.Equal(new[] { 5, 11, 10, 9, 8, 7, 6, 4, 3, 2 }.Select(i => $"/maps/{i}.dfd"), recent.Files);

            recent.SetValue("LastFolder", "/maps");
            // Setting an existing key replaces its value, and GetValue on an unknown key returns
            // null.
            recent.SetValue("LastFolder", "/maps/new");
            recent.Save();
            RecentFileConfig reloaded = new();
            Assert.Equal(recent.Files, reloaded.Files);
            Assert.Equal("/maps/new", reloaded.GetValue("LastFolder"));
            Assert.Null(reloaded.GetValue("Missing"));
        }
    }
}
