namespace DRAVEVIO.Robotics.Processes.Dispense.GlobalVariables
{
  /// <summary>
  /// The controller's global state: dry mode, the global flow corrections in percent, the
  /// operating mode and whether a program is executing.
  /// </summary>
  public class GlobalState
  {
    public bool IsDry;
    public int GlobalFl1Corr;
    public int GlobalFl2Corr;
    public CtrlOperatingMode OperatingMode;
    public bool IsExecuting;
  }
}
