/*
 * Tests Form1 through its controls and its z, j and swim fields: its starting state, the animate
 * button, timed playback of the readings file, and scroll-bar drawing. Readings go to
 * c:/temp/diff.dat before the button is clicked. The timer and scroll handlers are fired by
 * reflection, so each test steps playback one tick at a time without waiting.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace SwmAnimation.Tests
{
    // One class, so the tests that share c:/temp/diff.dat never run side by side.
    public class Form1Tests
    {
        // With MONO_IOMAP=all the program's c:\temp\diff.dat is this path under the working folder.
        const string Readings = "c:/temp/diff.dat";

        /// <summary>
        /// Line n of the file holds reading(n), for n from 1 to count. The folder is created first
        /// because WriteAllLines needs it to exist.
        /// </summary>
        static void WriteReadings(Func<int, float> reading, int count = 500)
        {
            Directory.CreateDirectory("c:/temp");
            File.WriteAllLines(Readings, Enumerable.Range(1, count).Select(n => reading(n).ToString()));
        }

        /// <summary>
        /// The Timer's protected OnTick raises Tick, so each call runs one playback step without
        /// waiting the 30 ms interval.
        /// </summary>
        static void Tick(Form1 form) =>
            typeof(Timer).GetMethod("OnTick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(form.Timer1, new object[] { EventArgs.Empty });

        /// <summary>
        /// Raises Scroll with ThumbPosition at the bar's current Value, so the form's handler runs
        /// with the value set beforehand.
        /// </summary>
        static void Scroll(ScrollBar bar) =>
            typeof(ScrollBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(bar, new object[] { new ScrollEventArgs(ScrollEventType.ThumbPosition, bar.Value) });

        [Fact]
        public void StartShowsTheWindowWithItsControlsAndTheTimerOff()
        {
            using (var form = new Form1())
            {
                form.Show();
                Assert.Equal("Form1", form.Text);
                Assert.Equal("animate", form.Button1.Text);
                Assert.Contains(form.PictureBox1, form.Controls.Cast<Control>());
                Assert.Contains(form.Label2, form.Controls.Cast<Control>());
                Assert.Contains(form.Label3, form.Controls.Cast<Control>());
                Assert.False(form.HScrollBar1.Visible);
                Assert.False(form.VScrollBar1.Visible);
                Assert.Equal(30, form.Timer1.Interval);
                Assert.False(form.Timer1.Enabled);
            }
        }

        [Fact]
        public void AnimateLoadsTheTwelveFramesGrowsThePictureAndStartsTheTimer()
        {
            using (var form = new Form1())
            {
                form.Show();
                // The picture is hidden first, so the check below proves the click itself shows
                // it.
                form.PictureBox1.Visible = false;
                form.Button1.PerformClick();
                // Indices 1 to 12 of z must hold twelve different non-null images; a repeated or
                // missing frame lowers the count.
                Assert.Equal(12, form.z.Skip(1).Take(12).Distinct().Count(frame => frame != null));
                Assert.Equal(new Size(800, 400), form.PictureBox1.Size);
                Assert.True(form.PictureBox1.Visible);
                Assert.Equal(5, form.j);
                Assert.True(form.Timer1.Enabled);
            }
        }

        [Fact]
        public void PlayBackShowsTheFrameOfEachOddReadingAndRereadsTheFileNextRun()
        {
            // Reading 7 gives frame 5, 9 one past 12, 11 frame 0, held to 1, 13 frame 5 again,
            // and 15 is over 120; the rest give Int(50) / 16, rounded to frame 3.
            var cases = new float[501];
            // The array has 501 slots so that reading n sits at index n.
            for (int n = 1; n <= 500; n++) cases[n] = 50;
            cases[7] = 20; cases[9] = -200; cases[11] = 100; cases[13] = 20; cases[15] = 150;
            WriteReadings(n => cases[n]);
            using (var form = new Form1())
            {
                form.Show();
                form.Button1.PerformClick();
                // Each tuple is the reading number shown in Label3, the value shown in Label2, and
                // the index in z of the expected image. Ticks step through the odd readings from
                // 7, and 150 shows as 120.
                foreach (var (reading, shown, frame) in new[] { (7, " 20", 5), (9, "-200", 12), (11, " 100", 1), (13, " 20", 5), (15, " 120", 1), (17, " 50", 3) })
                {
                    Tick(form);
                    Assert.Equal(" " + reading, form.Label3.Text);
                    Assert.Equal(shown, form.Label2.Text);
                    Assert.Same(form.z[frame], form.PictureBox1.Image);
                }
                while (form.Timer1.Enabled) Tick(form);
                Assert.Equal(" 495", form.Label3.Text);
                Assert.False(form.PictureBox1.Visible);
                Assert.Equal(5, form.j);
                Assert.Equal(0, form.swim);

                // Refilling the file with 60 shows that the next run reads it again instead of
                // reusing the first readings.
                WriteReadings(n => 60);
                form.Button1.PerformClick();
                Tick(form);
                Assert.Equal(" 60", form.Label2.Text);
            }
        }

        [Fact]
        public void PlayBackWithoutAFullReadingsFileRetriesUntilTheFullFileIsThere()
        {
            // With no file, ticks leave j and swim unchanged instead of failing.
            File.Delete(Readings);
            using (var form = new Form1())
            {
                form.Show();
                form.Button1.PerformClick();
                Tick(form);
                Tick(form);
                Assert.Equal(5, form.j);
                Assert.Equal(0, form.swim);

                // A short file fails the read, but is closed, so the full file opens next tick.
                WriteReadings(n => n, 3);
                // Reflection wraps the handler's exception from the three-line file in a
                // TargetInvocationException.
                Assert.Throws<TargetInvocationException>(() => Tick(form));
                Assert.Equal(0, form.swim);

                // With all 500 lines present, one tick starts playback: Label2 shows 7, because
                // each reading equals its line number.
                WriteReadings(n => n);
                Tick(form);
                Assert.Equal(1, form.swim);
                Assert.Equal(" 7", form.Label2.Text);
            }
        }

        [Fact]
        public void EitherScrollBarDrawsThePictureOffsetByBothBars()
        {
            // Blue, with a red square at (10, 20): drawn offset by the bars' (10, 20), red lands at
            // the picture box's top-left corner.
            var picture = new Bitmap(100, 100);
            // Red covers x 10 to 19 and y 20 to 29, so point (5, 5) is blue unshifted and red when
            // shifted by (10, 20).
            using (var g = Graphics.FromImage(picture))
            {
                g.Clear(Color.Blue);
                g.FillRectangle(Brushes.Red, 10, 20, 10, 10);
            }
            using (var form = new Form1())
            {
                form.Show();
                form.PictureBox1.Image = picture;
                form.HScrollBar1.Value = 10;
                form.VScrollBar1.Value = 20;
                foreach (var bar in new ScrollBar[] { form.HScrollBar1, form.VScrollBar1 })
                {
                    // Refresh with DoEvents repaints the picture plainly, undoing the previous
                    // bar's drawing.
                    form.PictureBox1.Refresh();
                    Application.DoEvents();
                    Assert.Equal(Color.Blue.ToArgb(), ScreenPixel(form.PictureBox1, 5, 5).ToArgb());
                    // After one bar's handler, screen point (5, 5) shows image point (15, 25),
                    // inside the red square, so that handler applied both offsets.
                    Scroll(bar);
                    Assert.Equal(Color.Red.ToArgb(), ScreenPixel(form.PictureBox1, 5, 5).ToArgb());
                }
            }
        }

        /// <summary>
        /// Reads the colour actually on screen, so the form must be shown and uncovered. This also
        /// catches drawing done outside the Image.
        /// </summary>
        static Color ScreenPixel(Control control, int x, int y)
        {
            using (var shot = new Bitmap(1, 1))
            {
                using (var g = Graphics.FromImage(shot))
                {
                    g.CopyFromScreen(control.PointToScreen(new Point(x, y)), Point.Empty, new Size(1, 1));
                }
                return shot.GetPixel(0, 0);
            }
        }
    }
}
