using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{

  /// <summary>
  /// A .NET Button that shows an image on its face also under XP visual styles (the sibling of
  /// XPCheckBox): with version 6 of the common controls the image goes to the button as an image
  /// list, otherwise the button is drawn in the standard style with the image.
  /// </summary>
  public class XPButton : Button
  {
    struct RECT
    {
      public int left, top, right, bottom;
    }

    struct BUTTON_IMAGELIST
    {
      public IntPtr himl;	//handle to an imagelist
      public RECT margin;	//margin around the image
      public int uAlign;	//alignment of the image
    }

    struct DLLVERSIONINFO
    {
      public int cbSize;
      public int dwMajorVersion;
      public int dwMinorVersion;
      public int dwBuildNumber;
      public int dwPlatformID;
    }

    [DllImport("user32.dll", CharSet=CharSet.Auto)]
    static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref BUTTON_IMAGELIST lParam);

    [DllImport("comctl32.dll")]
    static extern int DllGetVersion(ref DLLVERSIONINFO dvi);

    public XPButton()
    {
      base.FlatStyle = System.Windows.Forms.FlatStyle.System;
    }

    /// <summary>
    /// The image displayed on the face of the button.
    /// </summary>
    [Category("Appearance"), Description("The image that will be displayed on the face of the control (even when using XP visual styles)")]
    public Image XPImage
    {
      get
      {
        return _xpImage;
      }
      set
      {
        _xpImage = value;
        SetImage(_xpImage);
      }
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
      SetImage(_xpImage);
      base.OnVisibleChanged(e);
    }

    private void SetImage(Image image)
    {
      if (image == null)
        return;

      if (CommonControlDLLVersion >= 6 && base.FlatStyle == FlatStyle.System)
      {
        BUTTON_IMAGELIST bimList = new BUTTON_IMAGELIST();
        bimList.uAlign = 4;//center alignment
        bimList.margin.left = bimList.margin.top = bimList.margin.right = bimList.margin.bottom = 4;

        ImageList = new ImageList();
        ImageList.ImageSize = new Size(image.Width, image.Height);
        ImageList.Images.Add(image);
        bimList.himl = ImageList.Handle;

        SendMessage(Handle, 0x1602, 0, ref bimList);
      }
      else
      {
        base.FlatStyle = FlatStyle.Standard;
        base.Image = image;
      }
    }

    private int CommonControlDLLVersion
    {
      get
      {
        DLLVERSIONINFO dv = new DLLVERSIONINFO();
        dv.cbSize = Marshal.SizeOf(typeof(DLLVERSIONINFO));
        DllGetVersion(ref dv);
        return dv.dwMajorVersion;
      }
    }

    private Image _xpImage = null;
  }
}
