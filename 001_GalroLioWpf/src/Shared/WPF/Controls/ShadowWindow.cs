/*
 * Borderless, transparent, non-focusable window that draws a faint white panel with a black drop
 * shadow behind an owner window. It holds flags that ShadowBuilder's event handlers use to
 * coordinate delayed showing and resizing. The constructor builds the visuals off-screen, and Init
 * sizes the window to the owner before it is first shown.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace GalroLio.Wpf.Shared.WPF.Controls;

[Obfuscation(Exclude = true, ApplyToMembers = true)]
public class ShadowWindow : Window
{
    #region private fields

    private bool _isClosed;
    private bool _isBeforeResize;
    private bool _isBeforeLocation;

    #endregion

    #region public properties

    /// <summary>
    /// Setting this to true also clears IsAfterShadowShowing, so a reveal still waiting for its
    /// delay will find nothing to do.
    /// </summary>
    public bool IsClosed
    {
        get => _isClosed;

        set
        {
            _isClosed = value;
            if (_isClosed) IsAfterShadowShowing = false;
        }
    }

    /// <summary>
    /// Read-once flag: the getter returns the value and resets it, so a second read returns false
    /// until it is set again.
    /// </summary>
    public bool IsBeforeResize
    {
        get
        {
            bool result = _isBeforeResize;
            _isBeforeResize = false;
            return result;
        }
        set => _isBeforeResize = value;
    }

    public bool IsBeforeLocation
    {
        get
        {
            bool result = _isBeforeLocation;
            _isBeforeLocation = false;
            return result;
        }
        set => _isBeforeLocation = value;
    }

    public bool IsAfterShadowShow { get; set; }

    public bool IsAfterShadowShowing { get; set; }

    /// <summary>
    /// The window this shadow belongs to, used by ToString.
    /// </summary>
    public Window ParentShadow { get; set; }

    #endregion

    #region public methods

    public override string ToString()
    {
        if (ParentShadow != null)
            return "Owner Window: '" + ParentShadow.Title + "'  (" + ParentShadow.Name + " " + new System.Windows.Interop.WindowInteropHelper(ParentShadow).Handle + ")";

        return base.ToString();
    }

    #endregion
    #region constructors

    /// <summary>
    /// The grid is inset by size on the left, right and bottom only, leaving room for the blur.
    /// Starting at -2000 keeps the window off-screen until it is positioned.
    /// </summary>
    public ShadowWindow(Window owner, double size)
    {
        var grid = new Grid
        {
            Margin = new Thickness(size, 0, size, size), 
            Background = new SolidColorBrush(Colors.White)
        };
        var effect = new DropShadowEffect
        {
            Color = Colors.Black, 
            ShadowDepth = 3, 
            BlurRadius = 20

        };
        grid.Effect = effect;
        grid.Opacity = 0.3;
        Left = -2000;
        Top = -2000;
        ResizeMode = ResizeMode.CanResize;
        AllowsTransparency = true;
        ShowInTaskbar = false;
        WindowStyle = WindowStyle.None;
        Content = grid;
        Background = null;
        Focusable = false;
        Topmost = owner.Topmost;
        ParentShadow = owner;
    }
    /// <summary>
    /// For a 400x300 owner with size 25, the window becomes 450x325 at (-450,-325): fully
    /// off-screen and collapsed.
    /// </summary>
    public void Init(Window owner, double size)
    {
        double width = owner.ActualWidth;
        double height = owner.ActualHeight;
        Width = width + size * 2;
        Height = height + size;
        Left = -Width;
        Top = -Height;
        Visibility = Visibility.Collapsed;
    }

    #endregion
}
