/*
 * Exercises the flow-correction view through the same Program calls the start uses:
 * ReadDispenseSystem loads a private copy of the controller file, an optional edit changes that
 * data, and CreateView builds the view over it. The tests read the view's private controls by
 * reflection and drive them as a user would, by tapping labels and pressing buttons. They then
 * check label texts, visibility and the global corrections written back into the dispense system.
 * One test also runs WatchController, so that an edit of the file on disk reaches the open view.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Processes.Dispense;
using DRAVEVIO.Robotics.Processes.Dispense.GlobalVariables;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;
using Button = DRAVEVIO.Robotics.Tps.Windows.Forms.Button;

namespace FlowCorrection.Tests
{
  /// <summary>
  /// What the view does, on a copy of stubs/controller.xml, with the view made as the start makes it.
  /// The view registers itself in a static field, so each test disposes the view it made.
  /// </summary>
  public class FlowCorrectionViewTests : IDisposable
  {
    /// <summary>
    /// GetTempFileName already creates an empty file with a unique name, and xUnit builds a new
    /// instance per test, so each test works on its own file.
    /// </summary>
    private readonly string _controllerFile = Path.GetTempFileName();
    private DispenseSystem _dispenseSystem;
    private DispenseViewFlowCorrection _view;
    private EditFlowCorrectionPanel _panel;

    public FlowCorrectionViewTests()
    {
      // The overwrite flag is needed because the temp file already exists.
      File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "controller.xml"), _controllerFile, true);
    }

    public void Dispose()
    {
      if (_view != null)
      {
        _view.Dispose();
      }
      File.Delete(_controllerFile);
    }

    #region helpers

    /// <summary>
    /// The edit runs after reading and before the view is made, so the view starts from the edited
    /// data instead of seeing a later change.
    /// </summary>
    private void Open(Action<DispenseSystem> edit = null)
    {
      _dispenseSystem = Program.ReadDispenseSystem(_controllerFile);
      if (edit != null)
      {
        edit(_dispenseSystem);
      }
      _view = Program.CreateView(_dispenseSystem);
      _view.Show();
      _panel = Field<EditFlowCorrectionPanel>(_view, "_editFlowCorrectionPanel");
    }

    /// <summary>
    /// Reads a private instance field by name; a wrong name makes GetField return null and the call
    /// fails instead of returning a default.
    /// </summary>
    private static T Field<T>(object owner, string name)
    {
      return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    private TpsLabel Label(string name)
    {
      return Field<TpsLabel>(_panel, name);
    }

    /// <summary>
    /// Labels have no PerformClick, so the protected OnClick is invoked to raise Click just as a
    /// tap would.
    /// </summary>
    private void Tap(string label)
    {
      typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Label(label), new object[] { EventArgs.Empty });
    }

    /// <summary>
    /// PerformClick raises Click only when the button can be selected, so pressing a disabled
    /// button changes nothing.
    /// </summary>
    private void Press(string button)
    {
      Field<Button>(_panel, button).PerformClick();
    }

    #endregion

    #region behaviour

    [Fact]
    public void OpeningShowsTheSelectedEquipmentsCorrections()
    {
      Open();

      Assert.Equal("Flow correction", _view.Text);
      Assert.Equal("Close", _view.Menu.MenuItems[0].Text);
      // The controller file is not in dry mode.
      Assert.False(Field<PictureBox>(_view, "_picDPdrymode").Visible);
      Assert.Equal("Tap a global value to change it", Label("_lblInstructions").Text);
      Assert.Equal("Bead gun", Label("_lblEquipmentCaption").Text);
      Assert.Equal("Base", Label("_lblFlow1Caption").Text);
      Assert.Equal("Hardener", Label("_lblFlow2Caption").Text);
      // The total is the product of both percentages: 95 * 120 / 100 = 114.
      Assert.Equal("95 %", Label("_lblFlow1EquipmentValue").Text);
      Assert.Equal("120 %", Label("_lblFlow1GlobalValue").Text);
      Assert.Equal("114 %", Label("_lblFlow1TotalValue").Text);
      // CurrentCorrF2 is empty in the file, which counts as 100 %.
      Assert.Equal("100 %", Label("_lblFlow2EquipmentValue").Text);
      Assert.Equal("100 %", Label("_lblFlow2TotalValue").Text);
      Assert.True(Label("_lblFlow2TotalValue").Visible);
    }

    [Fact]
    public void TappingAGlobalValueChoosesItAndTappingItAgainClearsIt()
    {
      Open();
      Button addFive = Field<Button>(_panel, "_btnAddFive");

      Tap("_lblFlow1GlobalValue");
      Assert.True(addFive.Enabled);
      Tap("_lblFlow2GlobalValue");
      // The chosen value's border turns black and the other turns back to white, so only one
      // global value is chosen at a time.
      Assert.Equal(System.Drawing.Color.White, Field<Panel>(_panel, "_pnlFlow1Border").BackColor);
      Assert.Equal(System.Drawing.Color.Black, Field<Panel>(_panel, "_pnlFlow2Border").BackColor);
      Tap("_lblFlow2GlobalValue");
      Assert.False(addFive.Enabled);
    }

    [Fact]
    public void SteppingChangesTheChosenGlobalValueAndItsTotal()
    {
      Open();

      Tap("_lblFlow2GlobalValue");
      Press("_btnAddFive");
      Press("_btnSubtractOne");

      // GlobalFl2Corr starts at 100, as the first test's 100 % total shows: 100 + 5 - 1 = 104, and
      // with an equipment value of 100 % the total is also 104.
      Assert.Equal(104, _dispenseSystem.GlobalState.GlobalFl2Corr);
      Assert.Equal(120, _dispenseSystem.GlobalState.GlobalFl1Corr);
      Assert.Equal("104 %", Label("_lblFlow2GlobalValue").Text);
      Assert.Equal("104 %", Label("_lblFlow2TotalValue").Text);
    }

    [Fact]
    public void HundredSetsTheChosenGlobalValueBack()
    {
      Open();

      Tap("_lblFlow1GlobalValue");
      Press("_btnSetHundred");

      Assert.Equal(100, _dispenseSystem.GlobalState.GlobalFl1Corr);
      // Back at 100 the global factor is neutral, so the total equals the equipment's 95 %.
      Assert.Equal("95 %", Label("_lblFlow1TotalValue").Text);
    }

    [Theory]
    [InlineData(false, CtrlOperatingMode.Manual, false)]
    [InlineData(true, CtrlOperatingMode.Auto, false)]
    [InlineData(true, CtrlOperatingMode.Manual, true)]
    public void EditingIsLockedUnlessOnInManualModeAndIdle(bool flowCorrection, CtrlOperatingMode mode, bool executing)
    {
      Open(ds =>
      {
        ds.FlowCorrectionState = flowCorrection;
        ds.GlobalState.OperatingMode = mode;
        ds.GlobalState.IsExecuting = executing;
      });

      Assert.Equal("Flow correction is deactivated", Label("_lblInstructions").Text);
      Assert.False(Label("_lblFlow1GlobalValue").Enabled);
      Assert.False(Label("_lblFlow2GlobalValue").Enabled);
      Assert.Equal(BorderStyle.None, Label("_lblFlow1GlobalValue").BorderStyle);
    }

    [Fact]
    public void WithNoEquipmentTheInstructionsSaySoAndTheFlowsAreHidden()
    {
      Open(ds => ds.SelectedDispensingTask.CurrentEq = "");

      Assert.Equal("No equipment selected", Label("_lblInstructions").Text);
      Assert.False(Label("_lblFlow1GlobalValue").Visible);
      Assert.False(Label("_lblFlow2Caption").Visible);
    }

    [Fact]
    public void ControllerFileChangesReachTheOpenView()
    {
      Open();
      Tap("_lblFlow1GlobalValue");
      using (FileSystemWatcher watcher = Program.WatchController(_controllerFile, _dispenseSystem, _view))
      {
        // Turning the operating mode from Manual to Auto in the XML is enough to lock editing.
        File.WriteAllText(_controllerFile, File.ReadAllText(_controllerFile).Replace(">Manual<", ">Auto<"));

        Stopwatch waited = Stopwatch.StartNew();
        // The watcher's events are marshalled onto the view's thread, so the loop pumps messages
        // until the handler has run, giving up after 10 seconds.
        while (Label("_lblInstructions").Text != "Flow correction is deactivated" && waited.ElapsedMilliseconds < 10000)
        {
          Application.DoEvents();
        }
      }

      Assert.Equal("Flow correction is deactivated", Label("_lblInstructions").Text);
      Assert.False(Label("_lblFlow1GlobalValue").Enabled);
      // The value chosen before the lock is cleared, so it can no longer be stepped.
      Assert.False(Field<Button>(_panel, "_btnAddFive").Enabled);
      Assert.Equal(CtrlOperatingMode.Auto, _dispenseSystem.GlobalState.OperatingMode);
    }

    [Fact]
    public void CloseDisposesTheViewAndANewOneCanOpen()
    {
      Open();
      // A second view opened meanwhile is whole, and disposing it keeps the first one's equipment.
      DispenseViewFlowCorrection second = Program.CreateView(_dispenseSystem);
      Assert.Equal("Flow correction", second.Text);
      second.Dispose();
      Assert.NotNull(DispenseViewFlowCorrection.SelectedEquipment);

      // The first menu item is the close action; closing a form shown without a dialog disposes
      // it.
      _view.Menu.MenuItems[0].PerformClick();

      Assert.True(_view.IsDisposed);
      Assert.Null(DispenseViewFlowCorrection.SelectedEquipment);
      Open();
      Assert.Equal(1, DispenseViewFlowCorrection.SelectedEquipment.EqNo);
      Assert.Equal("Bead gun", Label("_lblEquipmentCaption").Text);
    }

    #endregion

    #region rules

    [Fact]
    public void TheTotalIsTruncated()
    {
      Open(ds =>
      {
        ds.GlobalState.GlobalFl1Corr = 103;
        ds.SelectedDispensingTask.CurrentCorrF1 = "97";
      });

      // 97 * 103 / 100 = 99.91, which is shown as 99 and not rounded up to 100.
      Assert.Equal("99 %", Label("_lblFlow1TotalValue").Text);
    }

    [Theory]
    [InlineData("x", 1)]
    [InlineData("7", null)]
    public void AnEquipmentNumberThatDoesNotParseSelectsTheFirstAndAnUnknownOneNone(string currentEq, int? eqNo)
    {
      // "x" does not parse and so selects the first equipment, EqNo 1; 7 parses but matches no
      // equipment, so none is selected.
      Open(ds => ds.SelectedDispensingTask.CurrentEq = currentEq);

      Equipment equipment = DispenseViewFlowCorrection.SelectedEquipment;
      Assert.Equal(eqNo, equipment == null ? (int?)null : equipment.EqNo);
    }

    [Fact]
    public void AFlowColumnFollowsItsGuiConfig()
    {
      Open(ds => ds.GuiConfigs[0].ViewFlow2 = false);

      Assert.True(Label("_lblFlow1GlobalValue").Visible);
      Assert.False(Label("_lblFlow2Caption").Visible);
      Assert.False(Label("_lblFlow2TotalValue").Visible);
    }

    #endregion
  }
}
