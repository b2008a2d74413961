// Stand-in for the teach-pendant SDK's controls: plain Windows Forms controls with the members
// the flow-correction view calls.
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
  /// <summary>
  /// Base of the pendant's views.
  /// </summary>
  public class TpsControl : UserControl
  {
  }

  /// <summary>
  /// A label whose alignment is set through TextAlignment.
  /// </summary>
  public class TpsLabel : Label
  {
    public ContentAlignment TextAlignment
    {
      get { return this.TextAlign; }
      set { this.TextAlign = value; }
    }
  }

  /// <summary>
  /// A button whose BorderStyle sets its flat border.
  /// </summary>
  public class Button : System.Windows.Forms.Button
  {
    private BorderStyle _borderStyle = BorderStyle.FixedSingle;

    public BorderStyle BorderStyle
    {
      get { return _borderStyle; }
      set
      {
        _borderStyle = value;
        this.FlatStyle = FlatStyle.Flat;
        this.FlatAppearance.BorderSize = value == BorderStyle.None ? 0 : 1;
      }
    }
  }

  public class MainMenu : System.Windows.Forms.MainMenu
  {
  }

  public class MenuItem : System.Windows.Forms.MenuItem
  {
  }

  /// <summary>
  /// The pendant's bold fonts.
  /// </summary>
  public static class TpsFont
  {
    public static readonly Font Font10b = new Font(FontFamily.GenericSansSerif, 10f, FontStyle.Bold);
    public static readonly Font Font11b = new Font(FontFamily.GenericSansSerif, 11f, FontStyle.Bold);
  }
}
