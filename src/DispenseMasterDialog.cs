using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;

namespace DRAVEVIO.Robotics.Processes.Dispense
{
    /// <summary>
    /// Base of the dispense dialogs: a main panel that fills the dialog, the dry-mode picture at
    /// the top right and a menu item that closes the dialog.
    /// </summary>
    public class DispenseMasterDialog : Form
    {
#region Protected Members
        protected DispenseSystem _dispenseSystem;
        protected TpsResourceManager _tpsRm;
        protected PictureBox _picDPdrymode;

        #endregion

#region Private Members
        private Panel _mainPanel;
        private MenuItem _actionItem;

        #endregion

        #region Constructor
        public DispenseMasterDialog(DispenseSystem dispenseSys, TpsResourceManager tpsRM)
        {
            _dispenseSystem = dispenseSys;
            _tpsRm = tpsRM;

            _picDPdrymode = new PictureBox();
            _picDPdrymode.Image = _tpsRm.GetImage("drymode.png");
            _picDPdrymode.SizeMode = PictureBoxSizeMode.AutoSize;
            _picDPdrymode.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _picDPdrymode.Location = new Point(this.ClientSize.Width - _picDPdrymode.Width, 0);

            _mainPanel = new Panel();
            _mainPanel.Dock = DockStyle.Fill;

            this.Controls.Add(_picDPdrymode);
            this.Controls.Add(_mainPanel);

            _actionItem = new MenuItem();
            _actionItem.Click += new EventHandler(ActionItem_Click);
        }
        #endregion

        #region Protected properties

        /// <summary>
        /// The panel that holds the dialog's content.
        /// </summary>
        protected Panel MainPanel
        {
            get { return _mainPanel; }
        }

        /// <summary>
        /// The menu item that closes the dialog.
        /// </summary>
        protected MenuItem ActionItem
        {
            get { return _actionItem; }
        }

        /// <summary>
        /// True puts the action item into the dialog's menu, false takes it out.
        /// </summary>
        protected bool ActionItemEnabled
        {
            get { return this.Menu != null && this.Menu.MenuItems.Contains(_actionItem); }
            set
            {
                if (value && !ActionItemEnabled)
                    this.Menu.MenuItems.Add(_actionItem);
                else if (!value && this.Menu != null)
                    this.Menu.MenuItems.Remove(_actionItem);
            }
        }

        #endregion

        private void ActionItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
