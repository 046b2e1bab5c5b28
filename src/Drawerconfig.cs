/*
 * Keeps the application settings as one shared DrawerConfig holding named ConfigNode groups of
 * CustomProperty items, persisted as XML, alongside INI helpers over the Windows profile API. The
 * first read of Instance builds the object and tries to load the XML file; if that fails, it adds
 * built-in defaults, writes them out and wires the items. Wiring rebuilds each item's type and
 * converter and routes its PropertyChanged through Prop_PropertyChanged to ConfigChangedEvent with
 * the node name. Changing a value does not save; Save rewrites the whole file.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Serialization;

namespace EltaVik.SigmaDrawerUtil
{
    public class DrawerConfig
    {
        /// <summary>
        /// Read only by the constructor, so setting it matters only before the first Instance read
        /// or a Clone. An empty value falls back to the application base directory.
        /// </summary>
        private static string s_startupPath = string.Empty;
        public static string StartupPath
        {
            get => s_startupPath;
            set => s_startupPath = value;
        }

        public static string ConfigFile { get; set; }
       

        [XmlElement("ConfigNodes")]
        public List<ConfigNode> ConfigNodes { get; set; } = new List<ConfigNode>();

        [XmlIgnore]
        public string FileName;
        /// <summary>
        /// Derives two paths from the startup folder. FileName is the INI file used by the
        /// profile-string methods; configFile is the XML file used by Save and Open and is also
        /// published in the static ConfigFile. No file is touched here.
        /// </summary>
        private DrawerConfig()
        {
            string startupPath = StartupPath;
            if (string.IsNullOrEmpty(startupPath)) startupPath = AppDomain.CurrentDomain.BaseDirectory;
            string iniPath = startupPath + "\\Sigma.config";
            FileInfo iniFile = new(iniPath);
            FileName = iniFile.FullName;
            string configPath = System.IO.Path.Combine(startupPath, "KevConfig.xml");
            configFile = configPath;
            DrawerConfig.ConfigFile = configPath;
        }

        static DrawerConfig instance;
        public static DrawerConfig Instance
        {


            // On a failed Open, the defaults are added with ConfigItems.Add, not AddItem, so
            // ItemOrder stays as given: 0 unless stated, as with GridSet's 0, 1 and 2. Save runs
            // before SetDefaultEditor. If Save throws, instance is already assigned, and later
            // reads return it without editors or change handlers.
            get
            {
                if (instance == null)
                {
                    instance = new DrawerConfig();



                    if (!instance.Open())
                    {
                        ConfigNode node0 = new ConfigNode("RecentFiles", "最近打开的文件", false);
                        node0.ConfigItems.Add(new CustomProperty("FileNumbers", null, "记录数量", 8, typeof(int), "记录数量", false));
                        node0.ConfigItems.Add(new CustomProperty("FileName", null, "上次打开的文件", @"c:\temp\某地区射层层深度构造图.dfd", typeof(string), null, false));

                        ConfigNode node1 = new ConfigNode("Theme", "界面主题", false);
                        node1.ConfigItems.Add(new CustomProperty("Version", null, "主题名称", "WeifenLuo.WinFormsUI.Docking.VS2013LightTheme", typeof(string), null, true));

                        ConfigNode node2 = new ConfigNode("Display", "显示", true);
                        node2.ConfigItems.Add(new CustomProperty("ZoomMode", null, "缩放模式", 1, typeof(int)));
                        node2.ConfigItems.Add(new CustomProperty("Precision", null, "保留小数", -1, typeof(int)));

                        ConfigNode node3 = new ConfigNode("GridSet", "绘图网格", true);
                        node3.ConfigItems.Add(new CustomProperty("ShowGrid", null, "显示网格", false, typeof(bool), "是否显示网格", true, false, 0));
                        node3.ConfigItems.Add(new CustomProperty("X", null, "X", 0.5, typeof(double), "X方向间距", true, false, 1));
                        node3.ConfigItems.Add(new CustomProperty("Y", null, "Y", 0.5, typeof(double), "Y方向间距", true, false, 2));

                        ConfigNode node4 = new ConfigNode("Extension", "区域充填", true);
                        node4.ConfigItems.Add(new CustomProperty("Length", null, "延伸长度", 100d, typeof(double)));


                        ConfigNode node5 = new ConfigNode("MeshDisplay", "曲面网格", true);
                        node5.ConfigItems.Add(new CustomProperty("SmoothTeeth", null, "消除锯齿", false, typeof(bool)));
                        node5.ConfigItems.Add(new CustomProperty("LoopColor", null, "循环颜色", false, typeof(bool)));

                        ConfigNode node6 = new ConfigNode("SelectRange", "选择范围", true);
                        node6.ConfigItems.Add(new CustomProperty("Extension", null, "相交面积百分比", 100d, typeof(double)));


                        ConfigNode node7 = new ConfigNode("AreaTrade", "面积计算", true);
                        node7.ConfigItems.Add(new CustomProperty("CaculateMethod", null, "面积权衡方式", 0, typeof(int)));

                        ConfigNode node8 = new ConfigNode("Debug", "调试", true);
                        node8.ConfigItems.Add(new CustomProperty("Enable", null, "启用", false, typeof(bool)));

                        instance.ConfigNodes.AddRange(new ConfigNode[] { node0, node1, node2, node3, node4, node5, node6, node7, node8 });



                        instance.Save();

                        instance.SetDefaultEditor(instance.ConfigNodes);
                    }

                }


                return instance;
            }

            // Assigning replaces the shared object outright; assigning null makes the next read
            // rebuild and reload it.
            set => instance = value;
        }
        /// <summary>
        /// 增加配置节点
        /// </summary>
        /// <param name="newNode"></param>
        public void AddNode(ConfigNode newNode)
        {
            ConfigNodes.Add(newNode);
        }

        /// <summary>
        /// This is a public delegate field rather than an event, so assigning it with = drops
        /// handlers added earlier. It is invoked with the changed item and its node name.
        /// </summary>
        public ConfigChangedEventHandler ConfigChangedEvent;

        /// <summary>
        /// 根据名称查找配置项
        /// </summary>
        /// <param name="configName"></param>
        /// <returns></returns>
        public CustomProperty FindConfigValue(string configName)
        {
              // Searches every node in list order and returns the first item whose Name matches,
              // whichever node holds it. Names are compared case-sensitively, and an item with a
              // null Name throws. The query is lazy, so Any and ElementAt each run it again.
              var props = from node in ConfigNodes let pro = node.ConfigItems.FirstOrDefault(it => it.Name.Equals(configName)) where pro != null select pro;

            if (props.Any())
            {
                return props.ElementAt(0);
            }
            return null;
        }

        /// <summary>
        /// Unlike the overload above, the node name must match as well. The stored object is
        /// unboxed with a direct cast, so the type must match exactly: FileNumbers holds the int 8,
        /// which reads fine as int but throws InvalidCastException when read as double.
        /// </summary>
        public T FindConfigValue<T>(string nodeName, string configName, T defaultValue)
        {
            var node = ConfigNodes.FirstOrDefault(it => it.Name.Equals(nodeName));


            if (node == null)
            {
                return defaultValue;
            }
            var item = node.ConfigItems.FirstOrDefault(it => it.Name.Equals(configName));
            if (item == null)
            {
                return defaultValue;
            }
            return (T)item.Value;
        }


        /// <summary>
        /// Returns false and writes to the console when the node or the item is missing. Setting
        /// Value fires the change chain up to ConfigChangedEvent but neither saves nor updates
        /// PropertyType, so storing another type changes what FindConfigValue&lt;T&gt; can cast to.
        /// </summary>
        public bool SetConfigValue<T>(string nodeName, string configName, T value)
        {

            var node = ConfigNodes.FirstOrDefault(it => it.Name == nodeName);
            var item = node?.ConfigItems.FirstOrDefault(it => it.Name == configName);
            if (item == null)
            {
                Console.WriteLine($"未找到配置项: {nodeName}/{configName}");
                return false;
            }

            item.Value = value;
            return true;

        }


        /// <summary>
        /// 保存函数
        /// </summary>
        public void Save()
        {
            // The file is rewritten in full each time. Mapping the empty prefix to the empty
            // namespace keeps the serializer from adding its default namespace declarations to the
            // root. The root is the List<ConfigNode> itself, the same type Open reads.
            string filePath = this.configFile;
            if (!File.Exists(filePath))
            {
                File.Create(filePath).Close();
            }

            using (StreamWriter writer = new StreamWriter(filePath))
            {
                XmlSerializer seria = new XmlSerializer(typeof(List<ConfigNode>)); //序列化 
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();   //不需要前缀声明
                namespaces.Add(string.Empty, string.Empty);
                seria.Serialize(writer, ConfigNodes, namespaces);
            }
        }
        /// <summary>
        /// 如果Kevconfig.xml打开失败，则重新创建文件
        /// </summary>
        /// <returns></returns>
        public bool Open()
        {
            // Returns false for a missing file, a parse error, or any exception from
            // SetDefaultEditor, such as an item whose Value came back null. Instance treats all
            // three alike and writes the defaults over the file.
            string filePath = this.configFile;
            System.Diagnostics.Trace.WriteLine(filePath);
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return false;
            }
            try
            {
                using (StreamReader reader = new StreamReader(filePath))
                {
                    XmlSerializer seria = new XmlSerializer(typeof(List<ConfigNode>)); //用于导出的 
                    // Kept only once the editors are set up, so a failed load leaves the current
                    // list, to which Instance then adds the defaults, as it was.
                    List<ConfigNode> nodes = seria.Deserialize(reader) as List<ConfigNode>;
                    this.SetDefaultEditor(nodes);
                    this.ConfigNodes = nodes;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 深复制
        /// </summary>
        /// <returns></returns>
        public DrawerConfig Clone()
        {
            // The copy gets fresh paths from the current StartupPath and clones of every node and
            // item. It gets no SetDefaultEditor call and no ConfigChangedEvent handlers, so its
            // items report changes to no one.
            DrawerConfig another = new DrawerConfig();
            foreach (ConfigNode node in this.ConfigNodes)
            {
                another.ConfigNodes.Add(node.Clone());
            }

            return another;
        }

        /// <summary>
        /// Must run after every load, because PropertyType, Converter and ParentName are not
        /// serialized. PropertyType comes from the runtime type of Value, so a null Value throws.
        /// ZoomMode and CaculateMethod get two-entry combo converters, other bool items get a
        /// Boolean converter, and every other item gets none.
        /// </summary>
        private void SetDefaultEditor(List<ConfigNode> nodes)
        {
            for (int i = 0; i < nodes.Count; i++)
            {

                for (int ii = 0; ii < nodes[i].ConfigItems.Count; ii++)
                {

                    CustomProperty item = nodes[i].ConfigItems[ii];
                    item.PropertyType = item.Value.GetType();

                    //下拉框类型修改

                    if (item.Name.Equals("ZoomMode"))
                    {
                        item.Converter = new StringComboItemConvert("左上,居中");
                    }
                    else if (item.Name.Equals("CaculateMethod"))
                    {
                        item.Converter = new StringComboItemConvert("积分方式,等值线区域");
                    }

                    else if (item.PropertyType == typeof(bool))
                    {
                        item.Converter = new CustomBooleanConverter();
                    }


                    else
                    {
                        item.Converter = null;

                    }

                    item.ParentName = nodes[i].Name;
                    // Removing the handler before adding it keeps one subscription per item when
                    // the same items are wired more than once.
                    item.PropertyChanged -= this.Prop_PropertyChanged;
                    item.PropertyChanged += this.Prop_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Only PropertyChangedEventArgsEx is forwarded; CustomProperty always sends that type,
        /// with the node name that SetDefaultEditor stored.
        /// </summary>
        private void Prop_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChangedEventArgsEx args = e as PropertyChangedEventArgsEx;
            if (args != null)
            {
                this.ConfigChangedEvent?.Invoke(sender as CustomProperty, args.ParentName);
            }
        }



        private string configFile;

        /// <summary>
        /// No CharSet is given, so strings are marshaled as ANSI; the readers take raw bytes and
        /// decode them with Encoding.GetEncoding(0).
        /// </summary>
        [DllImport("kernel32")]
        private static extern bool WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, Byte[] retVal, int size, string filePath);

        public void WriteString(string section, string ident, string value)
        {
            if (!WritePrivateProfileString(section, ident, value, this.FileName))
            {
                throw (new ApplicationException("写Ini文件出错"));
            }
        }

        public string ReadString(string section, string ident, string @default)
        {
            Byte[] buffer = new Byte[65535];
            // The return value is the number of bytes copied, without the terminator, so only
            // those bytes are decoded.
            int cnt = GetPrivateProfileString(section, ident, @default, buffer, buffer.GetUpperBound(0), FileName);
            string result = System.Text.Encoding.GetEncoding(0).GetString(buffer, 0, cnt);
            return result.Trim();

        }

        public void WriteInteger(string section, string ident, int value)
        {
            WriteString(section, ident, value.ToString());
        }

        /// <summary>
        /// Writes the text True or False.
        /// </summary>
        public void WriteBool(string section, string ident, bool value)
        {
            WriteString(section, ident, Convert.ToString(value));
        }

        /// <summary>
        /// A null key asks for every key name in the section, returned as a run of zero-terminated
        /// strings. This buffer is 16384 bytes, smaller than the 65535 used elsewhere.
        /// </summary>
        public void ReadSection(string section, StringCollection idents)
        {
            Byte[] buffer = new Byte[16384];
            int bufLen = GetPrivateProfileString(section, null, null, buffer, buffer.GetUpperBound(0), FileName);
            //对Section进行解析 
            GetStringsFromBuffer(buffer, bufLen, idents);
        }
        /// <summary>
        /// Splits on zero bytes and skips empty runs: the bytes 'a', 0, 'b', 0 with bufLen 4 yield
        /// "a" and "b". The collection is cleared first, so a length of 0 leaves it empty.
        /// </summary>
        private void GetStringsFromBuffer(Byte[] buffer, int bufLen, StringCollection strings)
        {
            strings.Clear();
            if (bufLen != 0)
            {
                int start = 0;
                for (int i = 0; i < bufLen; i++)
                {
                    if ((buffer[i] == 0) && ((i - start) > 0))
                    {
                        String s = System.Text.Encoding.GetEncoding(0).GetString(buffer, start, i - start);
                        strings.Add(s);
                        start = i + 1;
                    }
                }
            }
        }


        /// <summary>
        /// A null section asks for the names of all sections in the file.
        /// </summary>
        public void ReadSections(StringCollection sectionList)
        {
            Byte[] buffer = new Byte[65535];
            int bufLen = GetPrivateProfileString(null, null, null, buffer, buffer.GetUpperBound(0),
                FileName);
            GetStringsFromBuffer(buffer, bufLen, sectionList);
        }

        /// <summary>
        /// A null key removes the whole section with its keys; a failure throws.
        /// </summary>
        public void EraseSection(string section)
        {
            if (!WritePrivateProfileString(section, null, null, FileName))
            {
                throw (new ApplicationException("无法清除Ini文件中的Section"));
            }
        }

        /// <summary>
        /// A null value removes the key. The result is not checked, so a missing key goes
        /// unreported.
        /// </summary>
        public void DeleteKey(string section, string ident)
        {
            WritePrivateProfileString(section, ident, null, FileName);
        }

        /// <summary>
        /// Passing null for all three arguments makes the profile API flush its cached copy of the
        /// file to disk.
        /// </summary>
        public void UpdateFile()
        {
            WritePrivateProfileString(null, null, null, FileName);
        }

        /// <summary>
        /// Reads every key name of the section and compares exactly, so this test is case-sensitive
        /// although profile key lookups are not.
        /// </summary>
        public bool ValueExists(string section, string ident)
        {
            StringCollection idents = new StringCollection();
            ReadSection(section, idents);
            return idents.IndexOf(ident) > -1;
        }
    }
}
