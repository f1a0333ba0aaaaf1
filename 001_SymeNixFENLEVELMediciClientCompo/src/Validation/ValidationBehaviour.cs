/*
 * Behavior that marks an element for validation, holds its rules, and shows or clears error
 * adorners. The static Validate method finds the marked elements in a container's visual tree and
 * runs each element's enabled rules in order. On the first failure it adds a ValidationAdorner and
 * collects the message. Focusing an element, or calling ClearValidateAdorner, removes the
 * adorners. Exceptions are shown through MessageBoxEx instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Interactivity;
using System.Globalization;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Validation
{
    public class ValidationBehaviour : Behavior<UIElement>
    {
        #region Public Poperties

        public static readonly DependencyProperty ValidationRulesProperty = DependencyProperty.Register("ValidationRules", typeof(List<BaseValidator>), typeof(ValidationBehaviour), new UIPropertyMetadata(null));
        /// <summary>
        /// Validate and ClearValidateAdorner read this flag with ReadLocalValue, so only elements
        /// where it was set locally to true are visited.
        /// </summary>
        public static readonly DependencyProperty IsToValidateProperty = DependencyProperty.RegisterAttached("IsToValidate", typeof(bool), typeof(ValidationBehaviour), new UIPropertyMetadata(null));
        public List<BaseValidator> ValidationRules
        {
            get { return (List<BaseValidator>)GetValue(ValidationRulesProperty); }
            set { SetValue(ValidationRulesProperty, value); }
        }

        public static bool IsToValidate(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsToValidateProperty);
        }

        public static void IsToValidate(DependencyObject obj, bool value)
        {
            obj.SetValue(IsToValidateProperty, value);
        }
        #endregion Public Poperties

        #region Constructor

        public ValidationBehaviour()
        {
            // Each instance gets its own list here rather than a metadata default, so rules added
            // in XAML are not shared between behaviours.
            ValidationRules = new List<BaseValidator>();
        }

        #endregion Constructor

        #region Protected Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            // Marks the element for container-wide validation. OnDetaching resets the flag to
            // false, which the searches then skip.
            AssociatedObject.SetValue(IsToValidateProperty, true);
            AssociatedObject.GotFocus += this.AssociatedObject_GotFocus;
        }

        void AssociatedObject_GotFocus(object sender, RoutedEventArgs e)
        {
            // The error marker disappears as soon as the user focuses the field to correct it.
            RemoveAdornerLayer(this.AssociatedObject);
        }

        protected override void OnDetaching()
        {
            try
            {
                base.OnDetaching();
                AssociatedObject.SetValue(IsToValidateProperty, false);
                AssociatedObject.GotFocus -= this.AssociatedObject_GotFocus;
            }
            catch(ThrownException t)
            {
                MessageBoxEx.ShowError(t);
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
            }
        }
        #endregion Protected Methods

        #region Puplic Methods
        /// <summary>
        /// Forces the revalidation of all Children Validation Behavior to the Dependency Object
        /// </summary>
        /// <param name="Container">Container Dependency Object</param>
        public static List<string> Validate(DependencyObject Container)
        {
            List<string> result = new List<string>();
            try
            {
                var nodes = Container.FindVisualChildren<UIElement>().ToList().FindAll(child => child.ReadLocalValue(IsToValidateProperty) != DependencyProperty.UnsetValue && (bool)child.ReadLocalValue(IsToValidateProperty));
                nodes.ForEach(delegate(UIElement e)
                {

                    // Old markers are cleared first, so an element that now passes loses its
                    // marker and a failing element shows only one.
                    RemoveAdornerLayer(e);

                    // First throws when no ValidationBehaviour is attached to the element. That
                    // exception reaches the outer catch, and the remaining elements are not
                    // checked.
                    var validationBehavior = Interaction.GetBehaviors(e).First(b => b is ValidationBehaviour) as ValidationBehaviour;

                    if (validationBehavior == null) return;

                    // Rules run in list order, and rules whose IsValidationEnabled is false are
                    // skipped.
                    var rules = validationBehavior.ValidationRules.Where(v => v.IsValidationEnabled).ToList();

                    foreach (var rule in rules)
                    {
                        // The element itself is passed as the value, so the rules read dependency
                        // properties from it.
                        var validationResult = rule.Validate(e, CultureInfo.CurrentCulture);
                        if (validationResult.IsValid) continue;
                        AddAdornerLayer(e, validationResult.ErrorContent);
                        result.Add(validationResult.ErrorContent.ToString());
                        // Only the first failing rule adds a marker and a message, so three
                        // failing fields yield three messages.
                        break;
                    }
                });
            }
            catch (ThrownException t)
            {
                MessageBoxEx.ShowError(t);
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
            }
            // An empty list means every checked element passed. After an exception, the list holds
            // only the messages gathered before it.
            return result;
        }

        private static void AddAdornerLayer(UIElement element, object errorContent)
        {
            try
            {
                var adorners = AdornerLayer.GetAdornerLayer(element);
                var adr = new ValidationAdorner(element, errorContent);
                // Clicking the icon removes only that adorner.
                adr.MouseDown += (sender, args) => adorners.Remove(adr);
                adorners.Add(adr);
            }
            catch (ThrownException t)
            {
                MessageBoxEx.ShowError(t);
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
            }
        }

        private static void RemoveAdornerLayer(UIElement element)
        {
            try
            {
                var adorners = AdornerLayer.GetAdornerLayer(element);
                if (adorners == null)
                    return;
                var adrs = adorners.GetAdorners(element);
                if (adrs == null || !adrs.Any())
                    return;
                var adorn = adorners.GetAdorners(element);
                if (adorn == null)
                    return;
                // Only ValidationAdorner instances are removed; any other adorners on the element
                // stay.
                var listAdorners = adorn.Where(d => d is ValidationAdorner).ToList();
                if (listAdorners.Any())
                    listAdorners.ToList().ForEach(a => adorners.Remove(a));

            }
            catch (ThrownException t)
            {
                MessageBoxEx.ShowError(t);
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
            }
        }

        public static void ClearValidateAdorner(DependencyObject Container)
        {
            try
            {
                // Selects the same elements as Validate, but runs no rules.
                var nodes = Container.FindVisualChildren<UIElement>().ToList().FindAll(child => child.ReadLocalValue(IsToValidateProperty) != DependencyProperty.UnsetValue && (bool)child.ReadLocalValue(IsToValidateProperty));
                nodes.ForEach(RemoveAdornerLayer);
            }
            catch (ThrownException t)
            {
                MessageBoxEx.ShowError(t);
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
            }
        }
        #endregion Puplic Methods
    }
}
