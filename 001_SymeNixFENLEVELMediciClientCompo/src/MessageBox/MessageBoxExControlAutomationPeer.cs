/*
 * Gives MessageBoxExControl a UI Automation peer that reports its class name.
 */
using System.Windows;
using System.Windows.Automation.Peers;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox
{
    internal class MessageBoxExControlAutomationPeer : UIElementAutomationPeer
    {
        public MessageBoxExControlAutomationPeer(MessageBoxExControl owner)
            : base(owner)
        {
        }

        protected override string GetClassNameCore()
        {
            // Automation clients see this fixed string as the control's class name.
            return "MessageBoxExControl";
        }
    }
}
