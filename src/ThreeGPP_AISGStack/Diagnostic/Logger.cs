/*
 * Sends formatted text to the trace output through a message-queue task, and gives callers their
 * own file name and line number from the stack. Output.WriteFormatted builds a SysLog message and
 * posts it to one shared Logger. The Logger's Main loop takes messages from its queue, writes each
 * SysLog with Trace.Write, and returns when it receives APP_EXIT.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using ThreeGPPEngine;
using static ThreeGPPEngine.Tasks.TaskMessage;
using ThreeGPPEngine.Tasks;

namespace ThreeGPP_AISGStack.Diagnostic
{
    public static class Diagnostic
    {
        public static Int64 _LINE_
        {
            get
            {
                // Frame 1 skips this getter, so the caller's line is reported; without debug
                // symbols GetFileLineNumber returns 0.
                StackFrame stackFrame = new StackFrame(1, true);
                return stackFrame.GetFileLineNumber();
            }
        }

        public static String _FILE_
        {
            get
            {
                StackFrame stackFrame = new StackFrame(1, true);
                // Keeps only the file name and drops the directory part of the caller's source
                // path.
                return System.IO.Path.GetFileName(stackFrame.GetFileName());
            }
        }
    }

    class Logger : ThreeGPPEngine.Tasks.Task
    {
        public class Output
        {
            static Object _writeLocker = new Object();
            static Logger _logger = new Logger();

            public static void WriteFormatted(string format, params Object[] paramList)
            {
                // The lock serializes message building and posting for all threads that share the
                // static logger.
                lock (_writeLocker)
                {
                    var sysLog = new ThreeGPPEngine.Tasks.TaskMessage.SysLog(1, 0, null);

                    sysLog.category = TextboxTraceListener.enumCategory.Output;
                    sysLog.text = string.Format(format, paramList);
                    _logger.TaskQPost(sysLog);
                }
            }
        }

        public Logger() : base(true)
        {
        }

        public override void Main()
        {
            while(true)
            {
                var pMessage = TaskQPend(0);

                if (pMessage != null)
                {
                    switch (pMessage.ID)
                    {
                        case MESSAGE_ID.SYS_LOG:
                            {
                                var pSysLog = (ThreeGPPEngine.Tasks.TaskMessage.SysLog)pMessage;
                                // The "F" format turns the category enum into its name, which
                                // becomes the trace category.
                                Trace.Write(pSysLog.text, pSysLog.category.ToString("F"));
                                break;
                            }
                        case MESSAGE_ID.APP_EXIT:
                            {
                                return;
                            }
                    }
                }
            }
        }       
    }

}
