/*
 * Small shared shapes: a success flag with messages for API replies, the registration payload, and
 * an interface with a single Commit method.
 */
using System.Collections.Generic;

namespace Expand.Services
{
    public class Result<T>
    {
        public bool Succeeded { get; set; }
        /// <summary>
        /// Starts as an empty list, so Messages is not null when a reply omits it.
        /// </summary>
        public List<string> Messages { get; set; } = new List<string>();
    }

    public class RegisterRequest
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Password { get; set; }
        public string PhoneNumber { get; set; }
    }

    public interface ICrossAutofillManager
    {
        void Commit();
    }
}
