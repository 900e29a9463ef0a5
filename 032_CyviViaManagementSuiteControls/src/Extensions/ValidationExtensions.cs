/*
 * Lets code show and clear a validation error on any element on demand, without a real data field
 * behind it. SetValidation binds the element's Tag two-way to a new CustomValidation that holds
 * the message. RaiseValidationError and ClearValidationError find that binding, set its
 * ShowErrorMessage flag and push Tag back to the source, and the setter then either throws or
 * returns, which makes the binding report or drop the error. SetValidation must run first; without
 * it the other two find no binding and do nothing.
 */
using System.Windows;
using System.Windows.Data;

namespace CyviVia.ManagementSuite.Controls.Extensions
{
    /// <summary>
    /// Calling SetValidation again replaces both the binding and its source, so an error that was
    /// raised goes back to hidden until it is raised again.
    /// </summary>
    public static class ValidationExtensions
    {
        /// <summary>
        /// Implements Silverlight Data Validation via a Binding to the FrameworkElement.Tag property.
        /// </summary>
        /// <param name="frameworkElement">The element to validate</param>
        /// <param name="message">The validation error message, if validation does not pass.</param>
        public static void SetValidation(this FrameworkElement frameworkElement, string message)
        {
            // Create a CustomValidation class which contains our custom validation logic
            // and the ValidationError property
            CustomValidation validation = new CustomValidation(message);

            // Create a Binding to the ValidationError Property of our validation class
            Binding binding = new Binding("ValidationError")
            {
                // Use two-way binding mode since ValidationError can be changed via logic
                // in the CustomValidatioClass
                Mode = BindingMode.TwoWay,

                // Notify the binding that validation errors should be raised
                NotifyOnValidationError = true,

                // Raise a validation error if exception is thrown when the binding source
                // is upated from the UI.  This exception will be thrown by the logic in our
                // CustomValidation class.
                ValidatesOnExceptions = true,

                // Set the source of the binding to our CustomValidation class
                Source = validation
            };

            // Set the binding on the frameworkElement (i.e. the UI control) to the binding
            // we just created.
            frameworkElement.SetBinding(FrameworkElement.TagProperty, binding);
        }

        /// <summary>
        /// Raise the validation error via binding update.
        /// </summary>
        /// <param name="frameworkElement">The element to raise the error on.</param>
        public static void RaiseValidationError(this FrameworkElement frameworkElement)
        {
            // Tag is the property SetValidation binds. If some other binding sits on Tag, the cast
            // below fails, because the data item must be a CustomValidation.
            BindingExpression expression = frameworkElement.GetBindingExpression(FrameworkElement.TagProperty);
            // Trace: with the flag set to true, UpdateSource writes Tag's value into
            // ValidationError, the setter throws ValidationException(message), and
            // ValidatesOnExceptions turns that exception into a visible error.
            if (expression != null)
            {
                // Explicitly Show the Error Message
                ((CustomValidation)expression.DataItem).ShowErrorMessage = true;
                // Update the Source Binding - This will re-validate the Binding, 
                // showing an error and adjusting the buttons to reflect teh error.
                // Even though we've explicitly set the error, the data is still
                // revalidated.
                expression.UpdateSource();
            }
        }

        /// <summary>
        /// Clear the validation error via binding update.
        /// </summary>
        /// <param name="frameworkElement"></param>
        public static void ClearValidationError(this FrameworkElement frameworkElement)
        {
            BindingExpression expression = frameworkElement.GetBindingExpression(FrameworkElement.TagProperty);
            // The flag is reset before the update, so the setter returns normally and the binding
            // drops the error it showed earlier.
            if (expression != null)
            {
                // Explicitly do not show the Error Message
                ((CustomValidation)expression.DataItem).ShowErrorMessage = false;
                // Update the Source Binding - This will re-validate the Binding, 
                // NOT showing an error and adjusting the buttons to reflect there
                // is no error.
                expression.UpdateSource();
            }
        }
    }
}
