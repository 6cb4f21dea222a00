/*
 * Lets an object attach its own context to an exception's Data.
 */
using System;

namespace Synotec.Mobile.Abstraction
{
    public interface IErrorContext
    {
        void AddContextToExceptionData(Exception e);
    }
}
