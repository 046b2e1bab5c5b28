/*
 * Tests the shared DrawerConfig through its public members. They cover the default node tree
 * written to KevConfig.xml on first use, lookups and changes by node and item name, the change
 * event and reloading from file. They also cover the property-grid rows built from a node's items,
 * the choice and yes/no converters, the ini-style string store, and ConfigNode item numbering and
 * cloning. Each config test starts with FreshConfig, which points StartupPath at a new temporary
 * folder and clears Instance. Instance and StartupPath are static, so the assembly attribute turns
 * off parallel test runs.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EltaVik.SigmaDrawerUtil.Tests
{
    public class DrawerConfigTests
    {
        /// <summary>
        /// The shared instance as a program gets it on first start in a new folder.
        /// </summary>
        internal static DrawerConfig FreshConfig()
        {
            // A new random folder holds no config file yet, so the following Instance read takes
            // the first-start path and writes the defaults.
            DrawerConfig.StartupPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // Clearing the static instance makes the next read build a new config from
            // StartupPath; without this, tests would share one config.
            DrawerConfig.Instance = null;
            return DrawerConfig.Instance;
        }

        [Fact]
        public void Instance_WritesDefaults_AndAChangeSurvivesSaveAndOpen()
        {
            DrawerConfig config = FreshConfig();
            Assert.True(File.Exists(Path.Combine(DrawerConfig.StartupPath, "KevConfig.xml")));
            Assert.Equal(9, config.ConfigNodes.Count);

            string changed = null;
            // The handler receives the changed item and its node name, and records both to check
            // which item raised the event.
            config.ConfigChangedEvent += (property, node) => changed = node + "/" + property.Name;
            // SetConfigValue returns true only when both names exist. It raises ConfigChangedEvent
            // before it returns, so changed is already set on the next line.
            Assert.True(config.SetConfigValue("GridSet", "X", 2.5));
            Assert.Equal("GridSet/X", changed);
            config.Save();

            // Calling Open on a clone rereads the saved file without touching the shared instance,
            // so the assert shows that the value went through disk.
            DrawerConfig reloaded = config.Clone();
            Assert.True(reloaded.Open());
            Assert.Equal(2.5, reloaded.FindConfigValue("GridSet", "X", 0d));
            // An item that was never changed still reads its default after the round trip; the
            // third argument is used only when the lookup fails.
            Assert.Equal(1, reloaded.FindConfigValue("Display", "ZoomMode", -1));
        }

        [Fact]
        public void Lookups_FindTheFirstItemAcrossNodes_AndRefuseUnknownNames()
        {
            DrawerConfig config = FreshConfig();
            // The single-name lookup searches all nodes and returns the first matching item, whose
            // ParentName names the node that holds it. An unknown name gives null rather than an
            // exception.
            Assert.Equal("SelectRange", config.FindConfigValue("Extension").ParentName);
            Assert.Null(config.FindConfigValue("Missing"));
            // The typed lookup returns the given fallback when either the node or the item is
            // unknown. SetConfigValue reports the same misses as false.
            Assert.Equal(7, config.FindConfigValue("Nowhere", "X", 7));
            Assert.Equal(7, config.FindConfigValue("GridSet", "Missing", 7));
            Assert.False(config.SetConfigValue("Nowhere", "X", 1.0));
            Assert.False(config.SetConfigValue("GridSet", "Missing", 1.0));
        }

        [Fact]
        public void Instance_ReplacesAnUnreadableFileWithDefaults()
        {
            FreshConfig();
            // Overwrites the file with broken XML. Reading Instance again must fall back to the
            // nine default nodes and leave a readable file, which the Open call checks.
            File.WriteAllText(DrawerConfig.ConfigFile, "<not xml");
            DrawerConfig.Instance = null;
            Assert.Equal(9, DrawerConfig.Instance.ConfigNodes.Count);
            Assert.True(DrawerConfig.Instance.Clone().Open());
        }

        [Fact]
        public void DisplayNodeInPropertyGrid_ShowsRowsByCaption_AndEditingRaisesConfigChanged()
        {
            DrawerConfig config = FreshConfig();
            CustomProperties items = config.ConfigNodes.First(n => n.Name == "Display").ConfigItems;
            using PropertyGrid grid = new() { SelectedObject = items };
            // Only browsable rows are requested. The rows come out in item order and are named by
            // caption, not by item name.
            PropertyDescriptorCollection rows = TypeDescriptor.GetProperties(grid.SelectedObject, new Attribute[] { BrowsableAttribute.Yes });
            Assert.Equal(new[] { "缩放模式", "保留小数" }, rows.Cast<PropertyDescriptor>().Select(r => r.DisplayName));
            Assert.Equal(typeof(int), rows["保留小数"].PropertyType);

            string changedNode = null;
            config.ConfigChangedEvent += (property, node) => changedNode = node;
            // Writing through the row descriptor sets the item's value, and that alone raises the
            // config's change event with the node name.
            rows["保留小数"].SetValue(items, 3);
            Assert.Equal(3, config.FindConfigValue("Display", "Precision", -1));
            Assert.Equal("Display", changedNode);
            Assert.Equal(3, rows["保留小数"].GetValue(items));

            // Even with no attribute filter, the RecentFiles node gives no grid rows.
            Assert.Empty(TypeDescriptor.GetProperties(config.ConfigNodes.First(n => n.Name == "RecentFiles").ConfigItems, null));
        }

        [Fact]
        public void Row_CarriesCategoryDescriptionReadOnlyAndTheTypesConverter_AndHidesUnbrowsableItems()
        {
            // Depth passes true as both its seventh and eighth arguments and comes out read-only.
            // Hidden passes false as its seventh, and the single-row assert shows that this keeps
            // it out even with no attribute filter.
            CustomProperties items = new()
            {
                new CustomProperty("Depth", "绘图", "深度", 1.5, typeof(double), "等值线深度", true, true),
                new CustomProperty("Hidden", null, "隐藏", 1, typeof(int), null, false),
            };
            PropertyDescriptor row = Assert.Single(TypeDescriptor.GetProperties(items, null).Cast<PropertyDescriptor>());
            Assert.Equal(("深度", "绘图", "等值线深度", true), (row.DisplayName, row.Category, row.Description, row.IsReadOnly));
            // The item has no converter of its own, so the row falls back to the default converter
            // of double.
            Assert.IsType<DoubleConverter>(row.Converter);
        }

        [Fact]
        public void ChoiceLists_ShowTheTextsAndKeepTheIntIndex()
        {
            DrawerConfig config = FreshConfig();
            TypeConverter zoom = TypeDescriptor.GetProperties(config.ConfigNodes.First(n => n.Name == "Display").ConfigItems, null)["缩放模式"].Converter;
            // Maps index 1 to the second text and parses the first text to 0. The standard values
            // are the int keys, compared here through ConvertToString in list order.
            Assert.Equal("居中", zoom.ConvertToString(1));
            Assert.Equal(0, zoom.ConvertFromString("左上"));
            Assert.True(zoom.GetStandardValuesSupported() && zoom.GetStandardValuesExclusive());
            Assert.Equal(new[] { "左上", "居中" }, zoom.GetStandardValues().Cast<object>().Select(zoom.ConvertToString));

            // The single-name lookup returns the item itself, and its Converter maps the method
            // choices the same way. An unlisted text throws NotSupportedException from the base
            // converter.
            TypeConverter method = config.FindConfigValue("CaculateMethod").Converter;
            Assert.Equal("等值线区域", method.ConvertToString(1));
            Assert.Equal(0, method.ConvertFromString("积分方式"));
            Assert.Throws<NotSupportedException>(() => method.ConvertFromString("其他"));
        }

        [Fact]
        public void YesNo_ShowsAndParsesChineseAndEnglish()
        {
            // ShowGrid uses CustomBooleanConverter. It writes the Chinese yes and no texts and
            // parses them, and it also parses English true and false regardless of case and
            // surrounding spaces. Any other text throws FormatException.
            TypeConverter converter = FreshConfig().FindConfigValue("ShowGrid").Converter;
            Assert.IsType<CustomBooleanConverter>(converter);
            Assert.Equal("是", converter.ConvertToString(true));
            Assert.Equal("否", converter.ConvertToString(false));
            Assert.Equal(false, converter.ConvertFromString("否"));
            Assert.Equal(true, converter.ConvertFromString(" TRUE "));
            Assert.Throws<FormatException>(() => converter.ConvertFromString("maybe"));
        }

        [Fact]
        public void IniFile_WritesReadsListsAndDeletes()
        {
            DrawerConfig config = FreshConfig();
            // Section and key names match regardless of case: "view" writes into View and "title"
            // finds Title, while listings keep the first-written spelling.
            config.WriteString("View", "Title", "等值线图");
            config.WriteInteger("View", "Width", 640);
            config.WriteBool("view", "Grid", true);
            config.WriteString("Print", "Paper", "A4");
            config.UpdateFile();
            Assert.Equal("等值线图", config.ReadString("View", "title", ""));
            Assert.Equal("640", config.ReadString("View", "Width", ""));
            // The typed writers store text, so 640 reads back as "640" and true as "True". A
            // missing key returns the supplied default.
            Assert.Equal("True", config.ReadString("View", "Grid", ""));
            Assert.Equal("none", config.ReadString("View", "Missing", "none"));

            StringCollection names = new();
            // ReadSection lists the key names in write order. ReadSections reuses the same
            // collection and the assert expects only section names, so the collection's old
            // contents are replaced, not appended to.
            config.ReadSection("View", names);
            Assert.Equal(new[] { "Title", "Width", "Grid" }, names.Cast<string>());
            config.ReadSections(names);
            Assert.Equal(new[] { "View", "Print" }, names.Cast<string>());

            Assert.True(config.ValueExists("View", "Width"));
            config.DeleteKey("View", "Width");
            Assert.False(config.ValueExists("View", "Width"));
            // EraseSection drops View with all its keys, leaving Print as the only section.
            config.EraseSection("View");
            config.ReadSections(names);
            Assert.Equal(new[] { "Print" }, names.Cast<string>());
        }

        [Fact]
        public void ConfigNode_AddItemNumbersUnorderedItems_AndCloneCopiesThem()
        {
            ConfigNode node = new("GridSet", "绘图网格", true);
            // An item added without an order gets its index in the node as ItemOrder, and an
            // explicit order is kept: A gets 0, B keeps 7 and C gets 2.
            node.AddItem(new CustomProperty("A", null, "A", 1, typeof(int)));
            node.AddItem(new CustomProperty("B", null, "B", 2, typeof(int), itemOrder: 7));
            node.AddItem(new CustomProperty("C", null, "C", 3, typeof(int)));
            Assert.Equal(new[] { 0, 7, 2 }, node.ConfigItems.Select(it => it.ItemOrder));

            // Clone copies the name, caption, display flag and item values into new item objects,
            // so the copy shares no item with the source.
            ConfigNode copy = node.Clone();
            Assert.Equal(("GridSet", "绘图网格", true), (copy.Name, copy.Caption, copy.Display));
            Assert.Equal(new object[] { 1, 2, 3 }, copy.ConfigItems.Select(it => it.Value));
            Assert.DoesNotContain(copy.ConfigItems, it => node.ConfigItems.Contains(it));
        }
    }
}
