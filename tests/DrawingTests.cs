/*
 * Checks the drawing helpers on small fixed inputs. The tests cover GradientColors interpolation
 * between Z stops, its XML round trip and CloneFrom, Unit conversions by enum and by int, the DPI
 * zoom ratio and bicubic resize, recursive control scaling, and SlowDownTimer collapsing repeated
 * calls. Ramp builds a gradient from (z, color) pairs, one GradientColorItem per stop in the order
 * given.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using Xunit;

namespace EltaVik.SigmaDrawerUtil.Tests
{
    public class DrawingTests
    {
        static GradientColors Ramp(params (double z, Color color)[] stops)
        {
            GradientColors ramp = new();
            foreach (var (z, color) in stops)
            {
                ramp.Add(new GradientColorItem { Z = z, ColorValue = color });
            }
            return ramp;
        }

        [Fact]
        public void GetColor_BlendsTheStopsAroundZ_AndClampsAtTheEnds()
        {
            GradientColors ramp = Ramp((0, Color.Black), (100, Color.FromArgb(255, 255, 255)), (200, Color.FromArgb(255, 0, 0)));
            // At z=25, a quarter of the way from black at 0 to white at 100, each channel is
            // 255*0.25=63.75, kept as 63. At 150, halfway from white to red, green and blue are
            // 127.5, kept as 127.
            Assert.Equal(Color.FromArgb(63, 63, 63), ramp.GetColor(25));
            Assert.Equal(Color.FromArgb(255, 127, 127), ramp.GetColor(150));
            // Below the first stop the first color applies, and from the last stop upward the last
            // color applies. ToArgb is compared because the named Color.Black does not equal an
            // unnamed color with the same value. An empty ramp gives white.
            Assert.Equal(Color.Black.ToArgb(), ramp.GetColor(-5).ToArgb());
            Assert.Equal(Color.FromArgb(255, 0, 0), ramp.GetColor(200));
            Assert.Equal(Color.FromArgb(255, 0, 0), ramp.GetColor(900));
            Assert.Equal(Color.White, new GradientColors().GetColor(1));
        }

        [Fact]
        public async Task GetColor_FindsThePairOnUnevenStops()
        {
            GradientColors ramp = Ramp((0, Color.Black), (10, Color.Black), (30, Color.FromArgb(0, 0, 200)), (31, Color.White));
            // Runs on a worker with a five-second limit, so a search that never ends fails the
            // test instead of hanging it. Z=25 is three quarters of the way from 10 to 30, so blue
            // is 200*0.75=150.
            Task<Color> color = Task.Run(() => ramp.GetColor(25));
            Assert.Same(color, await Task.WhenAny(color, Task.Delay(5000)));
            Assert.Equal(Color.FromArgb(0, 0, 150), await color);
            // Two stops with equal Z at the start must leave the result unchanged.
            ramp[0].Z = 10;
            Assert.Equal(Color.FromArgb(0, 0, 150), ramp.GetColor(25));
        }

        [Fact]
        public void Ramp_RoundTripsThroughXml_AndCloneFromCopies()
        {
            GradientColors ramp = Ramp((1.5, Color.FromArgb(10, 20, 30, 40)), (8, Color.Blue));
            // The color splits into T, R, G, B with T as alpha. Smooth set to M shows as C=1
            // below, and the default shows as 0.
            ramp[1].Smooth = GradientColorItem.SmoothMode.M;
            XmlSerializer serializer = new(typeof(GradientColors));
            StringWriter xml = new();
            serializer.Serialize(xml, ramp);
            GradientColors loaded = (GradientColors)serializer.Deserialize(new StringReader(xml.ToString()));
            // Z, every channel and the smooth mode survive serialization; 1.5 checks that a
            // fractional Z is kept.
            Assert.Equal(new[] { "1.5:10,20,30,40:1", "8:255,0,0,255:0" }, loaded.ConvertAll(i => $"{i.Z}:{i.T},{i.R},{i.G},{i.B}:{i.C}"));

            GradientColors copy = new() { ZMin = 5 };
            // CloneFrom fills the list with copies of the source items, and ZMin ends as 0, not 5.
            // Cloning from itself must still leave both items.
            copy.CloneFrom(ramp);
            copy.CloneFrom(copy);
            Assert.Equal(2, copy.Count);
            Assert.NotSame(ramp[0], copy[0]);
            Assert.Equal((0.0, ramp[1].ColorValue), (copy.ZMin, copy[1].ColorValue));
        }

        [Fact]
        public void Unit_ConvertsLengthTimeAndAngleUnits_ByEnumAndInt()
        {
            // Lengths convert to millimetres or metres, with an optional count as multiplier. Time
            // maps at 100 ms per cm, so 1 ms is 0.1 mm and 2 s is 200 mm. Radians and unknown int
            // codes give 1.
            Unit unit = new();
            Assert.Equal(1000000.0, unit.Millimetres(Unit.EType.UNIT_KM));
            Assert.Equal(304.8, unit.Millimetres((int)Unit.EType.UNIT_FOOT));
            // 3 feet is 914.4 mm, or 0.9144 m, compared to ten decimal places to allow for
            // floating-point rounding.
            Assert.Equal(0.9144, unit.Meter(3, Unit.EType.UNIT_FOOT), 10);
            Assert.Equal(1852.0, unit.Meter(Unit.EType.UNIT_SEA_MILE));
            Assert.Equal(0.1, unit.Millimetres(Unit.EType.UNIT_MS));
            Assert.Equal(200.0, unit.Millimetres(2, Unit.EType.UNIT_SECOND));
            Assert.Equal(711.2, unit.Millimetres(Unit.EType.UNIT_RUSSIAN_UNIT_OF_LENGTH));
            Assert.Equal(100.0, unit.GetMillisecondPerCM());
            Assert.Equal(1.0, unit.Millimetres(Unit.EType.UNIT_RADIAN));
            Assert.Equal(1.0, unit.Millimetres(99));
        }

        [Fact]
        public void ZoomRatio_FollowsTheDpi_AndResizeScalesTheImage()
        {
            using Bitmap bitmap = new(33, 33);
            bitmap.SetResolution(144, 144);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                // 144 DPI over the standard 96 gives 1.5. The 100 DPI case expects exactly 1.
                Assert.Equal(1.5f, AutoResizeForm.GetWindowsZoomRatio(graphics));
            }
            bitmap.SetResolution(100, 100);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                Assert.Equal(1f, AutoResizeForm.GetWindowsZoomRatio(graphics));
            }
            using Image resized = AutoResizeForm.ImageBicubicResize(bitmap, 1.25f);
            // 33 pixels scaled by 1.25 is 41.25, which ends as 41 on each side.
            Assert.Equal(new Size(41, 41), resized.Size);
        }

        [Fact]
        public void AutoScaleControl_ScalesNestedControls_AndFillsANarrowGrid()
        {
            using Form form = new() { ClientSize = new Size(800, 600) };
            Panel panel = new() { Bounds = new Rectangle(10, 10, 300, 200) };
            Button button = new() { Bounds = new Rectangle(5, 6, 40, 20) };
            DataGridView grid = new() { Bounds = new Rectangle(0, 300, 300, 100), AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None };
            grid.Columns.Add("A", "A");
            panel.Controls.Add(button);
            form.Controls.AddRange(new Control[] { panel, grid });
            form.Show();

            // Every bound scales by the factor, including controls nested in containers, and
            // fractions are dropped. The button's x of 5 gives 7.5 and ends as 7.
            AutoResizeForm.AutoScaleControl(form, 1.5f);
            Assert.Equal(new Rectangle(15, 15, 450, 300), panel.Bounds);
            Assert.Equal(new Rectangle(7, 9, 60, 30), button.Bounds);
            Assert.Equal(new Rectangle(0, 450, 450, 150), grid.Bounds);
            // The grid's single column does not span its width, and scaling switches it to Fill
            // column sizing.
            Assert.Equal(DataGridViewAutoSizeColumnsMode.Fill, grid.AutoSizeColumnsMode);
        }

        [Fact]
        public void SlowDownTimer_RunsOnlyTheLastAction_OnceOnTheUiThread()
        {
            using Form form = new();
            form.Show();
            using SlowDownTimer timer = new(200);
            string ran = "";
            int uiThread = Thread.CurrentThread.ManagedThreadId, actionThread = -1;
            for (int i = 0; i < 3; i++)
            {
                int n = i;
                // Each Invoke within the 200 ms delay replaces the pending action. Only the last
                // one, n=2, runs, once, on the form's thread.
                timer.Invoke(form, () => { ran += n; actionThread = Thread.CurrentThread.ManagedThreadId; });
            }
            DateTime end = DateTime.Now.AddMilliseconds(1000);
            while (DateTime.Now < end)
            {
                // Pumping messages lets the call marshalled to the form run on this thread;
                // without DoEvents it would never be processed here.
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.Equal("2", ran);
            Assert.Equal(uiThread, actionThread);
        }
    }
}
