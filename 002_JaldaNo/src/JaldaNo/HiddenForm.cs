/*
 * A zero-size, borderless, minimized form that forwards system power mode changes to the handler
 * given at construction.
 */
using Microsoft.Win32;
using System.Windows.Forms;
using System.Runtime.Versioning;

namespace JaldaNo;

[SupportedOSPlatform("windows")]
public partial class HiddenForm : Form
{
    private readonly PowerModeChangedEventHandler _onPowerModeChanged;

    public HiddenForm(PowerModeChangedEventHandler onPowerModeChanged)
    {
        InitializeComponent();

        _onPowerModeChanged = onPowerModeChanged;
    }

    private void HiddenForm_Load(object sender, EventArgs e)
    {
        // Subscribed on Load and removed on FormClosing, so the handler is attached only while the
        // form is open.
        SystemEvents.PowerModeChanged += _onPowerModeChanged;
    }

    private void HiddenForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        SystemEvents.PowerModeChanged -= _onPowerModeChanged;
    }
}
