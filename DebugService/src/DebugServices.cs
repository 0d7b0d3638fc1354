/*
 * Passes debug messages and logged exceptions to an IDebug resolved from Prism's global container,
 * setting its message and details before calling Debug. Private helpers read the current stack
 * trace to get the caller's method name, the caller's base type name, or a list of per-frame
 * records whose id carries a MongoDB BSON attribute.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;

namespace DebugService
{
    using Contracts.Services;
    using Prism.Ioc;

    public class DebugServices : IDebugServices
    {
        public class CallHierarchyInfo
        {
            public List<StackFrameInfo> StackFrames { get; set; }
        }

        public class StackFrameInfo
        {
            [BsonId]
            public ObjectId Id { get; set; }

            public string MethodName { get; set; }
            public string ClassName { get; set; }
            public string ParentClassName { get; set; }
            public DateTime Timestamp { get; set; }
        }


        public void SetDebug(string debugMessage, object messageDetails)
        {
            // Resolved on each call through the static locator rather than injected, so the
            // current container must be set before any message is sent.
            var debug = ContainerLocator.Current.Resolve<IDebug>();

            debug.Message = debugMessage;
            debug.MessageDetails = messageDetails;
            debug.Debug();
        }

        /// <summary>
        /// The error level's name becomes the message and the exception's full text the details; a
        /// null exception throws NullReferenceException here.
        /// </summary>
        public void LogEntry(Exception exception, Contracts.Enums.ErrorLevel level) => SetDebug(level.ToString(), exception.ToString());

        private string GetCurrentMethodName()
        {
            var st = new StackTrace();
            var stackFrame = st.GetFrame(1); // 1 = der Aufrufer der aktuellen Methode
            var method = stackFrame.GetMethod();
            return method.Name;
        }

        private string GetCallerBaseTypeName()
        {
            var st = new StackTrace();
            var stackFrame = st.GetFrame(1); // 1 = der Aufrufer der aktuellen Methode
            var method = stackFrame.GetMethod();
            // Null-conditional access yields null when the method has no declaring type or that
            // type has no base type, as for System.Object.
            return method.DeclaringType?.BaseType?.Name;
        }

        private CallHierarchyInfo GetCallHierarchy()
        {
            var st = new StackTrace();
            var stackFrameInfos = new List<StackFrameInfo>();

            for (int i = 1; i < st.FrameCount; i++) // Startet bei 1 um den aktuellen Aufruf zu überspringen
            {
                var frame = st.GetFrame(i);
                var method = frame.GetMethod();

                // Each record takes its own UtcNow, so frames from one trace can carry slightly
                // different timestamps.
                var info = new StackFrameInfo
                {
                    MethodName = method.Name,
                    ClassName = method.DeclaringType?.Name,
                    ParentClassName = method.DeclaringType?.BaseType?.Name,
                    Timestamp = DateTime.UtcNow // Zeitstempel hinzufügen
                };

                stackFrameInfos.Add(info);
            }

            // The list runs from the direct caller outward, one entry per remaining frame; it is
            // empty when no caller frame exists.
            return new CallHierarchyInfo { StackFrames = stackFrameInfos };
        }
    }
}
