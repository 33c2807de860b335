/*
 * Sends System.Diagnostics trace output to a WPF TextBox or Label. A constructor or AddListener
 * stores the control and adds this instance to the process-wide Trace.Listeners collection, so
 * every Trace.Write call then reaches the overrides here. Those overrides pass the text to the
 * control's UI thread through _invokeWrite, which appends to a rolling log for a TextBox or
 * replaces the content of a Label. RemoveListener flushes the listener and unregisters it, so
 * traces stop reaching the control.
 */
using System;
using System.Windows.Controls;
using System.Diagnostics;

namespace ThreeGPP_AISGStack.Diagnostic
{
    public class TextboxTraceListener : TraceListener
    {
        /// <summary>
        /// Signature shared by SendString and SendStringToLabel, so either one can be handed to
        /// Dispatcher.Invoke.
        /// </summary>
        private delegate void StringSendDelegate(string message);

        private TextBox _target;
        private Label _targetLabel;
        private StringSendDelegate _invokeWrite;

        /// <summary>
        /// The member names double as trace category strings, such as "AISG", which Write(message,
        /// category) matches against.
        /// </summary>
        public enum enumCategory { None, Output, AISG };
        private enumCategory _category;

        public TextboxTraceListener (enumCategory category, TextBox textBox )
        {
            _category = category;
            _target = textBox;
            TraceListenerCollection traceListeners = Trace.Listeners;
            // The Contains check keeps a second registration from showing every trace message
            // twice.
            if (!traceListeners.Contains(this))
            { traceListeners.Add(this); }

            _invokeWrite = new StringSendDelegate(SendString);
        }

        public TextboxTraceListener()
        {
            _target = null;
            _invokeWrite = new StringSendDelegate(SendString);
        }

        public void AddListener(enumCategory category, TextBox textBox)
        {
            _category = category;
            _target = textBox;
            TraceListenerCollection traceListeners = Trace.Listeners;
            if (!traceListeners.Contains(this))
            { traceListeners.Add(this); }
        }

        public void RemoveListener()
        {
            TraceListenerCollection traceListeners = Trace.Listeners;
            if (traceListeners.Contains(this))
            {
                Flush();
                traceListeners.Remove(this);
            }
        }


        public TextboxTraceListener(enumCategory category, Label label)
        {
            _category = category;
            _targetLabel = label;
            TraceListenerCollection traceListeners = Trace.Listeners;
            if (!traceListeners.Contains(this))
            {
                traceListeners.Add(this);
            }
            _invokeWrite = new StringSendDelegate(SendStringToLabel);
        }

        public override void Write(String message)
        {
            try
            {

                // Dispatcher.Invoke runs the update synchronously on the control's UI thread, so a
                // trace call from a background thread waits until it is done; the empty catch
                // keeps a UI failure from reaching the code that traced.
                if (_target != null)
                    _target.Dispatcher.Invoke(_invokeWrite, message);

                if (_targetLabel != null)
                    _targetLabel.Dispatcher.Invoke(_invokeWrite, message);
            }
            catch { }
        }

        public override void WriteLine(String message)
        {
            try
            {
                if (_target != null)
                    _target.Dispatcher.Invoke(_invokeWrite, (message + Environment.NewLine));
                // The label gets no newline because it shows only the latest message.
                if (_targetLabel != null)
                    _targetLabel.Dispatcher.Invoke(_invokeWrite, message);
            }
            catch { }
        }

        public override void Write(string message, string category)
        {
            try
            {
                // ToString("F") gives the member name, so only messages traced with exactly that
                // category string, case included, are shown.
                if (category == _category.ToString("F"))
                {
                    if (_target != null)
                        _target.Dispatcher.Invoke(_invokeWrite, (message + Environment.NewLine));

                    if (_targetLabel != null)
                        _targetLabel.Dispatcher.Invoke(_invokeWrite, message);
                }
            }
            catch
            {
            }
        }

        private void SendString(String message)
        {
            // Caps the log at 50000 characters by dropping the oldest text. With 49990 characters
            // shown and a 20-character message, length is 49980, so the last 49980 are kept and
            // the result is exactly 50000. With 100 shown, all 100 are kept.
            int length = Math.Min(50000-message.Length, _target.Text.Length);

            string temp = _target.Text.Substring(_target.Text.Length - length, length);
            _target.Text = temp + message;
        }

        private void SendStringToLabel(String message)
        {
            _targetLabel.Content = message;
        }

    }
}
