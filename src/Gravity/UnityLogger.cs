/*
 * A per-type logger that writes through Unity's Debug log. Each call first checks its level
 * against the static logLevel shared by all instances, then checks the type-name filter. A message
 * that passes is prefixed with its level and the full type name before args are formatted in. The
 * exception overloads add no prefix and log the exception object itself.
 */
using System;
using UnityEngine;

namespace Gravity
{

	public class UnityLogger : ILogger
	{
        public enum LogLevel
        {
            Trace,
            Debug,
            Info,
            Warn,
            Error,
            Fatal
        }

        /// <summary>
        /// Shared by all loggers. A method logs only when its level is at or above this one, so
        /// with the default of Error only the Error and Fatal methods output anything.
        /// </summary>
        private static LogLevel logLevel = LogLevel.Error;

        /// <summary>
        /// An empty filter lets every type through. Otherwise only loggers whose full type name
        /// contains it pass, compared case-sensitively. For example, "Gravity" matches
        /// Gravity.DravoRo.ServerServiceWrapper.
        /// </summary>
        private static string typeFilter = string.Empty;

		string typeName;

		public UnityLogger( Type type)
		{
			this.typeName = type.FullName;
		}

		private bool CheckFilter()
		{
			if(string.IsNullOrEmpty(typeFilter))
			{
				return true;
			}

			if(typeName.Contains(typeFilter))
			{
				return true;
			}

			return false;
		}

		private string UpdateFormatString(LogLevel level, string format)
		{
			// The enum formats by name, so Warn with "Replace replace {0}" becomes
			// "Warn|Gravity.NetworkMessageHandlers|Replace replace {0}". The {0} is filled from
			// args afterwards.
			format = string.Format("{0}|{1}|{2}",level,typeName,format);
			return format;
		}

		public void Trace (string format, params object[] args)
		{
            if( logLevel > LogLevel.Trace)
            {
                return;
            }

			if (!CheckFilter ()) {
				return;
			}
            format = UpdateFormatString(LogLevel.Trace, format);
            UnityEngine.Debug.LogFormat (format, args);
		}

		public void Debug(string format, params object[] args)
		{
            if (logLevel > LogLevel.Debug)
            {
                return;
            }

			if (!CheckFilter ()) {
				return;
			}

            format = UpdateFormatString(LogLevel.Debug, format);

			UnityEngine.Debug.LogFormat (format, args);
		}

		public void Info(string format, params object[] args)
		{
            if (logLevel > LogLevel.Info)
            {
                return;
            }

			if (!CheckFilter ()) {
				return;
			}

            format = UpdateFormatString(LogLevel.Info, format);
			UnityEngine.Debug.LogFormat (format, args);
		}

		public void Warn(string format, params object[] args)
		{
            if (logLevel > LogLevel.Warn)
            {
                return;
            }

			if (!CheckFilter ()) {
				return;
			}

            format = UpdateFormatString(LogLevel.Warn, format);

            // Warn goes to Unity's warning channel; Error and Fatal both go to the error channel.
            UnityEngine.Debug.LogWarningFormat (format, args);
		}

		public void Error(string format, params object[] args)
		{
            if (logLevel > LogLevel.Error)
            {
                return;
            }

			if (!CheckFilter ()) {
				return;
			}

            format = UpdateFormatString(LogLevel.Error, format);

            UnityEngine.Debug.LogErrorFormat (format, args);
		}

		public void Error ( Exception ex)
		{
			if (logLevel > LogLevel.Error) {
				return;
			}

			if (!CheckFilter ()) {
				return;
			}

			// Goes through the same level and filter checks as the string overloads before the
			// exception is logged.
			UnityEngine.Debug.LogException (ex);
		}

		public void Fatal(string format, params object[] args)
		{
            // No level is above Fatal, so this check always passes and only the filter can drop a
            // fatal message.
            if (logLevel > LogLevel.Fatal)
            {
                return;
            }
			if (!CheckFilter ()) {
				return;
			}

            format = UpdateFormatString(LogLevel.Fatal, format);

            UnityEngine.Debug.LogErrorFormat (format, args);
		}

		public void Fatal(Exception ex)
		{
			if (logLevel >  LogLevel.Fatal) {
				return;
			}

			if (!CheckFilter ()) {
				return;
			}
            
			UnityEngine.Debug.LogException (ex);
		}
	}
}
