/*
 * Holds the drawer's user-editable settings as one lazily loaded object that is stored as an XML
 * file next to the executable. The first read of Instance deserializes the file once and caches
 * the result. Save writes that same object back, so changes made through the node objects persist
 * only after Save is called. Each node class carries category and display-name attributes for
 * property-grid display, and CustomBooleanConverter shows its boolean fields as 是/否.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Text;

namespace EltaVik.SigmaDrawerUtil
{
    // 首页属性可配置内容
    public class DrawerGlobalConfig
    {
        /// <summary>
        /// Null until the first Instance read. After that it is never reset, so a file changed on
        /// disk is not reread while the process runs.
        /// </summary>
        private static DrawerGlobalConfig _globalConfig = null;
        public static DrawerGlobalConfig Instance 
        { 
            get
            {
                if (_globalConfig == null)
                {
                    _globalConfig = ReadFromFile();                   
                }
                return _globalConfig;
            }
            
        }
        

        /// <summary>
        /// Resolved once from the application's startup folder; ReadFromFile and Save both use this
        /// path.
        /// </summary>
        private static string configFile = Path.Combine(Application.StartupPath, "DrawGlobalConfig.xml");

        /// <summary>
        /// These initializers are the defaults. XmlSerializer constructs the object first and then
        /// assigns only the elements present in the file, so a node or field missing from the XML
        /// keeps its default.
        /// </summary>
        public RangSelectConfig RangSelectNode { get; set; } = new RangSelectConfig();

        public FillConfig FillNode { get; set; } = new FillConfig();

        public MeshColorEditConfig MeshColorEditNode { get; set; } = new MeshColorEditConfig();
        public MeshConfig MeshNode { get; set; } = new MeshConfig();


        // 从XML文件读取配置
        private static DrawerGlobalConfig ReadFromFile()
        {
            // A missing file is not an error: defaults are returned and no file is created.
            if (!File.Exists(configFile))
            {
                // 如果文件不存在，返回默认配置
                return new DrawerGlobalConfig();
            }

            try
            {
                using (StreamReader sr = new StreamReader(configFile, Encoding.Default))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(DrawerGlobalConfig));
                    return (DrawerGlobalConfig)serializer.Deserialize(sr);
                }
            }
            catch (Exception ex)
            {
                // Any read or parse failure, such as malformed XML, stops here after its message
                // is traced. It then falls through to a default instance, so a broken file acts as
                // a reset until the next Save replaces it.
                Trace.WriteLine(ex.Message);
            }
            return new DrawerGlobalConfig();
        }

        // 保存配置到XML文件
        public bool Save()
        {
            // append is false, so the file is replaced, and Encoding.Default matches the encoding
            // ReadFromFile uses. Write errors are not caught and reach the caller, so the true
            // result only marks a completed write.
            using (StreamWriter sr = new StreamWriter(configFile, false, Encoding.Default))
            {
                XmlSerializer s = new XmlSerializer(typeof(DrawerGlobalConfig));
                s.Serialize(sr, this);
            }

            return true;
        }
    }

    public class RangSelectConfig
    {
        [CategoryAttribute("相交面积"),
        DisplayName("面积百分比")]
        public int AreaFactor { get; set; } = 100;
    }
    public class FillConfig
    {
        [CategoryAttribute("相交填充"),
        DisplayName("线段延伸长度")]
        public int IntersectionExtendLength { get; set; } = 5000;
    }
    public class CustomBooleanConverter : BooleanConverter
    {
        /// <summary>
        /// Only bool-to-string is customised: true becomes 是 and false becomes 否. Every other
        /// conversion goes to BooleanConverter.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is bool)
            {
                return (bool)value ? "是" : "否";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Trimmed and lowercased, so input like " True " parses. Strings other than the
                // four known words, and non-string values, fall through to the base converter.
                string strValue = ((string)value).Trim().ToLower();
                if (strValue == "是" || strValue == "true")
                {
                    return true;
                }
                if (strValue == "否" || strValue == "false")
                {
                    return false;
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
    public class MeshConfig
    {
        [CategoryAttribute("抗锯齿设置"),
        DisplayName("是否抗锯齿")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool AntiAliasingEnable { get; set; } = false;
    }
    public class MeshColorEditConfig
    {
        [CategoryAttribute("曲面颜色编辑设置"),
        DisplayName("实时应用"),
        TypeConverter(typeof(CustomBooleanConverter))]
        public bool AutoApplyEnable { get; set; } = false;

        [CategoryAttribute("曲面颜色编辑设置"),
        DisplayName("循环获得颜色"),
        TypeConverter(typeof(CustomBooleanConverter))]
        public bool LoopColorEnable { get; set; } = false;
    }
}
