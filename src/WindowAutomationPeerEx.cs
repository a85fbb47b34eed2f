/*
 * The automation peer that the folder selection window hands to UI automation; it reports the
 * window as a plain window peer does.
 */
using System.Windows;
using System.Windows.Automation.Peers;

namespace mileto
{
    public class WindowAutomationPeerEx : WindowAutomationPeer
    {
        public WindowAutomationPeerEx(Window owner) : base(owner)
        {
        }
    }
}
