/*
 * A user control whose only own state is a BaseModel dependency property, registered without
 * metadata, so it stays null until a binding or caller sets it.
 */
using System.Windows;
using System.Windows.Controls;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.UserControls
{
    /// <summary>
    /// Interaction logic for UCUltimaModifica.xaml
    /// </summary>
    public partial class UCUltimaModifica : UserControl
    {
        public static readonly DependencyProperty BaseModelProperty = DependencyProperty.Register("BaseModel", typeof(BaseModel), typeof(UCUltimaModifica));

        public BaseModel BaseModel
        {
            get { return (BaseModel)GetValue(BaseModelProperty); }
            set { SetValue(BaseModelProperty, value); }
        }

        public UCUltimaModifica()
        {
            InitializeComponent();
        }
    }
}
