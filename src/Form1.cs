/*
 * Plays a frame animation in a Windows Forms window, driven by a list of numbers read from a file.
 * Clicking the button loads twelve bitmaps into z, enlarges the picture box and starts a 30 ms
 * timer. On the first tick of a run the timer reads 500 values into D, capping each at 120. Every
 * tick then steps j by two, maps D[j] to a frame number k from 1 to 12, and shows that frame. When
 * j reaches 495 the box is hidden and j and swim are reset, so the next click replays from the
 * start and rereads the file.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace SwmAnimation
{
    public class Form1 : Form
    {
        public Form1()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        /// <summary>
        /// components owns Timer1, because the timer is built with it, so disposing components also
        /// releases the timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public Image x;
        /// <summary>
        /// Button1_Click fills slots 1 to 12 only; slot 0 and slots 13 to 20 stay null.
        /// </summary>
        public Image[] z = new Image[21];
        /// <summary>
        /// j is the read position in D. Each run starts it at 5, and each tick adds two.
        /// </summary>
        public int j = 0;
        public int k = 0;
        /// <summary>
        /// prevk starts at 0 and k is clamped to at least 1, so the first tick of a run always
        /// assigns an image.
        /// </summary>
        public int prevk = 0;
        public int misseddiff = 0;
        /// <summary>
        /// i is the line counter while D is being filled from the file.
        /// </summary>
        public int i;
        /// <summary>
        /// D has 501 slots so that index 500 is valid. Slot 0 is never filled.
        /// </summary>
        public float[] D = new float[501];
        /// <summary>
        /// swim is 0 while D still has to be loaded for this run and 1 once it has been loaded. A
        /// failed file open leaves it at 0.
        /// </summary>
        public int swim = 0;
        public float factor = 25;

        private IContainer components;

        [AccessedThroughProperty("PictureBox1")]
        private PictureBox _PictureBox1;

        /// <summary>
        /// The setter moves the Click handler from the old control to the new one. Because
        /// InitializeComponent assigns through this property, the handler gets hooked up.
        /// </summary>
        internal virtual PictureBox PictureBox1
        {
            get { return this._PictureBox1; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (this._PictureBox1 != null)
                {
                    this._PictureBox1.Click -= new EventHandler(PictureBox1_Click);
                }
                this._PictureBox1 = value;
                if (this._PictureBox1 != null)
                {
                    this._PictureBox1.Click += new EventHandler(PictureBox1_Click);
                }
            }
        }

        [AccessedThroughProperty("Label1")]
        private Label _Label1;

        internal virtual Label Label1
        {
            get { return this._Label1; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._Label1 = value;
            }
        }

        [AccessedThroughProperty("HScrollBar1")]
        private HScrollBar _HScrollBar1;

        /// <summary>
        /// As with PictureBox1, assigning the control here attaches HScrollBar1_Scroll to it.
        /// </summary>
        internal virtual HScrollBar HScrollBar1
        {
            get { return this._HScrollBar1; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (this._HScrollBar1 != null)
                {
                    this._HScrollBar1.Scroll -= new ScrollEventHandler(HScrollBar1_Scroll);
                }
                this._HScrollBar1 = value;
                if (this._HScrollBar1 != null)
                {
                    this._HScrollBar1.Scroll += new ScrollEventHandler(HScrollBar1_Scroll);
                }
            }
        }

        [AccessedThroughProperty("VScrollBar1")]
        private VScrollBar _VScrollBar1;

        internal virtual VScrollBar VScrollBar1
        {
            get { return this._VScrollBar1; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (this._VScrollBar1 != null)
                {
                    this._VScrollBar1.Scroll -= new ScrollEventHandler(VScrollBar1_Scroll);
                }
                this._VScrollBar1 = value;
                if (this._VScrollBar1 != null)
                {
                    this._VScrollBar1.Scroll += new ScrollEventHandler(VScrollBar1_Scroll);
                }
            }
        }

        [AccessedThroughProperty("Button1")]
        private Button _Button1;

        internal virtual Button Button1
        {
            get { return this._Button1; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (this._Button1 != null)
                {
                    this._Button1.Click -= new EventHandler(Button1_Click);
                }
                this._Button1 = value;
                if (this._Button1 != null)
                {
                    this._Button1.Click += new EventHandler(Button1_Click);
                }
            }
        }

        [AccessedThroughProperty("OpenFileDialog1")]
        private OpenFileDialog _OpenFileDialog1;

        internal virtual OpenFileDialog OpenFileDialog1
        {
            get { return this._OpenFileDialog1; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._OpenFileDialog1 = value;
            }
        }

        [AccessedThroughProperty("Timer1")]
        private Timer _Timer1;

        /// <summary>
        /// Assigning the timer here attaches Timer1_Tick, so the animation runs only through ticks
        /// of whatever timer is set here.
        /// </summary>
        internal virtual Timer Timer1
        {
            get { return this._Timer1; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (this._Timer1 != null)
                {
                    this._Timer1.Tick -= new EventHandler(Timer1_Tick);
                }
                this._Timer1 = value;
                if (this._Timer1 != null)
                {
                    this._Timer1.Tick += new EventHandler(Timer1_Tick);
                }
            }
        }

        [AccessedThroughProperty("Label2")]
        private Label _Label2;

        internal virtual Label Label2
        {
            get { return this._Label2; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._Label2 = value;
            }
        }

        [AccessedThroughProperty("Label3")]
        private Label _Label3;

        internal virtual Label Label3
        {
            get { return this._Label3; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._Label3 = value;
            }
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment, which is why Main carries STAThread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.Run(new Form1());
        }

        /// <summary>
        /// Both scroll bars start hidden, and Label1 is sized to 1×1. Timer1 is created on
        /// components with a 30 ms interval but stays disabled until Button1_Click enables it.
        /// </summary>
        [DebuggerStepThrough]
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            PictureBox1 = new PictureBox();
            Label1 = new Label();
            HScrollBar1 = new HScrollBar();
            VScrollBar1 = new VScrollBar();
            Button1 = new Button();
            OpenFileDialog1 = new OpenFileDialog();
            Timer1 = new Timer(components);
            Label2 = new Label();
            Label3 = new Label();
            SuspendLayout();
            // 
            // PictureBox1
            //
            PictureBox1.Location = new Point(5, 5);
            PictureBox1.Name = "PictureBox1";
            PictureBox1.Size = new Size(168, 144);
            PictureBox1.TabIndex = 0;
            PictureBox1.TabStop = false;
            // 
            // Label1
            // 
            Label1.Font = new Font("Microsoft Sans Serif", 24F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Label1.Location = new Point(0, 0);
            Label1.Name = "Label1";
            Label1.Size = new Size(1, 1);
            Label1.TabIndex = 1;
            // 
            // HScrollBar1
            // 
            HScrollBar1.Location = new Point(64, 200);
            HScrollBar1.Name = "HScrollBar1";
            HScrollBar1.Size = new Size(168, 16);
            HScrollBar1.TabIndex = 2;
            HScrollBar1.Visible = false;
            // 
            // VScrollBar1
            // 
            VScrollBar1.Location = new Point(216, 72);
            VScrollBar1.Name = "VScrollBar1";
            VScrollBar1.Size = new Size(16, 128);
            VScrollBar1.TabIndex = 3;
            VScrollBar1.Visible = false;
            // 
            // Button1
            // 
            Button1.Location = new Point(32, 325);
            Button1.Name = "Button1";
            Button1.TabIndex = 4;
            Button1.Text = "animate";
            // 
            // Timer1
            // 
            Timer1.Interval = 30;
            // 
            // Label2
            // 
            Label2.Location = new Point(488, 304);
            Label2.Name = "Label2";
            Label2.Size = new Size(56, 23);
            Label2.TabIndex = 5;
            // 
            // Label3
            // 
            Label3.Location = new Point(376, 304);
            Label3.Name = "Label3";
            Label3.Size = new Size(56, 23);
            Label3.TabIndex = 6;
            Label3.Text = "Label3";
            // 
            // Form1
            // 
            AutoScaleBaseSize = new Size(5, 13);
            ClientSize = new Size(425, 375);
            Controls.Add(Label3);
            Controls.Add(Label2);
            Controls.Add(Button1);
            Controls.Add(VScrollBar1);
            Controls.Add(HScrollBar1);
            Controls.Add(Label1);
            Controls.Add(PictureBox1);
            Name = "Form1";
            Text = "Form1";
            ResumeLayout(false);
        }

        /// <summary>
        /// Loads swim/ssswmy1.bmp through swim/ssswmy12.bmp, relative to the working directory.
        /// Conversion.Str puts a leading space before a positive number, and LTrim removes it. If
        /// any file is missing, Image.FromFile throws before the timer is enabled.
        /// </summary>
        private void Button1_Click(object sender, EventArgs e)
        {
            j = 1;
            do
            {
                z[j] = Image.FromFile("swim/ssswmy" + Strings.LTrim(Conversion.Str(j)) + ".bmp");
                j = checked(j + 1);
            }
            while (j <= 12);
            PictureBox1.Height = 400;
            PictureBox1.Width = 800;
            // The first tick adds two before reading, so the first value used is D[7].
            j = 5;
            k = 0;
            swim = 0;
            PictureBox1.Visible = true;
            Timer1.Enabled = true;
        }

        /// <summary>
        /// Copies a region of the current image at 1:1 scale, shifted by the scroll bar values. The
        /// drawing goes straight to a CreateGraphics surface, so the next repaint of the box
        /// replaces it. An image must already be set, because DrawImage rejects null.
        /// </summary>
        private void HScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            Graphics graphics = PictureBox1.CreateGraphics();
            checked
            {
                Rectangle destination = new Rectangle(0, 0, PictureBox1.Width - HScrollBar1.Height, PictureBox1.Height - VScrollBar1.Width);
                Rectangle source = new Rectangle(HScrollBar1.Value, VScrollBar1.Value, PictureBox1.Width - HScrollBar1.Height, PictureBox1.Height - VScrollBar1.Width);
                graphics.DrawImage(PictureBox1.Image, destination, source, GraphicsUnit.Pixel);
            }
        }

        /// <summary>
        /// Does the same redraw as the horizontal handler, so either bar refreshes the view with
        /// both offsets.
        /// </summary>
        private void VScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            Graphics graphics = PictureBox1.CreateGraphics();
            checked
            {
                Rectangle destination = new Rectangle(0, 0, PictureBox1.Width - HScrollBar1.Height, PictureBox1.Height - VScrollBar1.Width);
                Rectangle source = new Rectangle(HScrollBar1.Value, VScrollBar1.Value, PictureBox1.Width - HScrollBar1.Height, PictureBox1.Height - VScrollBar1.Width);
                graphics.DrawImage(PictureBox1.Image, destination, source, GraphicsUnit.Pixel);
            }
        }

        private void PictureBox1_Click(object sender, EventArgs e)
        {
        }

        private void Label2_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Each tick advances the animation by one step. A full run goes from j = 7 to j = 495,
        /// which is 245 ticks, or about 7.35 seconds at 30 ms.
        /// </summary>
        private void Timer1_Tick(object sender, EventArgs e)
        {
            if (swim == 0)
            {
                try
                {
                    // On failure the handler returns before j changes and swim stays 0, so every
                    // later tick tries to open the file again.
                    FileSystem.FileOpen(1, "c:\\temp\\diff.dat", OpenMode.Input);
                }
                catch (Exception)
                {
                    return;
                }
                // D is indexed from 1 to 500; slot 0 is never filled. The file must hold at least
                // 500 lines or LineInput fails mid-read; the file number is closed all the same.
                i = 1;
                try
                {
                    do
                    {
                        D[i] = Conversions.ToSingle(FileSystem.LineInput(1));
                        // With the mapping below, a capped value of 120 gives Int(-20)/16 = -1.25,
                        // which rounds to -1 and is then clamped to frame 1.
                        if (D[i] > 120f)
                        {
                            D[i] = 120f;
                        }
                        i = checked(i + 1);
                    }
                    while (i <= 500);
                }
                finally
                {
                    FileSystem.FileClose(1);
                }
                // Setting swim here stops the file from being reread on later ticks of the same
                // run.
                swim = 1;
            }
            j = checked(j + 2);

            if (j > 500)
            {
                Debugger.Break();
            }
            Label3.Text = Conversion.Str(j);
            // Conversion.Int rounds down, and Math.Round uses banker's rounding. For D = 4.5:
            // Int(95.5) = 95, 95/16 = 5.9375, so k = 6. For D = 20: 80/16 = 5, so k = 5. For D =
            // -100: 200/16 = 12.5, which rounds to 12.
            k = checked((int)Math.Round(Conversion.Int(-1f * D[j] + 100f) / 16f));
            Label2.Text = Conversion.Str(D[j]);
            if (k > 12)
            {
                k = 12;
            }
            if (k < 1)
            {
                k = 1;
            }
            // The image is reassigned only when the frame changes, so ticks whose values map to
            // the same frame leave the picture as it is.
            if (k != prevk)
            {
                PictureBox1.Image = z[k];
                prevk = k;
            }
            // Since j starts at 5 and steps by two, it lands exactly on 495. At that point the run
            // ends: with swim set back to 0, the next click rereads the file and starts again at
            // D[7]. The frames already loaded in z are kept.
            if (j >= 495)
            {
                PictureBox1.Visible = false;
                Timer1.Enabled = false;
                j = 5;
                swim = 0;
            }
        }
    }
}
