/*
 * Shows a flow correction editing panel for the dispense system and exposes, through a static
 * property, the equipment chosen in the selected dispensing task. The constructor stores the first
 * instance in a static reference, hooks a controller-state delegate that refreshes the panel, and
 * builds the caption, panel, menu and close action. SelectedEquipment reads that static reference,
 * so it returns null before any instance is registered and after the registered one is disposed.
 * Dispose releases the menu, the panel and the delegate, then clears the static reference before
 * base disposal.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Processes.Dispense.GlobalVariables;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Application = System.Windows.Forms.Application;
using Button = DRAVEVIO.Robotics.Tps.Windows.Forms.Button;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;

namespace DRAVEVIO.Robotics.Processes.Dispense
{
    public class DispenseViewFlowCorrection : DispenseMasterDialog
    {
        /// <summary>
        /// Calling this delegate refreshes the edit panel through UpdateControllerStateMethod;
        /// Dispose sets it to null.
        /// </summary>
        internal ControllerStateChangedDelegate UpdateControllerState;

#region Private Members
        private static DispenseViewFlowCorrection _this = null;

        private EditFlowCorrectionPanel _editFlowCorrectionPanel;

        /// <summary>
        /// Static, so the last parsed equipment number is shared by every instance; only this
        /// getter reads it.
        /// </summary>
        private static int _selectedEq = -1;

        #endregion


#region Internal properties and methods

        /// <summary>
        /// Resolves the task's CurrentEq string to an Equipment by matching EqNo. For example, "3"
        /// gives the equipment whose EqNo is 3, or null if none matches, while a non-numeric value
        /// such as "A" falls back to the first entry of Equipments.
        /// </summary>
        internal static Equipment SelectedEquipment
        {
            get
            {
                //if not initialized
                if (_this == null || _this._dispenseSystem == null || _this._dispenseSystem.Equipments == null || _this._dispenseSystem.SelectedDispensingTask == null) return null;
                //if no equipment is selected
                if (string.IsNullOrEmpty(_this._dispenseSystem.SelectedDispensingTask.CurrentEq)) return null;
               
                try
                {
                    _selectedEq = Int32.Parse(_this._dispenseSystem.SelectedDispensingTask.CurrentEq);
                }
                catch
                {
                    return _this._dispenseSystem.Equipments[0];
                }
   
                //get the equipment from the selected equipment number
                foreach(Equipment eq in _this._dispenseSystem.Equipments)
                {
                    if (eq.EqNo == _selectedEq) return eq;  
                }
   
                //eq not found
                return null;
            }
        }
        #endregion

        #region Constructor
        public DispenseViewFlowCorrection(DispenseSystem dispenseSys, TpsResourceManager tpsRM) : base (dispenseSys, tpsRM)
		{
            try
            {

                // Only the first instance registers itself; later instances are set up all the same.
                if (_this == null) _this = this;
                // The handler reaches the edit panel, which exists only once
                // InitializeComponentNoDesigner below has run.
                UpdateControllerState += new ControllerStateChangedDelegate(UpdateControllerStateMethod);
                _dispenseSystem = dispenseSys;
                _tpsRm = tpsRM;

                InitializeComponentNoDesigner();

                // The dry-mode picture reflects the global dry state only as it was at
                // construction.
                _picDPdrymode.Visible = _dispenseSystem.GlobalState.IsDry;
            }
            catch (Exception)
            {
                // A failure during setup unregisters the instance so SelectedEquipment reports
                // null and a later construction can retry, and is passed on to the caller.
                if (_this == this) _this = null;
                throw;
			}

        }
        private void InitializeComponentNoDesigner()
        {
            //
            // caption
            //
            this.Text = this._tpsRm.GetString("OPTGLD_FLOWCORR_TXT_CAPTION");

            //
            // EditFlowCorrectionPanel
            //
            _editFlowCorrectionPanel = new EditFlowCorrectionPanel(this._dispenseSystem,this._tpsRm);
            // The panel is added to MainPanel rather than directly to this dialog's Controls.
            MainPanel.Controls.Add(_editFlowCorrectionPanel);

            // menu
            this.Menu = new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();

            //
            // Button
            //
            
            this.ActionItemEnabled = true;
            // The action item, captioned Close, is the dialog's only configured command.
            this.ActionItem.Text = this._tpsRm.GetString("OPTGLD_COMMON_TXT_CLOSE");
            
            //
            // DialogPanel
            //
            this.Size = new System.Drawing.Size(640, 390);
            this.Invalidate();
        }

        #endregion

        #region Dispose
        protected override void Dispose( bool disposing )
		{
            // This guard turns a repeated Dispose call into a no-op.
            if (!this.IsDisposed)
            {
                try
                {
                    if (this.Menu != null)
                    {
                        this.Menu.Dispose();
                        // Setting Menu to null after disposal keeps later code from touching the
                        // disposed menu.
                        this.Menu = null;
                    }

                    if (_editFlowCorrectionPanel != null)
                    {
                        _editFlowCorrectionPanel.Dispose();
                        _editFlowCorrectionPanel = null;
                    }

                    // Cleared so that nothing can reach the disposed panel through the delegate.
                    UpdateControllerState = null; // Resetting the delegate;

                    // Other child controls are disposed only on explicit disposal, not from a
                    // finalizer.
                    if (disposing)
                    {
                        foreach (Control control in this.Controls)
                        {
                            if (control != null)
                                control.Dispose();
                        }

                    }
                }
                finally
                {
                    // Done in finally so the static reference is cleared even if disposing a child
                    // throws; another instance's registration stays.
                    if (_this == this) _this = null;
                    base.Dispose(disposing);
                }
            }
            
		}
        #endregion


        /// <summary>
        /// Requires the panel to have been created and not yet disposed.
        /// </summary>
        private void UpdateControllerStateMethod()
        {
            _editFlowCorrectionPanel.UpdateAll();
        }
        
	}

    internal delegate void ControllerStateChangedDelegate();
}
