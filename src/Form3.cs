/*
 * Shows a fixed dialog explaining the countdown, Now, Cancel and both menus; OK closes it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace koShutdown
{
  public class Form3 : Form
  {
    private Label label1;
    private Button button1;

    public Form3()
    {
      this.InitializeComponent();
    }

    private void InitializeComponent()
    {
      this.label1 = new Label();
      this.button1 = new Button();
      this.SuspendLayout();
      this.label1.ForeColor = Color.White;
      this.label1.Location = new Point(12, 12);
      this.label1.Name = "label1";
      this.label1.Size = new Size(300, 170);
      this.label1.TabIndex = 0;
      this.label1.Text = "The window counts down and then logs you off.\n\n"
        + "\"Now\" logs you off at once. \"Cancel\" closes the window without logging off.\n\n"
        + "The Countdown menu picks 1 to 60 seconds, kept for the next start, and starts the count again.\n\n"
        + "The Timer menu picks 15 to 90 minutes for this run. Timer -> \"Save timer\" keeps that length for the next start.";
      this.button1.BackColor = Color.DarkGreen;
      this.button1.DialogResult = DialogResult.OK;
      this.button1.ForeColor = Color.Gainsboro;
      this.button1.Location = new Point(122, 192);
      this.button1.Name = "button1";
      this.button1.Size = new Size(80, 30);
      this.button1.TabIndex = 1;
      this.button1.Text = "OK";
      this.button1.UseVisualStyleBackColor = false;
      this.AcceptButton = this.button1;
      this.BackColor = Color.FromArgb(64, 64, 64);
      this.ClientSize = new Size(324, 234);
      this.Controls.Add(this.button1);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "Form3";
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "How to";
      this.ResumeLayout(false);
    }
  }
}
