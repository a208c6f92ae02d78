using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SwmAnimation.Tests
{
    public class Form1Tests
    {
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
    }
}
