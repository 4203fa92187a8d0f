/*
 * Drives Form1 through its controls from the test thread, pumping messages by hand so its WinForms
 * timer ticks. Each test checks the countdown label, the length stored under the current user's
 * registry key, and the logoff requests written to a temp log. The constructor and Dispose wipe
 * the key and the log around each test, and Start fakes a fresh process. Pump, Counting and the
 * menu and dialog helpers let a test wait for ticks, read timer1's state, and click through menus
 * and modal dialogs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace koShutdown
{
  // Each test starts Form1 as Program does, with no stored length and an empty logoff log
  // (stubs/shutdown, first on PATH, appends each request to SHUTDOWN_LOG).
  public class Form1Tests : IDisposable
  {
    private const string Key = "Software\\KwikOff";
    private readonly string log = Path.GetTempFileName();
    private Form1 form;

    public Form1Tests()
    {
      // Passing false lets the delete pass silently when the key is absent.
      Registry.CurrentUser.DeleteSubKeyTree(Key, false);
      Environment.SetEnvironmentVariable("SHUTDOWN_LOG", this.log);
    }

    public void Dispose()
    {
      // The null check covers a test that failed before Start ran.
      this.form?.Dispose();
      Registry.CurrentUser.DeleteSubKeyTree(Key, false);
      File.Delete(this.log);
    }

    // A new Form1 as a new process has it: the static lengths back at their start values.
    private Form1 Start(int? stored = null)
    {
      // The value koLO holds the stored length that Form1 reads at start.
      if (stored != null)
        Registry.CurrentUser.CreateSubKey(Key).SetValue("koLO", stored.Value);
      // Static fields outlive Form1 instances in one test process, so a length chosen in one test
      // would otherwise leak into the next.
      foreach (string name in new[] { "dauer", "dauer_neu" })
        typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 60);
      this.form?.Dispose();
      this.form = new Form1();
      this.form.Show();
      return this.form;
    }

    private static bool Pump(Func<bool> until, int ms = 3000)
    {
      // With the 3000 ms default and 20 ms sleeps, this polls about 150 times; the final check
      // lets a late success still count.
      DateTime end = DateTime.Now.AddMilliseconds(ms);
      while (!until() && DateTime.Now < end)
      {
        // The form's Forms.Timer only ticks while messages are dispatched here.
        Application.DoEvents();
        Thread.Sleep(20);
      }
      return until();
    }

    private string Label() => this.form.Controls["label1"].Text;

    private string NextLabel()
    {
      string before = this.Label();
      // A label change marks one tick of the count.
      Assert.True(Pump(() => this.Label() != before), "the count did not tick");
      return this.Label();
    }

    private bool Counting() => ((System.Windows.Forms.Timer) typeof(Form1)
      .GetField("timer1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this.form)).Enabled;

    private string[] Requests(int settleMs)
    {
      // The never-true condition just waits settleMs while ticks run, so a repeated logoff request
      // can reach the file before it is read.
      Pump(() => false, settleMs);
      return File.ReadAllLines(this.log);
    }

    private ToolStripMenuItem Menu(string menu, out ToolStripMenuItem item, string text)
    {
      // Single fails the test if the menu or item text is missing or appears twice.
      var top = (ToolStripMenuItem) this.form.MainMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == menu);
      item = (ToolStripMenuItem) top.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == text);
      return top;
    }

    // Clicks the item with its menu open, as a user does, and closes the menu.
    // Returns what the count did while the menu was open.
    private bool ChooseFromMenu(string menu, string text)
    {
      ToolStripMenuItem top = this.Menu(menu, out ToolStripMenuItem item, text);
      top.ShowDropDown();
      Pump(() => false, 50);
      // The count state is sampled while the drop-down is open.
      bool counting = this.Counting();
      item.PerformClick();
      top.HideDropDown();
      Pump(() => false, 50);
      return counting;
    }

    // Runs a click that may open a modal dialog; a one-shot timer notes the dialog, whether the
    // count runs behind it, and closes it with its OK button.
    private (Form dialog, bool counting) ClickWithDialog(Action click)
    {
      Form dialog = null;
      bool counting = true;
      var timer = new System.Windows.Forms.Timer { Interval = 300 };
      // The click blocks in a modal dialog's message loop, so this tick arrives from inside that
      // loop.
      timer.Tick += (s, e) =>
      {
        timer.Stop();
        // Any open form other than Form1 is taken to be the dialog.
        dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != this.form);
        counting = this.Counting();
        dialog?.AcceptButton.PerformClick();
      };
      timer.Start();
      // If no modal dialog opens, the click returns before 300 ms, the timer stops unfired, and
      // the result is a null dialog with counting still true.
      click();
      timer.Stop();
      timer.Dispose();
      return (dialog, counting);
    }

    [Fact]
    public void StartCountsDownFromTheStoredLengthOrSixty()
    {
      // A stored 90 shows 1 min. 29 sec. after one tick; a stored 1 and no stored value both count
      // from 60.
      this.Start(90);
      Assert.StartsWith("Logoff in 1 min. 2", this.NextLabel());
      this.Start(1);
      Assert.Matches("^Logoff in 5[0-9] sec\\.$", this.NextLabel());
      Registry.CurrentUser.DeleteSubKeyTree(Key);
      this.Start();
      Assert.Matches("^Logoff in 5[0-9] sec\\.$", this.NextLabel());
    }

    [Fact]
    public void CountEndLogsOffOnce()
    {
      this.Start(2);
      // With 2 seconds stored, the request must arrive within 6 s; waiting another 2.5 s then
      // shows exactly one /l line.
      Assert.True(Pump(() => File.ReadAllText(this.log).Length > 0, 6000), "no logoff request");
      Assert.Equal(new[] { "/l" }, this.Requests(2500));
    }

    [Fact]
    public void NowLogsOffOnceAndStopsTheCount()
    {
      this.Start();
      ((Button) this.form.Controls["button2"]).PerformClick();
      Assert.False(this.Counting());
      Assert.Equal(new[] { "/l" }, this.Requests(1500));
    }

    [Fact]
    public void CancelClosesWithoutLogoff()
    {
      this.Start(2);
      ((Button) this.form.Controls["button1"]).PerformClick();
      Assert.True(this.form.IsDisposed);
      // The 3 s wait exceeds the 2 s count, so a count still running would have logged.
      Assert.Empty(this.Requests(3000));
    }

    [Fact]
    public void CountdownMenuStoresTheLengthAndRestartsTheCount()
    {
      this.Start();
      this.NextLabel();
      // The count stands while the menu is open; afterwards it runs from 5, and a fresh Start
      // reads the stored 5.
      Assert.False(this.ChooseFromMenu("Countdown", "5 seconds"));
      Assert.Equal("Logoff in 5 sec.", this.NextLabel());
      this.Start();
      Assert.Equal("Logoff in 4 sec.", this.NextLabel());
    }

    [Fact]
    public void TimerMenuGoesOnFromTheElapsedTicksAndStoresNothing()
    {
      this.Start();
      // The third word holds the seconds left; for example, "Logoff in 57 sec." gives 57.
      int left = int.Parse(this.NextLabel().Split(' ')[2]);
      Assert.False(this.ChooseFromMenu("Timer", "30 minutes"));
      // 1800 s minus the elapsed ticks plus one more: with 57 left, three ticks are used, so the
      // next tick shows 29 min. 56 sec.
      Assert.Equal("Logoff in 29 min. " + (left - 1) + " sec.", this.NextLabel());
      Assert.Null(Registry.CurrentUser.OpenSubKey(Key));
    }

    [Fact]
    public void SaveTimerStoresATimerLengthAndConfirms()
    {
      this.Start();
      // After choosing 15 minutes and saving, a fresh start's first tick shows 14 min. 59 sec.
      this.ChooseFromMenu("Timer", "15 minutes");
      this.Menu("Timer", out ToolStripMenuItem save, "Save timer");
      Assert.IsType<Form4>(this.ClickWithDialog(save.PerformClick).dialog);
      this.Start();
      Assert.StartsWith("Logoff in 14 min. 5", this.NextLabel());
    }

    [Fact]
    public void SaveTimerDoesNothingForSixtySecondsOrLess()
    {
      this.Start();
      this.Menu("Timer", out ToolStripMenuItem save, "Save timer");
      // At the default 60 s, Save timer opens no dialog and creates no key.
      Assert.Null(this.ClickWithDialog(save.PerformClick).dialog);
      Assert.Null(Registry.CurrentUser.OpenSubKey(Key));
    }

    [Fact]
    public void InfoAndHowToShowTheirDialogWhileTheCountStands()
    {
      this.Start();
      var info = this.ClickWithDialog(((Button) this.form.Controls["button3"]).PerformClick);
      Assert.IsType<Form2>(info.dialog);
      // The count stands while each dialog is open and runs again once OK closes it.
      Assert.False(info.counting);
      Assert.True(this.Counting());
      this.Menu("Timer", out ToolStripMenuItem howTo, "How to");
      var help = this.ClickWithDialog(howTo.PerformClick);
      Assert.IsType<Form3>(help.dialog);
      Assert.False(help.counting);
      Assert.True(this.Counting());
    }
  }
}
