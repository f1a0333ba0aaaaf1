/*
 * Handler signature taking the sender and a ClassificazioneCommandEventArgs from the
 * _CustomControls namespace.
 */
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls._CustomControls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls
{
    public delegate void OnClassificazioneCommandEventHandler(object sender, ClassificazioneCommandEventArgs e);
}
