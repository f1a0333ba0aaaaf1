/*
 * Typed BaseStandardWindow that takes an input and returns OutputParameter from ShowDialog; the
 * input constructor pre-creates that output for value types and types with a parameterless
 * constructor, otherwise it stays null.
 */
using System;
using System.Windows;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses
{
    public class  BaseStandardWindow<TInput, TOutput>: BaseStandardWindow
    {
        public TInput InputParameter { get; set; }
        public TOutput OutputParameter { get; set; }

        public BaseStandardWindow()
        {
        }

        public BaseStandardWindow(TInput InputParameter)
        {
            this.InputParameter = InputParameter;
            Type thispars = typeof(TOutput);

            // if value type, or has a constructor with no parameters
            if (thispars.IsValueType || thispars.GetConstructor(Type.EmptyTypes) != null)
            {
                OutputParameter = Activator.CreateInstance<TOutput>();
            }
            else if (thispars == typeof(string))
            {
                OutputParameter = default(TOutput);
            }
        }

        public new TOutput ShowDialog(bool IsDialog = true, Window ownerPass = null)
        {
            base.ShowDialog(IsDialog, ownerPass);
            // Modal calls return after the window closes; with IsDialog false the value is
            // returned immediately.
            return OutputParameter;
        }        
    }
}
