/*
 * A binding source whose ValidationError setter throws a ValidationException carrying the stored
 * message while ShowErrorMessage is true. Its getter always returns null.
 */
using System.ComponentModel.DataAnnotations;

namespace CyviVia.ManagementSuite.Controls
{
    public class CustomValidation
    {
        private string message;

        public CustomValidation(string message)
        {
            this.message = message;
        }
        public object ValidationError
        {
            get { return null; }
            set
            {
                if (ShowErrorMessage)
                    throw new ValidationException(message);
            }
        }
        public bool ShowErrorMessage { get; set; }
    }
} 
