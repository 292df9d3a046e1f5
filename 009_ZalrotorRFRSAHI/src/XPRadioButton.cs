using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Zalrotor.RF.RSA.HI
{ 
  /// <summary>
  /// A RadioButton control with a FlatStyle which displays an
  /// image even when Themes are enabled (the Image and ImageAlign properties of
  /// the RadioButton class are ignored if Themes are enabled!)
  /// </summary>
  public class XPRadioButton : RadioButton
  {
    #region dllimports

    /// <summary>
    /// The struct is passed by reference, so the native call reads the caller's copy directly and
    /// no separate copy has to be kept alive.
    /// </summary>
    [DllImport("user32.dll", CharSet=CharSet.Auto)]
    private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref BUTTON_IMAGELIST lParam);
	
    /// <summary>
    /// Used only to read the common controls major version; the themed image path runs only when
    /// this reports 6 or higher.
    /// </summary>
    [DllImport("comctl32.dll")]
    private static extern int DllGetVersion(ref DLLVERSIONINFO dvi);
    #endregion 

    #region fields
    /// <summary>
    /// Button message that attaches an image list to the button face; the themed image path relies
    /// on it.
    /// </summary>
    private const int BCM_SETIMAGELIST = 0x1602;
    private Image checkedImage;
    private Image uncheckedImage;
    private Image image;
    #endregion
    
    #region structs
    /// <summary>
    /// Field order and types must match the native struct (image list handle, margin rectangle,
    /// alignment), or the marshalled layout is wrong.
    /// </summary>
    private struct BUTTON_IMAGELIST
    {
      public IntPtr  himl;
      public RECT    margin;
      public int     uAlign;
    }
    
    public struct RECT
    {
      public int left;
      public int top;
      public int right;
      public int bottom;
    }
    
    /// <summary>
    /// cbSize must be filled in before the call so the DLL knows which struct layout it was given.
    /// </summary>
    private struct DLLVERSIONINFO
    {
      public int cbSize;
      public int dwMajorVersion;
      public int dwMinorVersion;
      public int dwBuildNumber;
      public int dwPlatformID;
    }
    #endregion

    /// <summary>
    /// Constructor
    /// </summary>
    public XPRadioButton()
    {
      //An Appearance=Button is required to enable XP Themes
      Appearance = Appearance.Button;
      //FlatStyle MUST be FlatStyle.System for Themes to be enabled
      //The default value of FlatStyle is actually FlatStyle.Standard
      base.FlatStyle  = FlatStyle.System;
    }

    /// <summary>
    /// Overriden to hide the base property and add a Browsable(false)
    /// attribute
    /// </summary>
    [Browsable(false)]
    public new Image Image
    {
      get { return image; }
    }

    /// <summary>
    /// the image which is displayed on the face of the control
    /// </summary>
    [Category("Appearance"), Description("The image that will be displayed on the face of the control (even when using XP visual styles)")]
    public Image CheckedImage
    {
      set
      {
        // Applies this image at once, whatever the current Checked state; later check or
        // visibility changes pick the image by state again.
        checkedImage = value;
        SetImage(checkedImage);
      }
      get { return checkedImage; }
    }

    /// <summary>
    /// the image which is displayed on the face of the unselected control
    /// </summary>
    [Category("Appearance"), Description("The image that will be displayed on the face of the control (even when using XP visual styles)")]
    public Image UncheckedImage
    {
      set
      {
        uncheckedImage = value;
        SetImage(uncheckedImage);
      }
      get { return uncheckedImage;}
    }

    /// <summary>
    /// Overriden to hide the base property and add a Browsable(false)
    /// attribute
    /// </summary>
    [Browsable(false)]
    public new FlatStyle FlatStyle
    {
      get { return base.FlatStyle;}
    }

    /// <summary>
    /// Overriden (VisibleChanged is raised when the control is shown or hidden)
    /// to set the Image
    /// </summary>
    /// <param name="e">Event arguments</param>
    protected override void OnVisibleChanged(EventArgs e)
    {
      // Re-applies the image for the current state whenever the control is shown or hidden.
      SetImage(this.Checked? CheckedImage : UncheckedImage);
      base.OnVisibleChanged(e);
    }

    /// <summary>
    /// Sets the image
    /// </summary>
    /// <param name="image">The image to set</param>
    private void SetImage(Image image)
    {
      //This code executes if XP visual styles are used
      if(CommonControlDLLVersion >= 6 && FlatStyle == FlatStyle.System) 
      {
        //Set margins to 4
        RECT r = new RECT();
        // Four pixels of margin on every side of the image.
        r.left   = 4;
        r.top    = 4;
        r.right  = 4;
        r.bottom = 4;

        //Since we are passing a reference to this struct in the SendMessage
        //method, we can just set its property and re-use it
        BUTTON_IMAGELIST biml = new BUTTON_IMAGELIST();
        biml.uAlign    = 4; // center image horizontally 
        biml.margin    = r;

        //store a reference to the ImageList, so it is not garbage collected
        ImageList = new System.Windows.Forms.ImageList();

        //set image size (H and W) to the full size of the image
        //and add it to the image list
        if(image != null)
        {
          ImageList.ImageSize = new Size(image.Width, image.Height);
          // The list is sized to the image itself, so the image is added without scaling.
          ImageList.Images.Add(image);
        }

        //set the HIML property of the BUTTONIMAGELIST struct to the
        //handle of the ImageList
        biml.himl       = ImageList.Handle;
		  
        //BCM_SETIMAGELIST = same const as in the declaration, passing the struct		
        SendMessage(Handle, BCM_SETIMAGELIST, 0, ref biml);
      }
      else
      {
        // Once this runs, FlatStyle is no longer System, so every later call takes this branch and
        // the base Image property does the drawing.
        base.FlatStyle = FlatStyle.Standard;
        base.Image = image;
      }
    }

    /// <summary>
    /// Overriden (CheckedChanged is raised when the Checked property value changes) to set the Image
    /// </summary>
    /// <param name="e">Event arguments</param>
    protected override void OnCheckedChanged( EventArgs e)
    {
      // Swaps the face image to match the new Checked state before the base raises the event.
      SetImage(Checked? CheckedImage : UncheckedImage);
      base.OnCheckedChanged(e);
    }

    /// <summary>
    /// Gets the version of the COMMONControlDLL 
    /// </summary> 
    /// <returns>Integer specifying the DLL version</returns>
    private int CommonControlDLLVersion 
    {
      get 
      {
        DLLVERSIONINFO  dvi = new DLLVERSIONINFO();
        // The struct holds five ints, so cbSize is 20 bytes.
        dvi.cbSize = Marshal.SizeOf(typeof(DLLVERSIONINFO));

        //Get the version of the common control DLL
        DllGetVersion(ref dvi);

        // Only the major part is returned; for example, version 6.10 gives 6.
        return (int)dvi.dwMajorVersion;
      }
    }  
  }
}
