using System.Collections.Generic;
using DRAVEVIO.Robotics.Processes.Dispense.GlobalVariables;

namespace DRAVEVIO.Robotics.Processes.Dispense
{
  /// <summary>
  /// The controller's dispense data and state, as read from the controller file.
  /// </summary>
  public class DispenseSystem
  {
    #region public members

    public List<Equipment> Equipments = new List<Equipment>();
    public List<GuiConfig_Equipment> GuiConfigs = new List<GuiConfig_Equipment>();
    public DispensingTask SelectedDispensingTask;
    public GlobalState GlobalState = new GlobalState();
    public bool FlowCorrectionState;

    #endregion

    #region public methods

    /// <summary>
    /// The name the GUI config gives the equipment, with its number in front when withEqNo is set.
    /// </summary>
    public string GetCustomizedEquipmentName(int eqNo, bool withEqNo)
    {
      foreach (GuiConfig_Equipment guiConfig in GuiConfigs)
      {
        if (guiConfig.EqNo == eqNo)
        {
          return withEqNo ? eqNo + " " + guiConfig.EqName : guiConfig.EqName;
        }
      }
      return string.Empty;
    }

    #endregion
  }

  public class Equipment
  {
    public int EqNo;
  }

  public class DispensingTask
  {
    public string CurrentEq;
    public string CurrentCorrF1;
    public string CurrentCorrF2;
  }

  /// <summary>
  /// How the GUI shows one equipment: its name, and the name and visibility of each flow.
  /// </summary>
  public class GuiConfig_Equipment
  {
    public int EqNo;
    public string EqName;
    public bool ViewFlow1;
    public bool ViewFlow2;
    public string Flow1Name;
    public string Flow2Name;
  }

  public enum CtrlOperatingMode
  {
    Auto,
    Manual
  }
}
