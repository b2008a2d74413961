/*
 * Shows a grid of flow correction percentages for the equipment selected in
 * DispenseViewFlowCorrection, for two flows. Each flow has three values: an equipment value read
 * from the selected dispensing task, a global value read from the dispense system's global state,
 * and a total that is their product divided by 100. Clicking a global value label selects it and
 * enables the button column. The buttons then add ±1 or ±5 to the selected global correction, or
 * set it to 100, and UpdateAll refreshes the captions, edit availability, visibility and values.
 * _activeValue is the state the selection, the buttons and UpdateFlowEditEnabled all share.
 */
using System;
using System.Text;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using System.Drawing;
using System.Windows.Forms;
using Button = DRAVEVIO.Robotics.Tps.Windows.Forms.Button;

namespace DRAVEVIO.Robotics.Processes.Dispense
{
  /// <summary>
  /// A 640 by 390 control laid out by hand on a grid. Column 0 holds captions, column 1 flow 1 and
  /// column 2 flow 2. Row 1 holds the flow names, row 2 the equipment values, row 3 the global
  /// values and row 4 the totals.
  /// </summary>
  public class EditFlowCorrectionPanel : TpsControl
  {
    #region private members

    private TpsResourceManager _tpsRm;
    /// <summary>
    /// Stored in the Tag of each value label so the handlers can tell which correction a label
    /// shows. Only GlobalFlow1 and GlobalFlow2 lead to a change in the handlers.
    /// </summary>
    private enum CorrectionValue
    {
      Undefined,
      GlobalFlow1,
      GlobalFlow2,
      EquipmentFlow1,
      EquipmentFlow2
    }

    /// <summary>
    /// Supplies the global state, the equipment list, the GUI configurations and the selected
    /// dispensing task; it is set to null in Dispose.
    /// </summary>
    private DispenseSystem _dispenseSystem;


    #region GUI members

    private TpsLabel _lblInstructions;
    private Panel _pnlCorrections;
    private TpsLabel _lblFlow1Caption;
    private TpsLabel _lblFlow2Caption;
    private TpsLabel _lblEquipmentCaption;
    private TpsLabel _lblGlobalCaption;
    private TpsLabel _lblTotalCaption;
    private TpsLabel _lblFlow1EquipmentValue;
    private TpsLabel _lblFlow2EquipmentValue;
    private TpsLabel _lblFlow1GlobalValue;
    private TpsLabel _lblFlow2GlobalValue;
    private TpsLabel _lblFlow1TotalValue;
    private TpsLabel _lblFlow2TotalValue;
    private Panel _pnlButtons;
    private Button _btnAddFive;
    private Button _btnAddOne;
    private Button _btnSetHundred;
    private Button _btnSubtractOne;
    private Button _btnSubtractFive;
    private Panel _pnlMainBackground;
    private Panel _pnlMainForeground;
    private Panel _pnlTotalBackground;
    private Panel _pnlTotalForeground;
    private Panel _pnlDivider1;
    private Panel _pnlDivider2;
    private Panel _pnlFlow1Border;
    private Panel _pnlFlow2Border;
    
    /// <summary>
    /// The layout sizes below are all computed once in the constructor from _panelSize and the
    /// offsets.
    /// </summary>
    private Size _panelSize;
    private Size _buttonSize;
    private Size _gridSize;
    private int _captionMargin;
    private Size _captionSize;
    private Size _captionBorderSize;
    private int _mainOffsetX;
    private int _mainOffsetY;
    /// <summary>
    /// The global value label currently selected for editing, or null. While it is null, the button
    /// panel and its buttons are disabled.
    /// </summary>
    private TpsLabel _activeValue;

    #endregion

    /// <summary>
    /// These strings start empty, so the captions stay blank when no equipment is selected at
    /// construction.
    /// </summary>
    private string _equipmentName = string.Empty;
    private string _flow1DisplayName = string.Empty;
    private string _flow2DisplayName = string.Empty;
    private string _instructions = string.Empty;
    private string _flowCorrectionOff = string.Empty;
    private string _noEquipmentSelected = string.Empty;

    #endregion


    #region constructor


    /// <summary>
    /// Constructor that handles the entire GUI of the FlowCorrection edits
    /// </summary>
    /// <param name="dispenseSys">Dispense System reference</param>
    /// <param name="tpsRM">TPS resource manager, used to load images etc.</param>
    public EditFlowCorrectionPanel(DispenseSystem dispenseSys, TpsResourceManager tpsRM)
    {

      
      this._dispenseSystem = dispenseSys;
      this._tpsRm = tpsRM;
      // The texts are loaded before the controls are built because the instructions label takes
      // _instructions when it is created.
      this._instructions = _tpsRm.GetString("OPTGLD_FLOWCORR_LBL_INSTRUCTION");
      this._flowCorrectionOff = _tpsRm.GetString("OPTGLD_MANUAL_TXT_FLOWDIACTIVATED");
      this._noEquipmentSelected = _tpsRm.GetString("OPTGLD_FLOWCORR_LBL_NOEQSELECTED");

      _panelSize = new Size(640, 390);
      _mainOffsetX = 20;
      _mainOffsetY = 20;
      _buttonSize = new Size(60, 60);
      // The grid reserves 150 pixels on the right for the button panel and uses integer division:
      // width (640-150-20)/3 = 156, height (390-20)/7 = 52.
      _gridSize = new Size((_panelSize.Width - 150 - _mainOffsetX) / 3, (_panelSize.Height - _mainOffsetY) / 7);
      _captionMargin = 10;
      // Each caption is inset by the margin on every side, which gives 156-20 = 136 by 52-20 = 32.
      _captionSize = new Size(_gridSize.Width - (2 * _captionMargin), _gridSize.Height - (2 * _captionMargin));
      // One pixel larger on each side than a caption (138 by 34), so a border panel behind a label
      // shows as a 1 pixel frame.
      _captionBorderSize = new Size(_captionSize.Width + 2, _captionSize.Height + 2);

      // The names must be read before the controls are built, because the captions take them at
      // creation.
      GetFlowDisplayNames();
      GetEquipmentDisplayName();

      // Building the controls also reads the equipment and total corrections. These calls throw
      // ArgumentOutOfRangeException when the dispense system has no selected dispensing task, and
      // the constructor then throws too.
      InitializeComponentNoDesigner();

      // This must come after the controls exist, because it writes to the labels and may call
      // FlowValue_Click.
      UpdateGUIForEquipment();
    }
    #endregion

    #region Dispose
    /// <summary>
    /// The IsDisposed check keeps a second call from repeating the work, and the finally block
    /// calls the base Dispose even if disposing a child throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (!this.IsDisposed)
      {
        try
        {
          if (disposing)
          {
            foreach (Control ctrl in this.Controls)
            {
              if (ctrl != null)
              {
                ctrl.Dispose();
              }
            }
          }
          _tpsRm = null;
          _dispenseSystem = null;
        }
        finally
        {
          // Call base class
          base.Dispose(disposing);
        }
      }
    }
    #endregion

    #region InitializeComponent


    /// <summary>
    /// InitializeComponent that does not use the Visual Studio Designer
    /// </summary>
    private void InitializeComponentNoDesigner()
    {
      // Paired with the ResumeLayout calls at the end of this method.
      this.SuspendLayout();

      //
      // The panel
      //
      this.Text = "";
      this.Name = "EditFlowCorrectionPanel";
      this.Size = _panelSize;

      #region // Main panels

      //
      // _pnlCorrections
      //
      _pnlCorrections = new Panel();
      _lblInstructions = new TpsLabel();
      _lblFlow1Caption = new TpsLabel();
      _lblFlow2Caption = new TpsLabel();
      _lblEquipmentCaption = new TpsLabel();
      _lblGlobalCaption = new TpsLabel();
      _lblTotalCaption = new TpsLabel();
      _lblFlow1EquipmentValue = new TpsLabel();
      _lblFlow2EquipmentValue = new TpsLabel();
      _lblFlow1GlobalValue = new TpsLabel();
      _lblFlow2GlobalValue = new TpsLabel();
      _lblFlow1TotalValue = new TpsLabel();
      _lblFlow2TotalValue = new TpsLabel();
      _pnlFlow1Border = new Panel();
      _pnlFlow2Border = new Panel();
      _pnlMainBackground = new Panel();
      _pnlMainForeground = new Panel();
      _pnlTotalBackground = new Panel();
      _pnlTotalForeground = new Panel();
      _pnlDivider1 = new Panel();
      _pnlDivider2 = new Panel();
      _pnlButtons = new Panel();
      _btnAddFive = new Button();
      _btnAddOne = new Button();
      _btnSetHundred = new Button();
      _btnSubtractOne = new Button();
      _btnSubtractFive = new Button();

      // Every label and panel goes into _pnlCorrections, including the button panel, so all
      // positions below are relative to it.
      this.Controls.Add(this._pnlCorrections);
      _pnlCorrections.SuspendLayout();
      _pnlCorrections.Size = new Size(_panelSize.Width, 320);
      _pnlCorrections.BackColor = Color.White;

      this._pnlCorrections.Controls.Add(this._lblInstructions);
      this._pnlCorrections.Controls.Add(this._lblFlow1Caption);
      this._pnlCorrections.Controls.Add(this._lblFlow2Caption);
      this._pnlCorrections.Controls.Add(this._lblEquipmentCaption);
      this._pnlCorrections.Controls.Add(this._lblGlobalCaption);
      this._pnlCorrections.Controls.Add(this._lblTotalCaption);

      this._pnlCorrections.Controls.Add(this._lblFlow1EquipmentValue);
      this._pnlCorrections.Controls.Add(this._lblFlow2EquipmentValue);
      this._pnlCorrections.Controls.Add(this._pnlFlow1Border);
      this._pnlCorrections.Controls.Add(this._pnlFlow2Border);
      this._pnlCorrections.Controls.Add(this._lblFlow1GlobalValue);
      this._pnlCorrections.Controls.Add(this._lblFlow2GlobalValue);
      this._pnlCorrections.Controls.Add(this._lblFlow1TotalValue);
      this._pnlCorrections.Controls.Add(this._lblFlow2TotalValue);

      this._pnlCorrections.Controls.Add(this._pnlMainBackground);
      this._pnlCorrections.Controls.Add(this._pnlMainForeground);
      this._pnlCorrections.Controls.Add(this._pnlTotalBackground);
      this._pnlCorrections.Controls.Add(this._pnlTotalForeground);

      this._pnlCorrections.Controls.Add(this._pnlDivider1);
      this._pnlCorrections.Controls.Add(this._pnlDivider2);

      this._pnlCorrections.Controls.Add(this._pnlButtons);

      //
      // _pnlButtons

      this._pnlButtons.SuspendLayout();
      this._pnlButtons.Controls.Add(this._btnAddFive);
      this._pnlButtons.Controls.Add(this._btnAddOne);
      this._pnlButtons.Controls.Add(this._btnSetHundred);
      this._pnlButtons.Controls.Add(this._btnSubtractOne);
      this._pnlButtons.Controls.Add(this._btnSubtractFive);
      this._pnlButtons.Size = new Size(140, 240);
      this._pnlButtons.BackColor = Color.White;
      // The panel is placed at x = 640 - 145 = 495, inside the 150 pixels the grid width leaves
      // free.
      this._pnlButtons.Location = new Point(this._pnlCorrections.Size.Width - 145, 30);
      // The panel stays disabled until FlowValue_Click selects a global value.
      this._pnlButtons.Enabled = false;
      #endregion

      Point offsetPoint;


      #region // Captions

      //
      // _instructions
      //
      this._lblInstructions.Size = new Size(400, 20);
      this._lblInstructions.Font = TpsFont.Font11b;
      this._lblInstructions.Text = _instructions;
      this._lblInstructions.TextAlignment = ContentAlignment.TopLeft;
      // Grid cell (0,0) maps to (30,30).
      this._lblInstructions.Location = CalculateCaptionScreenPoint(0, 0);

      //
      // _flow1Caption
      //
      this._lblFlow1Caption.Size = _captionSize;
      this._lblFlow1Caption.Font = TpsFont.Font10b;
      this._lblFlow1Caption.Text = _flow1DisplayName;
      this._lblFlow1Caption.TextAlignment = ContentAlignment.TopCenter;
      // Column 1, row 1 maps to (186,82).
      this._lblFlow1Caption.Location = CalculateCaptionScreenPoint(1, 1);

      //
      // _flow2Caption
      //
      this._lblFlow2Caption.Size = _captionSize;
      this._lblFlow2Caption.Font = TpsFont.Font10b;
      this._lblFlow2Caption.Text = _flow2DisplayName;
      this._lblFlow2Caption.TextAlignment = ContentAlignment.TopCenter;
      this._lblFlow2Caption.Location = CalculateCaptionScreenPoint(2, 1);

      //
      // _equipmentCaption
      //
      this._lblEquipmentCaption.Size = _captionSize;
      this._lblEquipmentCaption.Font = TpsFont.Font10b;
      this._lblEquipmentCaption.Text = _equipmentName;
      this._lblEquipmentCaption.Location = CalculateCaptionScreenPoint(0, 2);

      //
      // _globalCaption
      //
      this._lblGlobalCaption.Size = _captionSize;
      this._lblGlobalCaption.Font = TpsFont.Font10b;
      this._lblGlobalCaption.Text = _tpsRm.GetString("OPTGLD_COMMON_TXT_GLOBAL");
      this._lblGlobalCaption.Location = CalculateCaptionScreenPoint(0, 3);

      //
      // _totalCaption
      //
      this._lblTotalCaption.Size = _captionSize;
      this._lblTotalCaption.Font = TpsFont.Font10b;
      this._lblTotalCaption.Text = _tpsRm.GetString("OPTGLD_COMMON_TXT_TOTAL");
      this._lblTotalCaption.Location = CalculateCaptionScreenPoint(0, 4);
      this._lblTotalCaption.BackColor = Color.WhiteSmoke;
      #endregion


      #region // Values

      //
      // _equipmentFlow1Value
      //
      this._lblFlow1EquipmentValue.Size = _captionSize;
      this._lblFlow1EquipmentValue.Font = TpsFont.Font10b;
      this._lblFlow1EquipmentValue.Text = GetEquipmentFlowCorrection(1).ToString() + " %";
      this._lblFlow1EquipmentValue.TextAlignment = ContentAlignment.TopCenter;
      this._lblFlow1EquipmentValue.Location = CalculateCaptionScreenPoint(1, 2);
      // The equipment labels get a Tag but no Click handler, so the user can never select them.
      this._lblFlow1EquipmentValue.Tag = CorrectionValue.EquipmentFlow1;

      //
      // _equipmentFlow2Value
      //
      this._lblFlow2EquipmentValue.Size = _captionSize;
      this._lblFlow2EquipmentValue.Font = TpsFont.Font10b;
      this._lblFlow2EquipmentValue.Text = GetEquipmentFlowCorrection(2).ToString() + " %";
      this._lblFlow2EquipmentValue.TextAlignment = ContentAlignment.TopCenter;
      this._lblFlow2EquipmentValue.Location = CalculateCaptionScreenPoint(2, 2);
      this._lblFlow2EquipmentValue.Tag = CorrectionValue.EquipmentFlow2;

      //
      // _pnlFlow1Border
      //
      this._pnlFlow1Border.BackColor = Color.White;
      // The border panel sits 1 pixel up and left of the global value label and is 2 pixels
      // larger. FlowValue_Click turns it black to frame the selected value.
      offsetPoint = CalculateCaptionScreenPoint(1, 3);
      offsetPoint.X -= 1;
      offsetPoint.Y -= 1;
      this._pnlFlow1Border.Location = offsetPoint;
      this._pnlFlow1Border.Size = _captionBorderSize;
      // Sent to the back here; the main panels are sent back later, so this border ends up in
      // front of them and behind the label.
      this._pnlFlow1Border.SendToBack();

      //
      // _globalFlow1Value
      //
      this._lblFlow1GlobalValue.Size = _captionSize;
      this._lblFlow1GlobalValue.Font = TpsFont.Font10b;
      this._lblFlow1GlobalValue.Text = GetGlobalFlowCorrection(1).ToString() + " %";
      this._lblFlow1GlobalValue.TextAlignment = ContentAlignment.TopCenter;
      this._lblFlow1GlobalValue.Location = CalculateCaptionScreenPoint(1, 3);
      // Only the two global value labels can be clicked, and both share one toggle handler.
      this._lblFlow1GlobalValue.Click += new EventHandler(FlowValue_Click);
      this._lblFlow1GlobalValue.BorderStyle = BorderStyle.FixedSingle;
      this._lblFlow1GlobalValue.Tag = CorrectionValue.GlobalFlow1;

      //
      // _pnlFlow2Border
      //
      this._pnlFlow2Border.BackColor = Color.White;
      offsetPoint = CalculateCaptionScreenPoint(2, 3);
      offsetPoint.X -= 1;
      offsetPoint.Y -= 1;
      this._pnlFlow2Border.Location = offsetPoint;
      this._pnlFlow2Border.Size = _captionBorderSize;
      this._pnlFlow2Border.SendToBack();

      //
      // _globalFlow2Value
      //
      this._lblFlow2GlobalValue.Size = _captionSize;
      this._lblFlow2GlobalValue.Font = TpsFont.Font10b;
      this._lblFlow2GlobalValue.Text = GetGlobalFlowCorrection(2).ToString() + " %";
      this._lblFlow2GlobalValue.TextAlignment = ContentAlignment.TopCenter;
      this._lblFlow2GlobalValue.Location = CalculateCaptionScreenPoint(2, 3);
      this._lblFlow2GlobalValue.Click += new EventHandler(FlowValue_Click);
      this._lblFlow2GlobalValue.BorderStyle = BorderStyle.FixedSingle;
      this._lblFlow2GlobalValue.Tag = CorrectionValue.GlobalFlow2;

      //
      // _totalFlow1Value
      //
      this._lblFlow1TotalValue.Size = _captionSize;
      this._lblFlow1TotalValue.Font = TpsFont.Font10b;
      // The total is computed, not stored, so it only changes when UpdateFlows runs.
      this._lblFlow1TotalValue.Text = GetTotalFlowCorrection(1).ToString() + " %";
      this._lblFlow1TotalValue.TextAlignment = ContentAlignment.TopCenter;
      this._lblFlow1TotalValue.Location = CalculateCaptionScreenPoint(1, 4);
      this._lblFlow1TotalValue.BackColor = Color.WhiteSmoke;

      //
      // _totalFlow2Value
      //
      this._lblFlow2TotalValue.Size = _captionSize;
      this._lblFlow2TotalValue.Font = TpsFont.Font10b;
      this._lblFlow2TotalValue.Text = GetTotalFlowCorrection(2).ToString() + " %";
      this._lblFlow2TotalValue.TextAlignment = ContentAlignment.TopCenter;
      this._lblFlow2TotalValue.Location = CalculateCaptionScreenPoint(2, 4);
      this._lblFlow2TotalValue.BackColor = Color.WhiteSmoke;

      #endregion

      #region // Corrections

      //
      // _pnlMainForeground
      //
      this._pnlMainForeground.BackColor = Color.White;
      // The white area covers grid rows 1 to 3. It starts at y = 20+52 = 72 and measures 468 by
      // 156.
      offsetPoint.X = _mainOffsetX;
      offsetPoint.Y = _mainOffsetY + _gridSize.Height;
      this._pnlMainForeground.Location = offsetPoint;
      this._pnlMainForeground.Size = new Size(_gridSize.Width * 3, _gridSize.Height * 3);
      this._pnlMainForeground.SendToBack();

      //
      // _pnlMainBackground
      //
      this._pnlMainBackground.BackColor = Color.Black;
      // Black, and 1 pixel larger than the foreground on every side. Because it is sent back after
      // the foreground, it sits behind it and shows as a thin black frame.
      offsetPoint.X = _mainOffsetX - 1;
      offsetPoint.Y = _mainOffsetY + _gridSize.Height - 1;
      this._pnlMainBackground.Location = offsetPoint;
      this._pnlMainBackground.Size = new Size(_gridSize.Width * 3 + 2, _gridSize.Height * 3 + 2);
      this._pnlMainBackground.SendToBack();

      //
      // _pnlTotalForeground
      //
      this._pnlTotalForeground.BackColor = Color.WhiteSmoke;
      // The totals row uses the row 4 caption y (4*52+30 = 238), starts at x 21 and is 466 by 32,
      // inside its black background.
      offsetPoint = CalculateCaptionScreenPoint(0, 4);
      offsetPoint.X = _mainOffsetX + 1;
      this._pnlTotalForeground.Location = offsetPoint;
      this._pnlTotalForeground.Size = new Size(_gridSize.Width * 3 - 2, _captionSize.Height);
      this._pnlTotalForeground.SendToBack();

      //
      // _pnlTotalBackground
      //
      this._pnlTotalBackground.BackColor = Color.Black;
      // This is one pixel wider and taller on each side than the totals foreground (468 by 34 at x
      // 20, y 237), forming its frame.
      offsetPoint = CalculateCaptionScreenPoint(0, 4);
      offsetPoint.X = _mainOffsetX;
      offsetPoint.Y -= 1;
      this._pnlTotalBackground.Location = offsetPoint;
      this._pnlTotalBackground.Size = new Size(_gridSize.Width * 3, _captionSize.Height + 2);
      this._pnlTotalBackground.SendToBack();

      #endregion

      #region // Dividers

      //
      // _pnlDivider1
      _pnlDivider1.BackColor = Color.LightGray;
      // A horizontal line at y = 20+104 = 124, between the flow name row and the equipment row.
      _pnlDivider1.Size = new Size(_gridSize.Width * 3, 1);
      _pnlDivider1.Location = new Point(_mainOffsetX, _mainOffsetY + (_gridSize.Height * 2));
      _pnlDivider1.BringToFront();

      //
      // _pnlDivider2
      _pnlDivider2.BackColor = Color.LightGray;
      // A vertical line at x = 20+156 = 176, running 156 pixels down from y 72, separating the
      // caption column from the flow 1 column.
      _pnlDivider2.Size = new Size(1, _gridSize.Height * 3);
      _pnlDivider2.Location = new Point(_mainOffsetX + _gridSize.Width, _mainOffsetY + _gridSize.Height);
      _pnlDivider2.BringToFront();

      #endregion


      #region // Flow buttons
      //
      // _btnAddFive
      //
      this._btnAddFive.BackColor = System.Drawing.SystemColors.Control;
      this._btnAddFive.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this._btnAddFive.Image = _tpsRm.GetImage("manual_inc_five_up.png");
      this._btnAddFive.Size = _buttonSize;
      this._btnAddFive.Text = "";
      this._btnAddFive.Location = new System.Drawing.Point(10, 0);
      // The Tag holds the signed step that Correction_Click unboxes as an int. The four step
      // buttons stack at y 0, 60, 120 and 180.
      this._btnAddFive.Tag = 5;
      this._btnAddFive.Click += new System.EventHandler(this.Correction_Click);

      //
      // _btnAddOne
      //
      this._btnAddOne.BackColor = System.Drawing.SystemColors.Control;
      this._btnAddOne.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this._btnAddOne.Image = _tpsRm.GetImage("manual_inc_one_up.png");
      this._btnAddOne.Size = _buttonSize;
      this._btnAddOne.Text = "";
      this._btnAddOne.Location = new System.Drawing.Point(10, 60);
      this._btnAddOne.Tag = 1;
      this._btnAddOne.Click += new System.EventHandler(this.Correction_Click);

      //
      // _btnSubtractOne
      //
      this._btnSubtractOne.BackColor = System.Drawing.SystemColors.Control;
      this._btnSubtractOne.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this._btnSubtractOne.Image = _tpsRm.GetImage("manual_dec_one_up.png");
      this._btnSubtractOne.Size = _buttonSize;
      this._btnSubtractOne.Text = "";
      this._btnSubtractOne.Location = new System.Drawing.Point(10, 120);
      this._btnSubtractOne.Tag = -1;
      this._btnSubtractOne.Click += new System.EventHandler(this.Correction_Click);

      //
      // _btnSubtractFive
      //
      this._btnSubtractFive.BackColor = System.Drawing.SystemColors.Control;
      this._btnSubtractFive.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this._btnSubtractFive.Image = _tpsRm.GetImage("manual_dec_five_up.png");
      this._btnSubtractFive.Size = _buttonSize;
      this._btnSubtractFive.Text = "";
      this._btnSubtractFive.Location = new System.Drawing.Point(10, 180);
      this._btnSubtractFive.Tag = -5;
      this._btnSubtractFive.Click += new System.EventHandler(this.Correction_Click);

      //
      // _btnSetHundred
      //
      this._btnSetHundred.BackColor = System.Drawing.SystemColors.Control;
      this._btnSetHundred.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this._btnSetHundred.Image = _tpsRm.GetImage("manual_one_hundred_up.png");
      this._btnSetHundred.Size = _buttonSize;
      this._btnSetHundred.Text = "";
      this._btnSetHundred.Location = new System.Drawing.Point(80, 90);
      // This button has no Tag because its own handler always writes 100. At (80,90) it sits
      // beside the middle of the step buttons.
      this._btnSetHundred.Click += new System.EventHandler(this.SetHundred_Click);

      #endregion


      // Layout is not forced because every position is absolute.
      _pnlButtons.ResumeLayout(false);
      this._pnlCorrections.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion


    #region event handlers

    /// <summary>
    /// Event handler for when a flow correct button is clicked
    /// </summary>
    private void Correction_Click(object sender, EventArgs e)
    {
      // This can only run while the buttons are enabled, which FlowValue_Click allows only when
      // _activeValue is set.
      Button sendingButton = sender as Button;

      if (sendingButton != null)
      {
        if ((CorrectionValue)_activeValue.Tag == CorrectionValue.GlobalFlow1)
        {
          // The step is added to the stored global value, and this method applies no bounds. For
          // example, 100 with +5 becomes 105.
          _dispenseSystem.GlobalState.GlobalFl1Corr += (int)sendingButton.Tag;
        }
        else if ((CorrectionValue)_activeValue.Tag == CorrectionValue.GlobalFlow2)
        {
          _dispenseSystem.GlobalState.GlobalFl2Corr += (int)sendingButton.Tag;
        }
        // Refreshes the total, and rechecks edit permission, which may clear the selection.
        UpdateAll();
      }

    }


    /// <summary>
    /// Event handler for when the set hundred button is clicked
    /// </summary>
    private void SetHundred_Click(object sender, EventArgs e)
    {
      Button sendingButton = sender as Button;

      if (sendingButton != null)
      {
        if ((CorrectionValue)_activeValue.Tag == CorrectionValue.GlobalFlow1)
        {
          // 100 is neutral for the total: 100 * equipment * 0.01 equals the equipment value.
          _dispenseSystem.GlobalState.GlobalFl1Corr = 100;
        }
        else if ((CorrectionValue)_activeValue.Tag == CorrectionValue.GlobalFlow2)
        {
          _dispenseSystem.GlobalState.GlobalFl2Corr = 100;
        }
        UpdateAll();
      }
    }


    /// <summary>
    /// Event handler for when a flow value label is clicked
    /// </summary>
    private void FlowValue_Click(object sender, EventArgs e)
    {

      // This also runs with a non-label sender, in which case only the button enabling at the end
      // takes effect.
      TpsLabel sendingLabel = sender as TpsLabel;

      if (sendingLabel != null)
      {
        // make the current one inactive
        if (_activeValue != null)
        {
          // Both borders are reset, whichever one was active, before the new one is marked.
          _pnlFlow1Border.BackColor = Color.White;
          _pnlFlow2Border.BackColor = Color.White;
          _activeValue.BackColor = Color.White;
          _activeValue.Font = TpsFont.Font10b;
        }

        //if the active is the one clicked on, nothing is active
        if (_activeValue == sendingLabel)
        {
          // Clicking the selected label again clears the selection. UpdateFlowEditEnabled uses
          // this same path to deselect in code.
          _activeValue = null;
        }
        else
        {
          //highlight the border for the active flow value
          if ((CorrectionValue)sendingLabel.Tag == CorrectionValue.GlobalFlow1)
          {
            _pnlFlow1Border.BackColor = Color.Black;
          }
          else if ((CorrectionValue)sendingLabel.Tag == CorrectionValue.GlobalFlow2)
          {
            _pnlFlow2Border.BackColor = Color.Black;
          }

          // highlight the background of the active flow value
          sendingLabel.BackColor = Color.FromArgb(240, 240, 240);
          sendingLabel.Font = TpsFont.Font11b;
          _activeValue = sendingLabel;
        }

      }

      // This keeps the button panel and each button in step with the selection, so
      // Correction_Click and SetHundred_Click never see a null _activeValue.
      if (_activeValue == null)
      {
        _pnlButtons.Enabled = false;
        foreach (Control ctrl in _pnlButtons.Controls)
        {
          ctrl.Enabled = false;
        }
      }
      else
      {
        _pnlButtons.Enabled = true;
        foreach (Control ctrl in _pnlButtons.Controls)
        {
          ctrl.Enabled = true;
        }
      }

    }

    #endregion


    #region public utilities

    /// <summary>
    /// UpdateGUIForEquipment runs first because it may clear the selection before the values are
    /// redrawn.
    /// </summary>
    internal void UpdateAll()
    {
      UpdateGUIForEquipment();
      UpdateFlows();
    }

    #endregion

    #region private utility methods

    /// <summary>
    /// Enables/disables the controls enabling the editing of the flow correction depending on the state of which they are used
    /// </summary>
    private void UpdateFlowEditEnabled()
    {
      // With no equipment selected, this returns and leaves the edit state as it was;
      // UpdateVisibility then hides the flow labels.
      if (DispenseViewFlowCorrection.SelectedEquipment == null)
      {
        return;
      }

      // Global values can be edited only with flow correction on, the controller in manual mode
      // and no program executing. Otherwise the chosen value is cleared, which disables the adjust
      // buttons, the labels are disabled, their frame is removed and the instructions text changes.
      if (_dispenseSystem.FlowCorrectionState && _dispenseSystem.GlobalState.OperatingMode == CtrlOperatingMode.Manual && !_dispenseSystem.GlobalState.IsExecuting)
      {
        _lblInstructions.Text = _instructions;
        _lblFlow1GlobalValue.Enabled = true;
        this._lblFlow1GlobalValue.BorderStyle = BorderStyle.FixedSingle;
        _lblFlow2GlobalValue.Enabled = true;
        this._lblFlow2GlobalValue.BorderStyle = BorderStyle.FixedSingle;
      }
      else
      {
        _lblInstructions.Text = _flowCorrectionOff;
        if (_activeValue != null)
        {
          // Passing the selected label toggles it off through FlowValue_Click, which also disables
          // the buttons.
          FlowValue_Click(_activeValue, EventArgs.Empty);
        }
        _lblFlow1GlobalValue.Enabled = false;
        this._lblFlow1GlobalValue.BorderStyle = BorderStyle.None;
        _lblFlow2GlobalValue.Enabled = false;
        this._lblFlow2GlobalValue.BorderStyle = BorderStyle.None;
      }
    }



    /// <summary>
    ///  retrieve the visibility of the controls update and update the visibility.
    /// </summary>
    private void UpdateVisibility()
    {
      // Any exception is swallowed, and the visibility keeps whatever was set before it was
      // thrown.
      try
      {
        bool viewFlow1 = false;
        bool viewFlow2 = false;

        if (DispenseViewFlowCorrection.SelectedEquipment != null)
        {
          // EqNo is 1-based, while the Equipments index is 0-based.
          Equipment equipment = _dispenseSystem.Equipments[DispenseViewFlowCorrection.SelectedEquipment.EqNo - 1];
          // The loop checks every configuration, and the last one with a matching EqNo wins.
          foreach (GuiConfig_Equipment guiConfig in _dispenseSystem.GuiConfigs)
          {
            if (equipment.EqNo == guiConfig.EqNo)
            {
              viewFlow1 = guiConfig.ViewFlow1;
              viewFlow2 = guiConfig.ViewFlow2;
            }
          }
        }
        else
        {
          // This runs after UpdateFlowEditEnabled, so with no equipment it replaces whatever
          // instruction text was there.
          _lblInstructions.Text = _noEquipmentSelected;
        }

        // With no equipment both flags stay false, so every flow label is hidden.
        if (viewFlow1)
        {
          _lblFlow1Caption.Visible = true;
          _lblFlow1EquipmentValue.Visible = true;
          _lblFlow1GlobalValue.Visible = true;
          _lblFlow1TotalValue.Visible = true;
        }
        else
        {
          _lblFlow1Caption.Visible = false;
          _lblFlow1EquipmentValue.Visible = false;
          _lblFlow1GlobalValue.Visible = false;
          _lblFlow1TotalValue.Visible = false;
        }

        if (viewFlow2)
        {
          _lblFlow2Caption.Visible = true;
          _lblFlow2EquipmentValue.Visible = true;
          _lblFlow2GlobalValue.Visible = true;
          _lblFlow2TotalValue.Visible = true;
        }
        else
        {
          _lblFlow2Caption.Visible = false;
          _lblFlow2EquipmentValue.Visible = false;
          _lblFlow2GlobalValue.Visible = false;
          _lblFlow2TotalValue.Visible = false;
        }
      }
      catch (Exception)
      { }
    }


    /// <summary>
    /// Update the flow values
    /// </summary>
    private void UpdateFlows()
    {
      // This uses the same "value %" format as the constructor. GetEquipmentFlowCorrection throws
      // here when no dispensing task is selected.
      _lblFlow1EquipmentValue.Text = string.Format("{0} %", GetEquipmentFlowCorrection(1));
      _lblFlow2EquipmentValue.Text = string.Format("{0} %", GetEquipmentFlowCorrection(2));
      _lblFlow1GlobalValue.Text = string.Format("{0} %", GetGlobalFlowCorrection(1));
      _lblFlow2GlobalValue.Text = string.Format("{0} %", GetGlobalFlowCorrection(2));
      _lblFlow1TotalValue.Text = string.Format("{0} %", GetTotalFlowCorrection(1));
      _lblFlow2TotalValue.Text = string.Format("{0} %", GetTotalFlowCorrection(2));
    }


    /// <summary>
    /// Calculats the top left point of a grid position
    /// </summary>
    private Point CalculateCaptionScreenPoint(int gridX, int gridY)
    {
      // For cell (2,3): x = 156*2+20+10 = 342, y = 52*3+20+10 = 186.
      return new Point(_gridSize.Width * gridX + _mainOffsetX + _captionMargin, _gridSize.Height * gridY + _mainOffsetY + _captionMargin);
    }


    private void GetFlowDisplayNames()
    {
      // With no selection, the previously read names are kept.
      if (DispenseViewFlowCorrection.SelectedEquipment == null)
        return;

      // Like UpdateVisibility, this maps the 1-based EqNo to the list index, and the last matching
      // configuration wins.
      Equipment equipment = _dispenseSystem.Equipments[DispenseViewFlowCorrection.SelectedEquipment.EqNo - 1];
      foreach (GuiConfig_Equipment guiConfig in _dispenseSystem.GuiConfigs)
      {
        if (equipment.EqNo == guiConfig.EqNo)
        {
          _flow1DisplayName = guiConfig.Flow1Name;
          _flow2DisplayName = guiConfig.Flow2Name;
        }
      }
    }

    private void GetEquipmentDisplayName()
    {
      if (DispenseViewFlowCorrection.SelectedEquipment == null)
        return;

      _equipmentName = _dispenseSystem.GetCustomizedEquipmentName(DispenseViewFlowCorrection.SelectedEquipment.EqNo, false);
    }

    /// <summary>
    /// Only flow ids 1 and 2 are valid; any other value throws ArgumentOutOfRangeException.
    /// </summary>
    private int GetGlobalFlowCorrection(int flowId)
    {
      if (flowId == 1)
      {
        return _dispenseSystem.GlobalState.GlobalFl1Corr;
      }
      else if (flowId == 2)
      {
        return _dispenseSystem.GlobalState.GlobalFl2Corr;
      }

      throw new ArgumentOutOfRangeException("flowId");
    }

    private int GetEquipmentFlowCorrection(int flowId)
    {
      // An empty or null stored correction counts as 100. A non-numeric string makes int.Parse
      // throw. A null task, or a flow id other than 1 or 2, ends at the
      // ArgumentOutOfRangeException.
      DispensingTask dt = _dispenseSystem.SelectedDispensingTask;
      if (dt != null)
      {
        if (flowId == 1)
        {
          if (string.IsNullOrEmpty(dt.CurrentCorrF1))
            return 100;
          else
            return int.Parse(dt.CurrentCorrF1);
        }
        else if (flowId == 2)
        {
          if (string.IsNullOrEmpty(dt.CurrentCorrF2))
            return 100;
          else
            return int.Parse(dt.CurrentCorrF2);
        }
      }

      throw new ArgumentOutOfRangeException("flowId");
    }

    private int GetTotalFlowCorrection(int flowId)
    {
      // The product is taken in double and then truncated toward zero. For example, 110 and 90
      // give 99, while 105 and 97 give 101.85, shown as 101.
      return (int)((double)GetGlobalFlowCorrection(flowId) * GetEquipmentFlowCorrection(flowId) * 0.01);
    }

    /// <summary>
    /// The names are read first so the captions match the current equipment. Visibility runs last
    /// so that its no-equipment text wins over the instruction text set by UpdateFlowEditEnabled.
    /// </summary>
    private void UpdateGUIForEquipment()
    {
      GetFlowDisplayNames();
      GetEquipmentDisplayName();

      _lblFlow1Caption.Text = _flow1DisplayName;
      _lblFlow2Caption.Text = _flow2DisplayName;
      _lblEquipmentCaption.Text = _equipmentName;

      UpdateFlowEditEnabled();
      UpdateVisibility();
    }

    #endregion


  }

}
