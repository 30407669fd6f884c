using System.Windows.Forms;

namespace torneTec.PlatformManagement.CoreAdapter
{
    /// <summary>
    /// Method that handles the online help request event.
    /// </summary>
    /// <param name="args">The arguments of the event handler.</param>
    public delegate void OnHelpRequestEventHandler(HelpEventArgs args);
}
