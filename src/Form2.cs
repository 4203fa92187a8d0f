/*
 * Shows a fixed dark dialog with the product name and version, closed by OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace koShutdown
{
  public class Form2 : Form
  {
    private Label label1;
    private Button button1;

    public Form2()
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
      this.label1.Size = new Size(260, 40);
      this.label1.TabIndex = 0;
      this.label1.Text = Application.ProductName + "\nVersion " + Application.ProductVersion;
      this.label1.TextAlign = ContentAlignment.MiddleCenter;
      this.button1.BackColor = Color.DarkGreen;
      this.button1.DialogResult = DialogResult.OK;
      this.button1.ForeColor = Color.Gainsboro;
      this.button1.Location = new Point(102, 62);
      this.button1.Name = "button1";
      this.button1.Size = new Size(80, 30);
      this.button1.TabIndex = 1;
      this.button1.Text = "OK";
      this.button1.UseVisualStyleBackColor = false;
      this.AcceptButton = this.button1;
      this.BackColor = Color.FromArgb(64, 64, 64);
      this.ClientSize = new Size(284, 104);
      this.Controls.Add(this.button1);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "Form2";
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "Updates / Info";
      this.ResumeLayout(false);
    }
  }
}
