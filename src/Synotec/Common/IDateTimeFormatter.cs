/*
 * Formats a DateTime as a short date, time or date and time; when isUtc is omitted it is true.
 */
using System;

namespace Synotec.Common
{
    public interface IDateTimeFormatter
    {
        string ToShortDate(DateTime dateTime, bool isUtc = true);

        string ToShortTime(DateTime dateTime, bool isUtc = true);

        string ToShortDateTime(DateTime dateTime, bool isUtc = true);
    }
}
