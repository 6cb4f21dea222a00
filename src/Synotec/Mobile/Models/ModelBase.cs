/*
 * Gives models a list of validation messages, each tied to a property name and carrying a level,
 * and derives validity from that list. Only Error-level messages make the model as a whole
 * invalid, while a message of any level marks its property invalid.
 */
using Synotec.Mobile.ViewModels;
using LiteDB;
using SQLite;

namespace Synotec.Mobile.Models
{
    /// <summary>
    /// A base for Models including validation support.
    /// </summary>
    public abstract class ModelBase
    {
        [Ignore, BsonIgnore]
        public EnhancedObservableCollection<ValidationMessage> Messages { get; private set; }

        public ModelBase()
        {
            Messages = new EnhancedObservableCollection<ValidationMessage>();
        }

        [Ignore, BsonIgnore]
        public bool IsValid => Messages.Count == 0 || Messages.FindAll(m => m.Level == ValidationLevel.Error).Count == 0;

        /// <summary>
        /// Records an error message that concerns the model as a whole.
        /// </summary>
        protected void RaiseOnError(string message)
        {
            // The empty property name means IsPropertyValid(string.Empty) returns false once any
            // model-wide error has been raised.
            Messages.Add(new ValidationMessage(string.Empty, message, ValidationLevel.Error));
        }

        public string GetAllErrors()
        {
            var text = "";
            var error = Messages.FindAll(m => m.Level == ValidationLevel.Error);
            if (error.Count > 0)
            {
                foreach (var msg in error)
                {
                    // Each error is followed by CRLF, so the text ends with a line break. With no
                    // errors, the result is an empty string.
                    text += msg.Message + "\r\n";
                }
            }

            return text;
        }

        public bool IsPropertyValid(string propertyName)
        {
            // Counts messages of every level, so a warning alone makes the property invalid even
            // while IsValid stays true.
            return Messages.FindAll(m => m.PropertyName == propertyName).Count == 0;
        }
    }

    public class ValidationMessage
    {
        /// <summary>
        /// This constructor leaves Level at the enum's default value.
        /// </summary>
        public ValidationMessage(string propertyName, string message)
        {
            PropertyName = propertyName;
            Message = message;
        }

        public ValidationMessage(string propertyName, string message, ValidationLevel level) : this(propertyName, message)
        {
            Level = level;
        }

        public string PropertyName { get; private set; }
        public string Message { get; private set; }
        public ValidationLevel Level { get; private set; }
    }
}
