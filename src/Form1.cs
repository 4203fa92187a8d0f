/*
 * Counts down in one-second timer ticks and then logs the current Windows user off by starting
 * "shutdown /l". The length lives in the static dauer_neu, which the Countdown and Timer menus
 * overwrite and the tick handler rereads on every tick, while i counts elapsed ticks. Opening
 * either menu pauses the timer and closing it resumes; closing the Countdown menu also restarts
 * the count. A stored length is read from HKCU\Software\KwikOff value koLO at load and written
 * back by schreiben.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace koShutdown
{
  public partial class Form1 : Form
  {
    /// <summary>
    /// Static initializers run in textual order, so dauer and dauer_neu both start at 60.
    /// </summary>
    private static int sek_def = 60;
    private static int dauer = Form1.sek_def;
    private static int dauer_neu = Form1.dauer;
    private Button button1;
    private Timer timer1;
    private ProgressBar progressBar1;
    private IContainer components;
    private Label label1;
    private Label label2;
    private Button button2;
    /// <summary>
    /// Ticks counted since the last restart; it starts at 0 and prg_weiter sets it to -1.
    /// </summary>
    private int i;
    private int sek;
    private static int sekunden;
    private MenuStrip menuStrip1;
    private ToolStripMenuItem dauerToolStripMenuItem;
    private ToolStripMenuItem sekundenToolStripMenuItem;
    private ToolStripMenuItem sekundenToolStripMenuItem1;
    private ToolStripMenuItem sekundenToolStripMenuItem2;
    private ToolStripMenuItem sekundenToolStripMenuItem3;
    private Button button3;
    private ToolStripMenuItem timerToolStripMenuItem;
    private ToolStripMenuItem minutenToolStripMenuItem;
    private ToolStripMenuItem minutenToolStripMenuItem1;
    private ToolStripMenuItem minutenToolStripMenuItem2;
    private ToolStripMenuItem minutenToolStripMenuItem3;
    private ToolStripMenuItem minutenToolStripMenuItem4;
    private ToolStripMenuItem timerSpeichernToolStripMenuItem;
    private ToolStripMenuItem anleitungToolStripMenuItem;
    private ToolStripMenuItem sekundenToolStripMenuItem4;

    /// <summary>
    /// If InitializeComponent throws, the finally block disposes the partly built form before the
    /// exception leaves the constructor.
    /// </summary>
    public Form1()
    {
      bool initialized = false;
      try
      {
        this.InitializeComponent();
        initialized = true;
      }
      finally
      {
        if (!initialized)
          base.Dispose(true);
      }
    }

    private void DisposeComponents()
    {
      if (this.components == null)
        return;
      this.components.Dispose();
    }

    private void InitializeComponent()
    {
      this.components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof (Form1));
      this.button1 = new Button();
      this.timer1 = new Timer(this.components);
      this.progressBar1 = new ProgressBar();
      this.label1 = new Label();
      this.label2 = new Label();
      this.button2 = new Button();
      this.menuStrip1 = new MenuStrip();
      this.dauerToolStripMenuItem = new ToolStripMenuItem();
      this.sekundenToolStripMenuItem = new ToolStripMenuItem();
      this.sekundenToolStripMenuItem1 = new ToolStripMenuItem();
      this.sekundenToolStripMenuItem2 = new ToolStripMenuItem();
      this.sekundenToolStripMenuItem3 = new ToolStripMenuItem();
      this.sekundenToolStripMenuItem4 = new ToolStripMenuItem();
      this.timerToolStripMenuItem = new ToolStripMenuItem();
      this.minutenToolStripMenuItem = new ToolStripMenuItem();
      this.minutenToolStripMenuItem1 = new ToolStripMenuItem();
      this.minutenToolStripMenuItem2 = new ToolStripMenuItem();
      this.minutenToolStripMenuItem3 = new ToolStripMenuItem();
      this.minutenToolStripMenuItem4 = new ToolStripMenuItem();
      this.anleitungToolStripMenuItem = new ToolStripMenuItem();
      this.timerSpeichernToolStripMenuItem = new ToolStripMenuItem();
      this.button3 = new Button();
      this.menuStrip1.SuspendLayout();
      this.SuspendLayout();
      this.button1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
      this.button1.BackColor = Color.DarkRed;
      this.button1.ForeColor = Color.Gainsboro;
      this.button1.Location = new Point(112, 89);
      this.button1.Name = "button1";
      this.button1.Size = new Size(160, 37);
      this.button1.TabIndex = 0;
      this.button1.Text = "Cancel";
      this.button1.UseVisualStyleBackColor = false;
      this.button1.Click += new EventHandler(this.button1_Click);
      this.timer1.Enabled = true;
      this.timer1.Interval = 1000;
      this.timer1.Tick += new EventHandler(this.progressBar1_weiter);
      this.progressBar1.ForeColor = SystemColors.MenuHighlight;
      this.progressBar1.Location = new Point(12, 55);
      this.progressBar1.MarqueeAnimationSpeed = 1;
      this.progressBar1.Maximum = 60;
      this.progressBar1.Name = "progressBar1";
      this.progressBar1.Size = new Size(260, 23);
      this.progressBar1.Step = 1;
      this.progressBar1.TabIndex = 1;
      this.progressBar1.Value = 60;
      this.label1.AutoSize = true;
      this.label1.ForeColor = Color.White;
      this.label1.Location = new Point(12, 33);
      this.label1.MaximumSize = new Size(260, 0);
      this.label1.MinimumSize = new Size(260, 0);
      this.label1.Name = "label1";
      this.label1.Size = new Size(260, 13);
      this.label1.TabIndex = 2;
      this.label1.Text = "Initialise ...";
      this.label1.TextAlign = ContentAlignment.MiddleCenter;
      this.label1.Click += new EventHandler(this.label1_Click);
      this.label2.AutoSize = true;
      this.label2.Font = new Font("Microsoft Sans Serif", 7.25f);
      this.label2.ForeColor = Color.Gray;
      this.label2.Location = new Point(96, 137);
      this.label2.Name = "label2";
      this.label2.Size = new Size(93, 13);
      this.label2.TabIndex = 3;
      this.label2.Text = "KwikOff - koLogoff";
      this.label2.TextAlign = ContentAlignment.MiddleCenter;
      this.label2.Click += new EventHandler(this.label2_Click);
      this.button2.Anchor = AnchorStyles.Left | AnchorStyles.Right;
      this.button2.BackColor = Color.DarkGreen;
      this.button2.ForeColor = Color.Gainsboro;
      this.button2.Location = new Point(12, 89);
      this.button2.Name = "button2";
      this.button2.Size = new Size(98, 37);
      this.button2.TabIndex = 4;
      this.button2.Text = "Now";
      this.button2.UseVisualStyleBackColor = false;
      this.button2.Click += new EventHandler(this.button2_Click);
      this.menuStrip1.BackColor = Color.FromArgb(64, 64, 64);
      this.menuStrip1.Items.AddRange(new ToolStripItem[2]
      {
        this.dauerToolStripMenuItem,
        this.timerToolStripMenuItem
      });
      this.menuStrip1.Location = new Point(0, 0);
      this.menuStrip1.Name = "menuStrip1";
      this.menuStrip1.Size = new Size(284, 24);
      this.menuStrip1.TabIndex = 7;
      this.menuStrip1.Text = "menuStrip1";
      this.menuStrip1.ItemClicked += new ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
      this.dauerToolStripMenuItem.BackColor = Color.FromArgb(64, 64, 64);
      this.dauerToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[5]
      {
        this.sekundenToolStripMenuItem,
        this.sekundenToolStripMenuItem1,
        this.sekundenToolStripMenuItem2,
        this.sekundenToolStripMenuItem3,
        this.sekundenToolStripMenuItem4
      });
      this.dauerToolStripMenuItem.ForeColor = Color.Gray;
      this.dauerToolStripMenuItem.Name = "dauerToolStripMenuItem";
      this.dauerToolStripMenuItem.Size = new Size(82, 20);
      this.dauerToolStripMenuItem.Text = "Countdown";
      this.dauerToolStripMenuItem.ToolTipText = "Countdowndauer";
      this.dauerToolStripMenuItem.DropDownClosed += new EventHandler(this.prg_weiter);
      this.dauerToolStripMenuItem.DropDownOpened += new EventHandler(this.prg_pause);
      this.sekundenToolStripMenuItem.BackColor = Color.FromArgb(224, 224, 224);
      this.sekundenToolStripMenuItem.Name = "sekundenToolStripMenuItem";
      this.sekundenToolStripMenuItem.Size = new Size(132, 22);
      this.sekundenToolStripMenuItem.Text = "1 second";
      this.sekundenToolStripMenuItem.Click += new EventHandler(this.wahl1);
      this.sekundenToolStripMenuItem1.BackColor = Color.FromArgb(224, 224, 224);
      this.sekundenToolStripMenuItem1.Name = "sekundenToolStripMenuItem1";
      this.sekundenToolStripMenuItem1.Size = new Size(132, 22);
      this.sekundenToolStripMenuItem1.Text = "5 seconds";
      this.sekundenToolStripMenuItem1.Click += new EventHandler(this.wahl5);
      this.sekundenToolStripMenuItem2.BackColor = Color.FromArgb(224, 224, 224);
      this.sekundenToolStripMenuItem2.Name = "sekundenToolStripMenuItem2";
      this.sekundenToolStripMenuItem2.Size = new Size(132, 22);
      this.sekundenToolStripMenuItem2.Text = "10 seconds";
      this.sekundenToolStripMenuItem2.Click += new EventHandler(this.wahl10);
      this.sekundenToolStripMenuItem3.BackColor = Color.FromArgb(224, 224, 224);
      this.sekundenToolStripMenuItem3.Name = "sekundenToolStripMenuItem3";
      this.sekundenToolStripMenuItem3.Size = new Size(132, 22);
      this.sekundenToolStripMenuItem3.Text = "30 seconds";
      this.sekundenToolStripMenuItem3.Click += new EventHandler(this.wahl30);
      this.sekundenToolStripMenuItem4.BackColor = Color.FromArgb(224, 224, 224);
      this.sekundenToolStripMenuItem4.Name = "sekundenToolStripMenuItem4";
      this.sekundenToolStripMenuItem4.Size = new Size(132, 22);
      this.sekundenToolStripMenuItem4.Text = "60 seconds";
      this.sekundenToolStripMenuItem4.Click += new EventHandler(this.wahl60);
      this.timerToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[7]
      {
        this.minutenToolStripMenuItem,
        this.minutenToolStripMenuItem1,
        this.minutenToolStripMenuItem2,
        this.minutenToolStripMenuItem3,
        this.minutenToolStripMenuItem4,
        this.anleitungToolStripMenuItem,
        this.timerSpeichernToolStripMenuItem
      });
      this.timerToolStripMenuItem.ForeColor = Color.Gray;
      this.timerToolStripMenuItem.Name = "timerToolStripMenuItem";
      this.timerToolStripMenuItem.Size = new Size(50, 20);
      this.timerToolStripMenuItem.Text = "Timer";
      this.timerToolStripMenuItem.DropDownClosed += new EventHandler(this.prg_weiterT);
      this.timerToolStripMenuItem.DropDownOpened += new EventHandler(this.prg_pause);
      this.minutenToolStripMenuItem.BackColor = Color.FromArgb(224, 224, 224);
      this.minutenToolStripMenuItem.Name = "minutenToolStripMenuItem";
      this.minutenToolStripMenuItem.Size = new Size(152, 22);
      this.minutenToolStripMenuItem.Text = "15 minutes";
      this.minutenToolStripMenuItem.Click += new EventHandler(this.timer15);
      this.minutenToolStripMenuItem1.BackColor = Color.FromArgb(224, 224, 224);
      this.minutenToolStripMenuItem1.Name = "minutenToolStripMenuItem1";
      this.minutenToolStripMenuItem1.Size = new Size(152, 22);
      this.minutenToolStripMenuItem1.Text = "30 minutes";
      this.minutenToolStripMenuItem1.Click += new EventHandler(this.timer30);
      this.minutenToolStripMenuItem2.BackColor = Color.FromArgb(224, 224, 224);
      this.minutenToolStripMenuItem2.Name = "minutenToolStripMenuItem2";
      this.minutenToolStripMenuItem2.Size = new Size(152, 22);
      this.minutenToolStripMenuItem2.Text = "45 minutes";
      this.minutenToolStripMenuItem2.Click += new EventHandler(this.timer45);
      this.minutenToolStripMenuItem3.BackColor = Color.FromArgb(224, 224, 224);
      this.minutenToolStripMenuItem3.Name = "minutenToolStripMenuItem3";
      this.minutenToolStripMenuItem3.Size = new Size(152, 22);
      this.minutenToolStripMenuItem3.Text = "60 minutes";
      this.minutenToolStripMenuItem3.Click += new EventHandler(this.timer60);
      this.minutenToolStripMenuItem4.BackColor = Color.FromArgb(224, 224, 224);
      this.minutenToolStripMenuItem4.Name = "minutenToolStripMenuItem4";
      this.minutenToolStripMenuItem4.Size = new Size(152, 22);
      this.minutenToolStripMenuItem4.Text = "90 minutes";
      this.minutenToolStripMenuItem4.Click += new EventHandler(this.timer90);
      this.anleitungToolStripMenuItem.Name = "anleitungToolStripMenuItem";
      this.anleitungToolStripMenuItem.Size = new Size(152, 22);
      this.anleitungToolStripMenuItem.Text = "How to";
      this.anleitungToolStripMenuItem.Click += new EventHandler(this.anleitung_click);
      this.timerSpeichernToolStripMenuItem.Name = "timerSpeichernToolStripMenuItem";
      this.timerSpeichernToolStripMenuItem.Size = new Size(152, 22);
      this.timerSpeichernToolStripMenuItem.Text = "Save timer";
      this.timerSpeichernToolStripMenuItem.Click += new EventHandler(this.speichern_click);
      this.button3.FlatAppearance.BorderSize = 0;
      this.button3.FlatAppearance.MouseOverBackColor = Color.FromArgb(194, 224, 255);
      this.button3.FlatStyle = FlatStyle.Flat;
      this.button3.ForeColor = Color.Gray;
      this.button3.Location = new Point(193, 0);
      this.button3.Name = "button3";
      this.button3.Size = new Size(91, 23);
      this.button3.TabIndex = 8;
      this.button3.Text = "Updates / Info";
      this.button3.UseVisualStyleBackColor = true;
      this.button3.Click += new EventHandler(this.info_click);
      this.AutoScaleDimensions = new SizeF(6f, 13f);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = Color.FromArgb(64, 64, 64);
      this.ClientSize = new Size(284, 162);
      this.Controls.Add(this.button3);
      this.Controls.Add(this.button2);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.progressBar1);
      this.Controls.Add(this.button1);
      this.Controls.Add(this.menuStrip1);
      this.FormBorderStyle = FormBorderStyle.Fixed3D;
      this.Icon = (Icon) resources.GetObject("$this.Icon");
      this.MainMenuStrip = this.menuStrip1;
      this.MaximizeBox = false;
      this.MaximumSize = new Size(294, 195);
      this.MinimumSize = new Size(294, 195);
      this.Name = "Form1";
      this.StartPosition = FormStartPosition.CenterScreen;
      this.Text = "koLogoff";
      this.TopMost = true;
      this.Load += new EventHandler(this.Form1_Load);
      this.menuStrip1.ResumeLayout(false);
      this.menuStrip1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private void Form1_Load(object sender, EventArgs e)
    {
      this.lesen();
    }

    /// <summary>
    /// Reached both from the Now button and from the tick after the count reaches zero.
    /// </summary>
    private void prg_ende()
    {
      this.progressBar1.Visible = false;
      this.SystemShutdown();
    }

    private void SystemShutdown()
    {
      // The timer stops so that the logoff is requested once.
      this.timer1.Enabled = false;
      Process.Start("shutdown", "/l");
    }

    /// <summary>
    /// A missing koLO value converts to 0, and any stored value of 1 or below, or above 5400, falls
    /// back to 60. When the key itself is absent, only sek is set and dauer_neu keeps its current
    /// value.
    /// </summary>
    private void lesen()
    {
      RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("Software\\KwikOff");
      if (registryKey == null)
      {
        this.sek = Form1.sek_def;
      }
      else
      {
        Form1.sekunden = Convert.ToInt32(registryKey.GetValue("koLO"));
        registryKey.Close();
        this.sek = 1 >= Form1.sekunden || Form1.sekunden > 5400 ? Form1.sek_def : Form1.sekunden;
        Form1.dauer = this.sek;
        Form1.dauer_neu = this.sek;
      }
    }

    /// <summary>
    /// Also makes the chosen length the current dauer; the integer is stored under koLO, the same
    /// name lesen reads.
    /// </summary>
    private void schreiben()
    {
      Form1.dauer = Form1.dauer_neu;
      Registry.CurrentUser.CreateSubKey("Software\\KwikOff").Close();
      RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("Software\\KwikOff");
      registryKey.SetValue("koLO", Form1.dauer);
      registryKey.Close();
    }

    private void button1_Click(object sender, EventArgs e)
    {
      this.Close();
    }

    private void button2_Click(object sender, EventArgs e)
    {
      this.prg_ende();
    }

    /// <summary>
    /// Maximum is reset from dauer_neu on every tick, so a menu change applies at once. With
    /// dauer_neu 90 and i 0, i becomes 1 and 89 remain, shown as 1 min. 29 sec. With 60, ticks show
    /// 59 down to 0 sec. and the 61st tick logs off.
    /// </summary>
    private void progressBar1_weiter(object sender, EventArgs e)
    {
      this.progressBar1.Maximum = Form1.dauer_neu;
      this.progressBar1.Value = Form1.dauer_neu;
      this.progressBar1.Refresh();
      if (this.i <= Form1.dauer_neu - 1)
      {
        this.i = this.i + 1;
        int remaining = Form1.dauer_neu - this.i;
        int minutes = remaining / 60;
        int seconds = remaining - minutes * 60;
        this.label1.Text = "Initialise ...";
        this.progressBar1.Value = Form1.dauer_neu - this.i;
        if (1 > minutes)
        {
          this.label1.Text = "Logoff in " + seconds + " sec.";
        }
        else
        {
          this.label1.Text = "Logoff in " + minutes + " min. " + seconds + " sec.";
        }
        this.progressBar1.Refresh();
        this.progressBar1.Visible = true;
      }
      else
        this.prg_ende();
    }

    private void label1_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Countdown choices are saved at once through schreiben; the restart itself comes from
    /// prg_weiter when the menu closes.
    /// </summary>
    private void wahl1(object sender, EventArgs e)
    {
      Form1.dauer_neu = 1;
      this.schreiben();
    }

    private void wahl5(object sender, EventArgs e)
    {
      Form1.dauer_neu = 5;
      this.schreiben();
    }

    private void wahl10(object sender, EventArgs e)
    {
      Form1.dauer_neu = 10;
      this.schreiben();
    }

    private void wahl30(object sender, EventArgs e)
    {
      Form1.dauer_neu = 30;
      this.schreiben();
    }

    private void wahl60(object sender, EventArgs e)
    {
      Form1.dauer_neu = 60;
      this.schreiben();
    }

    private void menuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
    }

    private void label2_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Timer choices only change dauer_neu and are not saved; i keeps counting, so picking 900
    /// after 20 ticks shows 879 remaining on the next tick.
    /// </summary>
    private void timer15(object sender, EventArgs e)
    {
      Form1.dauer_neu = 900;
    }

    private void timer30(object sender, EventArgs e)
    {
      Form1.dauer_neu = 1800;
    }

    private void timer45(object sender, EventArgs e)
    {
      Form1.dauer_neu = 2700;
    }

    private void timer60(object sender, EventArgs e)
    {
      Form1.dauer_neu = 3600;
    }

    private void timer90(object sender, EventArgs e)
    {
      Form1.dauer_neu = 5400;
    }

    /// <summary>
    /// Shared by both menus' DropDownOpened, so no tick runs while a menu is open.
    /// </summary>
    private void prg_pause(object sender, EventArgs e)
    {
      this.timer1.Enabled = false;
    }

    private void prg_weiter(object sender, EventArgs e)
    {
      // -1 because the tick handler increments before computing the remainder, so the first tick
      // after closing shows the full dauer_neu.
      this.i = -1;
      Form1.dauer = Form1.dauer_neu;
      this.timer1.Enabled = true;
    }

    private void prg_weiterT(object sender, EventArgs e)
    {
      // Resumes without resetting i, unlike prg_weiter.
      this.timer1.Enabled = true;
    }

    private void info_click(object sender, EventArgs e)
    {
      // The timer is stopped while the modal dialog is open and restarted after it returns.
      this.timer1.Enabled = false;
      new Form2().ShowDialog();
      this.timer1.Enabled = true;
    }

    private void speichern_click(object sender, EventArgs e)
    {
      // Only lengths above 60 seconds, such as the Timer menu's, are saved here and followed by
      // Form4 shown modally; others return without any message.
      if (60 >= Form1.dauer_neu)
        return;
      this.schreiben();
      new Form4().ShowDialog();
    }

    private void anleitung_click(object sender, EventArgs e)
    {
      this.timer1.Enabled = false;
      new Form3().ShowDialog();
      this.timer1.Enabled = true;
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
      // Disposing components also disposes timer1, which was created inside that container.
      if (disposing)
      {
        try
        {
          this.DisposeComponents();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
        base.Dispose(false);
    }
  }
}
