/*
 * Scales a Windows Forms layout by a display zoom factor. GetWindowsZoomRatio maps the horizontal
 * DPI of a Graphics to a factor such as 1.25. AutoScaleControl multiplies the position and size of
 * every nested child control by a factor, and ImageBicubicResize draws a bitmap at a scaled size.
 * The three methods are static and share no state; the factor reaches the other two only through
 * their ratio argument.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace EltaVik.SigmaDrawerUtil
{
    /// <summary>
    /// 自动调整窗口大小
    /// </summary>
    public class AutoResizeForm
    {
        /// <summary>
        /// Matches DpiX exactly against the multiples of 24 from 96 to 480 and returns DpiX / 96,
        /// so 144 gives 1.50. Any other value, such as 100 or a fractional DPI, matches no case and
        /// yields 1.
        /// </summary>
        public static float GetWindowsZoomRatio(Graphics graphics)
        {
            float xDpi = graphics.DpiX;
            float zoom = 1f;
            switch (xDpi)
            {
                /// 常用
                case 96:///默认项
                    zoom = 1.00f;
                    break;
                case 120:
                    zoom = 1.25f;
                    break;
                case 144:
                    zoom = 1.50f;
                    break;
                case 168:
                    zoom = 1.75f;
                    break;
                case 192:
                    zoom = 2.00f;
                    break;
                /// 罕见
                case 216:
                    zoom = 2.25f;
                    break;
                case 240:
                    zoom = 2.50f;
                    break;
                case 264:
                    zoom = 2.75f;
                    break;
                case 288:
                    zoom = 3.00f;
                    break;
                case 312:
                    zoom = 3.25f;
                    break;
                case 336:
                    zoom = 3.50f;
                    break;
                case 360:
                    zoom = 3.75f;
                    break;
                case 384:
                    zoom = 4.00f;
                    break;
                case 408:
                    zoom = 4.25f;
                    break;
                case 432:
                    zoom = 4.50f;
                    break;
                case 456:
                    zoom = 4.75f;
                    break;
                case 480:
                    zoom = 5.00f;
                    break;
            }
            return zoom;
        }

        /// <summary>
        /// Sizes are truncated, not rounded: a 33 x 20 image at ratio 1.5 becomes 49 x 30. The
        /// source is only read, and the returned Bitmap is a new object whose disposal is up to the
        /// caller.
        /// </summary>
        public static Image ImageBicubicResize(Image sourceImage, float ratio)
        {
            int width = (int)(sourceImage.Size.Width * ratio );
            int height = (int)(sourceImage.Size.Height * ratio );
            Bitmap result = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.InterpolationMode = InterpolationMode.Bicubic;
                g.DrawImage(sourceImage, 0, 0, width, height);
            }
            return result;
        }

        /// <summary>
        /// 自动窗口大小
        /// </summary>
        /// <param name="ctl">窗口控件</param>
        /// <param name="ratio">缩放系数</param>
        public static void AutoScaleControl(Control ctl, float ratio)
        {

            // Only the children change; ctl keeps its own bounds. Child coordinates are relative
            // to their parent, so each level is scaled by the same ratio on its own. For example,
            // at 1.25 a child at (10, 20) sized 100 x 30 becomes (12, 25) sized 125 x 37.
            foreach (Control c in ctl.Controls)
            {

                c.Bounds = new Rectangle((int)(c.Location.X * ratio), (int)(c.Location.Y * ratio), (int)(c.Width * ratio), (int)(c.Height * ratio));

                if (c.Controls.Count > 0)
                {
                    AutoScaleControl(c, ratio);
                }


                ///==Start解决DataGridView的列伸展问题，改变AutoSizeColumnsMode属性
                if (ctl is DataGridView)/// 迭代代码中，传入的参数模拟值回传，ctl控件的type恒定不变
                {
                    // The test is on ctl, not on c, so this block runs only when the control
                    // passed in is a DataGridView, once per child after that child is scaled.
                    // Columns are first fitted to all their cells. If their summed width is less
                    // than the grid width, Fill stretches them across the grid; otherwise
                    // DisplayedCells sizes them to the visible rows.
                    DataGridView dgv = ctl as DataGridView;
                    Cursor.Current = Cursors.WaitCursor;
                    int w = 0;

                    for (int i = 0; i < dgv.Columns.Count; i++)
                    {
                        dgv.AutoResizeColumn(i, DataGridViewAutoSizeColumnMode.AllCells);
                        w += dgv.Columns[i].Width;
                    }
                    if (w < ctl.Size.Width) dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                    else dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells;
                    Cursor.Current = Cursors.Default;
                }
                ///==End解决DataGridView的列伸展问题
            }

        }
    }
}
