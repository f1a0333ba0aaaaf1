/*
 * Carries data for a content navigation event: a cancel flag a handler can set, the from and to
 * pages, left and right pages with flags marking whether each changed, and a main Pages value.
 */
using System;
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses
{
    public class ContentNavigationEventArgs: EventArgs
    {
        public Boolean CancelNavigation { get; set; }
        public BasePage FromPage { get; set; }
        public BasePage ToPage { get; set; }
        public Boolean IsToPageChanged { get; set; }
        public BasePage LeftPage { get; set; }
        public Boolean IsLeftPageChanged { get; set; }
        public BasePage RightPage { get; set; }
        public Boolean IsRightPageChanged { get; set; }
        public Pages MainPage { get; set; }
    }
}
