using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{

  /// <summary>
  /// This class is an enhancement of the .NET CheckBox control that fully supports XP visual styles
  /// (including images on the face of the control, which are normally unsupported).
  /// </summary>
  public class XPCheckBox : CheckBox
  {						
    /// <summary>
    /// Sequential layout of plain ints so it marshals as the native margin rectangle inside
    /// BUTTON_IMAGELIST.
    /// </summary>
    public struct RECT
    {
      public int left, top, right, bottom;
    }

    /// <summary>
    /// Field order must match the native button image-list structure sent to the control, or the
    /// window reads garbage.
    /// </summary>
    struct BUTTON_IMAGELIST
    {
      public IntPtr himl;	//handle to an imagelist	
      public RECT margin;	//margin around the image
      public int uAlign;								//alignment of the image	
    }

    struct DLLVERSIONINFO
    {
      public int cbSize;			  //required to be size of DLLVERSIONINFO
      public int dwMajorVersion;	//major version
      public int dwMinorVersion;	//minor version
      public int dwBuildNumber;	  //build ID
      public int dwPlatformID;	  //ID describing which platform the DLL was built for, probably irrelevant for us
    }

    [DllImport("user32.dll", CharSet=CharSet.Auto)]
    static extern int SendMessage(
      IntPtr hWnd,      // handle to destination window
      int msg,          // message to send
      int wParam,       // first message parameter 
      ref BUTTON_IMAGELIST lParam   // second message parameter
      );

    [DllImport("comctl32.dll")]
    static extern int DllGetVersion(ref DLLVERSIONINFO dvi
      );

    /// <summary>
    /// Image lists are only honoured on push-button style with the system-drawn flat style, so both
    /// are set before any image is applied.
    /// </summary>
    public XPCheckBox()
    {
      this.Appearance = Appearance.Button;
      // Set through base because the new FlatStyle property hides the setter.
      base.FlatStyle=System.Windows.Forms.FlatStyle.System;
    }

    /// <summary>
    /// Returns the current image.  Image comes from the base CheckBox
    /// class, but we hide it from the designer.
    /// </summary>
    [Browsable(false)]
    public new System.Drawing.Image Image
    {
      get
      {
        return _image;
      }
    }

    /// <summary>
    /// The image to be displayed on the face of the control when it is in a checked state
    /// </summary>
    [Category("Appearance"), Description("The image that will be displayed on the face of the control (even when using XP visual styles)")]
    public System.Drawing.Image CheckedImage
    {
      get
      {
        return this._checkedImage;
      }
      set
      {
        this._checkedImage = value;
        SetImage(this._checkedImage);
      }
    }

    /// <summary>
    /// Same as CheckedImage, but governs the image to be displayed when the control is in an unchecked state
    /// </summary>
    [Category("Appearance"), Description("The image that will be displayed on the face of the control (even when using XP visual styles)")]
    public System.Drawing.Image UncheckedImage
    {
      get
      {
        return this._uncheckedImage;
      }
      set
      {
        this._uncheckedImage = value;
        SetImage(this._uncheckedImage);
      }
    }

    /// <summary>
    /// Hide the inherited FlatStyle property from the designer; the control manages it itself
    /// </summary>
    [Browsable(false)]
    public new FlatStyle FlatStyle
    {
      get
      {
        return base.FlatStyle;
      }
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
      // Reapplies the image when visibility changes, since the image-list message must reach a
      // created window handle.
      this.SetImage(this.Checked ? this.CheckedImage : this.UncheckedImage);
      base.OnVisibleChanged(e);
    }

    /// <summary>
    /// Make the current image be applied to the checkbox based on what FlatStatus we're currently using, and which
    /// version of the commctrl DLL we have available.  If using XP visual styles, this sets the imagelist appropriately
    /// if the common controls DLL is high enough. In any other case, it force the control to not use XP them styles
    /// and just uses the default CheckBox's Image property
    /// </summary>
    /// <param name="image"></param>
    private void SetImage(System.Drawing.Image image)
    {
      //we need at least version 6 on the commctrl DLL to use imagelist images on buttons
      if (this.CommonControlDLLVersion >= 6 && this.FlatStyle == FlatStyle.System)
      {				
        // A null image leaves whatever image list was applied before still showing.
        if (image == null)
          return;

        RECT rect = new RECT();						
        rect.left = 4;
        rect.top = 4;
        rect.right = 4;
        rect.bottom = 4;

        BUTTON_IMAGELIST bimList = new BUTTON_IMAGELIST();
        bimList.uAlign = 4;//center alignment
        bimList.margin = rect;

        //create an imagelist with a single image; this is a semi-efficient way to display a picture
        //on the face of a button, while still using XP visual styles
        this.ImageList = new ImageList();
        this.ImageList.ImageSize = new Size(image.Width, image.Height);
        this.ImageList.Images.Add(image);
        // Reading Handle forces creation of the native image list, which the message requires.
        bimList.himl = this.ImageList.Handle;

        // Sends the image list to the button window; reading this.Handle also creates the window
        // if it does not yet exist.
        SendMessage(this.Handle, 0x1602, 0, ref bimList);
      }
      else
      {										
        // Falls back to standard drawing so the inherited Image property is actually painted;
        // after this the version-6 branch is never taken again, because FlatStyle is no longer
        // System.
        base.FlatStyle = FlatStyle.Standard;
        base.Image = image;
      }		
    }
    protected override void OnCheckedChanged(System.EventArgs e)
    {      
      //swap the images around
      this.SetImage(this.Checked ? this.CheckedImage : this.UncheckedImage);

      base.OnCheckedChanged (e);
    }

    private System.Drawing.Image _checkedImage = null;   
    private System.Drawing.Image _uncheckedImage = null;
    private System.Drawing.Image _image = null; //hide the base class' .Image - we don't need or allow it


    /// <summary>
    /// Determine if the system we're running on has a recent enough version of the commctrl library to use
    /// at least 4 bit deep color icons on buttons.  XP visual styles need at least version 6 of the library
    /// to use the icons we want, if it's lower than that we need to look back a different route.  This 
    /// should be true of XP systems, but version 6 may actually require a separate download for XP users.
    /// </summary>
    private int CommonControlDLLVersion
    {
      get
      {
        DLLVERSIONINFO dv = new DLLVERSIONINFO();
        // DllGetVersion requires cbSize to hold the structure size before the call.
        dv.cbSize = Marshal.SizeOf(typeof(DLLVERSIONINFO));

        // The return code is ignored; if the call fails the major version stays 0 and the fallback
        // path is used.
        DllGetVersion(ref dv);
        return dv.dwMajorVersion;
      }
    }

  }
}
