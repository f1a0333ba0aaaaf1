/*
 * A popup control that shows a title and a BaseModel at a given point. ShowPopUp sets all three
 * dependency properties, shifting the point first, and only then opens or closes the PopUp
 * element, so the new values are already in place when IsOpen changes.
 */
using System.Windows;
using System.Windows.Controls;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.UserControls
{
    public partial class UCPopUpProprietaDelDato : UserControl
    {
        public static readonly DependencyProperty BaseModelProperty = DependencyProperty.Register("BaseModel", typeof (BaseModel), typeof (UCPopUpProprietaDelDato));
        public BaseModel BaseModel
        {
            get { return (BaseModel)GetValue(BaseModelProperty); }
            set { SetValue(BaseModelProperty, value); }
        }

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof (string), typeof (UCPopUpProprietaDelDato));
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty DrawPointProperty = DependencyProperty.Register("DrawPoint", typeof (Point), typeof (UCPopUpProprietaDelDato));
        public Point DrawPoint
        {
            get { return (Point)GetValue(DrawPointProperty); }
            set { SetValue(DrawPointProperty, value); }
        }

        public UCPopUpProprietaDelDato()
        {
            InitializeComponent();
        }

        public void ShowPopUp(string titolo, BaseModel baseModel, Point drawPoint, bool isOpen)
        {
            Title = titolo;

            // Point is a struct, so this shifts only the local copy: a caller's (10, 20) ends up
            // as (125, 75) in DrawPoint, while the caller's own variable is unchanged.
            drawPoint.X = drawPoint.X + 115;
            drawPoint.Y = drawPoint.Y + 55;

            DrawPoint = drawPoint;
            BaseModel = baseModel;

            PopUp.IsOpen = isOpen;
        }
    }
}
