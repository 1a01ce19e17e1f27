/*
 * Wraps a log4net ILog for debug, error and info messages, dropping any call whose message or
 * format string is null or empty.
 */
using System;
using System.Runtime.Remoting.Messaging;


namespace PELDERIX.POST.Utility
{
    /// <summary>
    /// log4net 
    /// </summary>
    public class Logger
    {
        private log4net.ILog _logger;

        /// <summary>
        /// Every method writes through this one ILog.
        /// </summary>
        public Logger(log4net.ILog log)
        {
            _logger = log;
        }

        public void Debug(string val)
        {
            if (!string.IsNullOrEmpty(val))
                _logger.Debug(val);
        }

        public void Debug(string val, Exception ex)
        {
            // A null or empty message also discards the exception passed with it.
            if (!string.IsNullOrEmpty(val))
                _logger.Debug(val, ex);
        }

        public void DebugFormat(string format, params object[] val)
        {
            if (!string.IsNullOrEmpty(format))
            {
                // Without arguments the format text is logged as-is through the plain call, so
                // braces in it are not treated as placeholders.
                if (val == null || val.Length == 0)
                    _logger.Debug(format);
                else
                    _logger.DebugFormat(format, val);
            }
        }

        public void Error(string val)
        {
            if (!string.IsNullOrEmpty(val))
                _logger.Error(val);
        }

        public void Error(string val, Exception ex)
        {
            if (!string.IsNullOrEmpty(val))
                _logger.Error(val, ex);
        }

        public void ErrorFormat(string format, params object[] val)
        {
            if (!string.IsNullOrEmpty(format))
            {
                // Same plain-call fallback as DebugFormat.
                if (val == null || val.Length == 0)
                    _logger.Error(format);
                else
                    _logger.ErrorFormat(format, val);
            }
        }

        public void Info(string val)
        {
            if (!string.IsNullOrEmpty(val))
                _logger.Info(val);
        }

        public void Info(string val, Exception ex)
        {
            if (!string.IsNullOrEmpty(val))
                _logger.Info(val, ex);
        }

        public void InfoFormat(string format, params object[] val)
        {
            if (!string.IsNullOrEmpty(format))
            {
                if (val == null || val.Length == 0)
                    _logger.Info(format);
                else
                    _logger.InfoFormat(format, val);
            }
        }
    }
}
