/*
 * Defines three exception types that pass their message to System.Exception and carry no other
 * data, so callers tell the cases apart by type alone.
 */
using System;

namespace Synotec.Common.ServiceModel.Mobile
{
    public class DeviceLimitException : System.Exception
    {
        public DeviceLimitException(string message)
           : base(message)
        {

        }
    }
    
    public class UserLimitException : System.Exception
    {
        public UserLimitException(string message)
           : base(message)
        {

        }
    }

    public class AccountSuspendedException : System.Exception
    {
        public AccountSuspendedException(string message)
           : base(message)
        {

        }
    }
}
