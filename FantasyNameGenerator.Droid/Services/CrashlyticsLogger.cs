/*
 * Forwards Serilog events to Firebase Crashlytics. Each event's message is rendered with the
 * format provider given at construction and written to the Crashlytics log with a level prefix.
 * For Error and Fatal events, an attached exception is also recorded as a Java throwable. Verbose
 * events are dropped.
 */
using System;
using Serilog.Core;
using Serilog.Events;

using Firebase.Crashlytics;
using Java.Lang;

namespace FantasyNameGenerator.Droid.Services
{
    public class CrashlyticsLogger : ILogEventSink
    {
        /// <summary>
        /// Passed unchanged to RenderMessage, so it decides how values inside message templates are
        /// formatted.
        /// </summary>
        private readonly IFormatProvider _formatProvider;

        public CrashlyticsLogger(IFormatProvider formatProvider)
        {
            _formatProvider = formatProvider;
        }

        public void Emit(LogEvent logEvent)
        {
            // The message is rendered before the level check, so even Verbose events that are
            // later dropped get rendered.
            var message = logEvent.RenderMessage(_formatProvider);

            // Başlık ekleyerek log seviyesini gösteriyoruz
            var firebaseCrashlytics = FirebaseCrashlytics.Instance;

            switch (logEvent.Level)
            {
                // Verbose is discarded. Every other level produces exactly one log line with its
                // prefix; for example, a Warning with text "x" becomes "WARNING: x".
                case LogEventLevel.Verbose:
                    break;
                case LogEventLevel.Information:
                    firebaseCrashlytics.Log($"INFO: {message}");
                    break;
                case LogEventLevel.Debug:
                    firebaseCrashlytics.Log($"DEBUG: {message}");
                    break;
                case LogEventLevel.Warning:
                    firebaseCrashlytics.Log($"WARNING: {message}");
                    break;
                case LogEventLevel.Error:
                    firebaseCrashlytics.Log($"ERROR: {message}");
                    // Only Error and Fatal turn an attached exception into a recorded report. At
                    // lower levels the exception is ignored and only the text is kept.
                    if (logEvent.Exception != null)
                    {
                        // Throwable.FromException wraps the .NET exception so the Java Crashlytics
                        // API can accept it.
                        firebaseCrashlytics.RecordException(Throwable.FromException(logEvent.Exception));
                    }
                    break;
                case LogEventLevel.Fatal:
                    firebaseCrashlytics.Log($"FATAL: {message}");
                    if (logEvent.Exception != null)
                    {
                        firebaseCrashlytics.RecordException(Throwable.FromException(logEvent.Exception));
                    }
                    break;
            }
        }

        private void LogToFirebaseCrashlytics(LogEvent logEvent)
        {
            var firebaseCrashlytics = FirebaseCrashlytics.Instance;

            firebaseCrashlytics.Log(logEvent.RenderMessage(_formatProvider));

            if (logEvent.Exception != null)
            {
                firebaseCrashlytics.RecordException(Throwable.FromException(logEvent.Exception));
            }
        }
    }
}
