using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using DRAVEVIO.Robotics.Tps.Resources;

namespace DRAVEVIO.Robotics.Processes.Dispense
{
  /// <summary>
  /// The start: opens the flow-correction view on the controller file named by the first argument
  /// and passes the controller's state changes in that file on to the view.
  /// </summary>
  internal static class Program
  {
    #region Main

    [STAThread]
    private static void Main(string[] args)
    {
      DispenseSystem dispenseSystem = ReadDispenseSystem(args[0]);
      DispenseViewFlowCorrection view = CreateView(dispenseSystem);
      using (FileSystemWatcher watcher = WatchController(args[0], dispenseSystem, view))
      {
        Application.Run(view);
      }
    }

    #endregion

    #region internal methods

    /// <summary>
    /// Reads the controller's dispense data and state from the controller file.
    /// </summary>
    internal static DispenseSystem ReadDispenseSystem(string path)
    {
      using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
      {
        return (DispenseSystem)new XmlSerializer(typeof(DispenseSystem)).Deserialize(stream);
      }
    }

    /// <summary>
    /// Creates the view over the project's own strings and images.
    /// </summary>
    internal static DispenseViewFlowCorrection CreateView(DispenseSystem dispenseSystem)
    {
      TpsResourceManager tpsRm = new TpsResourceManager("DRAVEVIO.Robotics.Processes.Dispense.Strings", typeof(Program).Assembly);
      return new DispenseViewFlowCorrection(dispenseSystem, tpsRm);
    }

    /// <summary>
    /// Watches the controller file; on a change copies the controller's state into the live
    /// dispense system and tells the view. The global corrections edited in the view stay.
    /// </summary>
    internal static FileSystemWatcher WatchController(string path, DispenseSystem dispenseSystem, DispenseViewFlowCorrection view)
    {
      string fullPath = Path.GetFullPath(path);
      FileSystemWatcher watcher = new FileSystemWatcher(Path.GetDirectoryName(fullPath), Path.GetFileName(fullPath));
      watcher.SynchronizingObject = view;
      FileSystemEventHandler changed = delegate(object sender, FileSystemEventArgs e)
      {
        DispenseSystem controller;
        try
        {
          controller = ReadDispenseSystem(fullPath);
        }
        catch (Exception ex) when (ex is IOException || ex is InvalidOperationException)
        {
          // The file is still being written: the next change reads it whole.
          return;
        }
        dispenseSystem.SelectedDispensingTask = controller.SelectedDispensingTask;
        dispenseSystem.FlowCorrectionState = controller.FlowCorrectionState;
        dispenseSystem.GlobalState.OperatingMode = controller.GlobalState.OperatingMode;
        dispenseSystem.GlobalState.IsExecuting = controller.GlobalState.IsExecuting;
        dispenseSystem.GlobalState.IsDry = controller.GlobalState.IsDry;
        if (view.UpdateControllerState != null)
        {
          view.UpdateControllerState();
        }
      };
      watcher.Changed += changed;
      watcher.Created += changed;
      watcher.Renamed += changed.Invoke;
      watcher.EnableRaisingEvents = true;
      return watcher;
    }

    #endregion
  }
}
