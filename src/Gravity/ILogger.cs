/*
 * Logging contract with six levels that each take a format string and arguments; only Error and
 * Fatal also accept an Exception directly.
 */
using System;

namespace Gravity
{
    public interface ILogger
    {
        void Trace(string format, params object[] args);
        void Info(string format, params object[] args);
        void Debug(string format, params object[] args);
        void Warn(string format, params object[] args);
        void Error(string format, params object[] args);
        void Fatal(string format, params object[] args);

        void Error(Exception ex);
        void Fatal(Exception ex);
    }
}
