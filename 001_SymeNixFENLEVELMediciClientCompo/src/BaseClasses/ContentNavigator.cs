/*
 * Base for a page-navigation coordinator: subclasses implement page switching, dialog windows and
 * change notification, while this class holds the current and previous page types and three events
 * that pages subscribe to. Derived code raises the events through the protected virtual raisers,
 * and pages detach themselves from OnNavigateTo with RemoveHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses
{
    public abstract class ContentNavigator
    {
        public Pages CurrentPageType { get; set; }
        public Pages FromPageType { get; set; }

        #region Events

        public event OnRequestToNavigateEventHandler OnRequestToNavigate;
        public event OnNavigateToEventHandler OnNavigateTo;
        public event Common.OnDispatchChangesEventHandler OnDispatchChanges;

        protected virtual void OnNavigateToChanged(object sender, ContentNavigationEventArgs e)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot leave a null to invoke; the navigator itself is passed as sender,
            // not the incoming sender.
            OnNavigateToEventHandler handler = this.OnNavigateTo;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnRequestToNavigateChanged(object sender, ContentNavigationEventArgs e)
        {
            OnRequestToNavigateEventHandler handler = this.OnRequestToNavigate;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnDispatchChangesRequest(object sender, Common.DispatchChangesEventArgs e)
        {
            // Unlike the two navigation raisers, this one forwards the original sender rather than
            // the navigator.
            Common.OnDispatchChangesEventHandler handler = this.OnDispatchChanges;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public void RemoveHandler(BasePage Page)
        {
            if (OnNavigateTo == null)
                return;

            // Every subscription whose Target is this page instance is removed, however many times
            // it was added; a null Page would match handlers on static methods, whose Target is
            // null.
            List<Delegate> InvocationList = OnNavigateTo.GetInvocationList().ToList();
            List<Delegate> ToRemove = InvocationList.FindAll(p => p.Target == Page);
            ToRemove.ForEach(d => OnNavigateTo -= (OnNavigateToEventHandler)d);
        }
        #endregion

        #region Abstract methods
        public abstract bool GotoPage(BasePage SourcePage, Pages MainPage, Pages LeftPage = Pages.EMPTY_PAGE, Pages RightPage = Pages.EMPTY_PAGE);
        public abstract TOutput ShowWindow<TInput, TOutput>(enWindows Window, TInput InputValue);
        public abstract void NotifyChanges(object sender, Common.DispatchChangesEventArgs e);
        #endregion
    }
}
