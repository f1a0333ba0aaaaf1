/*
 * Handler signature taking the sender and a TemplateNotaCommandEventArgs from the _CustomControls
 * namespace.
 */
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls._CustomControls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls
{
    public delegate void OnTemplateNotaCommandEventHandler(object sender, TemplateNotaCommandEventArgs e);
}
