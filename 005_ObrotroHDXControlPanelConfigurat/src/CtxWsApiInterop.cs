using System;
using System.Runtime.InteropServices;

namespace Obrotro.HDX.ControlPanel.Configuration
{
    /// <summary>
    /// P/Invoke definitions for the workspace session API
    /// </summary>
    public static class CtxWsApiInterop
    {
        /// <summary>
        /// Gets the current session identifier.
        /// </summary>
        /// <returns></returns>
        public static uint CtxWSGetCurrentSessionId()
        {
            // IntPtr.Size is 4 only in a 32-bit process, so this check picks the native library
            // that matches the process bitness. Loading the other one would fail.
            bool IsCallSuccessful = false;
            uint sessionId = 0;
            if (IntPtr.Size == 4)
                IsCallSuccessful = CtxWsApiNativeMethods32.CtxWSGetSessionId(ref sessionId);
            else
                IsCallSuccessful = CtxWsApiNativeMethods64.CtxWSGetSessionId(ref sessionId);
            // A failed call returns 0, so callers cannot tell a failure apart from a real session
            // id of 0.
            if (!IsCallSuccessful)
                return 0;
            return sessionId;
        }

        /// <summary>
        /// Indicates if this is an ica session.
        /// </summary>
        /// <returns></returns>
        public static bool CtxWSIsIcaSession()
        {
            // If the lookup fails, session id 0 is passed on to the protocol query unchanged.
            var sessionId = CtxWSGetCurrentSessionId();
            // Only a protocol value of exactly 1 counts as an ica session. Any other value returns
            // false.
            if (IntPtr.Size == 4)
                return (CtxWsApiNativeMethods32.CtxGetSessionProtocol(sessionId) == 1);
            else
                return (CtxWsApiNativeMethods64.CtxGetSessionProtocol(sessionId) == 1);
        }

        /// <summary>
        /// ICA Session Virtual Channel function
        /// </summary>
        /// <param name="hServer">IntPtr.Zero</param>
        /// <param name="sessionId">Session Identifier</param>
        /// <param name="vcName">Virtual Channel Name</param>
        /// <returns>virtual channel handle</returns>
        public static IntPtr CtxWSVirtualChannelOpen(IntPtr hServer, uint sessionId, string vcName)
        {
            // The channel name is marshalled as ANSI, as the CharSet on both imports declares. The
            // native handle is returned as is, with no check here.
            if (IntPtr.Size == 4)
                return CtxWsApiNativeMethods32.CtxWSVirtualChannelOpen(hServer, sessionId, vcName);
            return CtxWsApiNativeMethods64.CtxWSVirtualChannelOpen(hServer, sessionId, vcName);
        }
        /// <summary>
        /// Returns 1 when the native read succeeds and 0 when it fails. The native call sets
        /// bytesReturned, so the caller sees the byte count through the ref argument.
        /// </summary>
        public static uint CtxWSGetVirtualDataFromChannel(IntPtr handle, ref byte[] buffer, ref uint bytesReturned)
        {
            bool IsCallSuccessful = false;
            IntPtr tempBuffer = IntPtr.Zero;
            if (IntPtr.Size == 4)
                IsCallSuccessful = CtxWsApiNativeMethods32.CtxWSGetVirtualDataFromChannel(handle, out tempBuffer, ref bytesReturned);
            else
                IsCallSuccessful = CtxWsApiNativeMethods64.CtxWSGetVirtualDataFromChannel(handle, out tempBuffer, ref bytesReturned);
            if(!IsCallSuccessful)
                return 0; 
            // With zero bytes, no managed array is made and no copy is done, but the native
            // pointer still goes to the free call below.
            if (bytesReturned != 0)
            { 
                // The array is sized to exactly the reported count. For example, bytesReturned =
                // 512 gives a 512-byte array. The cast to int is needed because Marshal.Copy takes
                // an int length.
                buffer = new byte[bytesReturned];
                Marshal.Copy(tempBuffer, buffer, 0, (int)bytesReturned);
            }
            // The copy has to finish before this call, because the pointer is invalid once freed.
            // The memory was allocated by the native library, so it is released through that
            // library's own free function rather than a Marshal free method.
            FreeUnmanagedMemory(tempBuffer);
            return 1;
        }

        /// <summary>
        /// Indicates if the virtual channel opens in this session and answers its data.
        /// </summary>
        /// <param name="vcName">Virtual Channel Name</param>
        /// <param name="details">the data the channel answers</param>
        /// <returns></returns>
        public static bool IsVCPresent(string vcName, out byte[] details)
        {
            details = null;
            uint bytesReturned = 0;
            IntPtr handle = CtxWSVirtualChannelOpen(IntPtr.Zero, CtxWSGetCurrentSessionId(), vcName);
            if (handle == IntPtr.Zero)
                return false;
            return CtxWSGetVirtualDataFromChannel(handle, ref details, ref bytesReturned) == 1;
        }

        /// <summary>
        /// Frees the Memory allocated to an Unmanaged Pointer
        /// </summary>
        /// <param name="ptr">Pointer to be freed</param>
        private static void FreeUnmanagedMemory(IntPtr ptr)
        {
            // This uses the same bitness rule as the other wrappers, so memory is released by the
            // same library that allocated it.
            if (IntPtr.Size == 4)
                CtxWsApiNativeMethods32.CtxWSFreeMemory(ptr);
            else
                CtxWsApiNativeMethods64.CtxWSFreeMemory(ptr);
        }

        /// <summary>
        /// Externed native functions
        /// </summary>
        static class CtxWsApiNativeMethods32
        {
            /// <summary>
            /// Frees the memory.
            /// </summary>
            /// <param name="pMemory">The p memory.</param>
            [DllImport("ctxwsapi.dll")]
            public static extern void CtxWSFreeMemory(IntPtr pMemory);

            /// <summary>
            /// Gets the type of the session protocol.
            /// </summary>
            /// <param name="sessionId">The session identifier.</param>
            /// <returns>
            ///   The protocol of the session.
            /// </returns>
            [DllImport("cutildll.dll")]
            public static extern uint CtxGetSessionProtocol(uint sessionId);

            /// <summary>
            /// Gets the session identifier.
            /// </summary>
            /// <param name="sessionId">The session identifier.</param>
            /// <returns>
            ///   <c>true</c> if it gets process session id; otherwise, <c>false</c>.
            /// </returns>
            [DllImport("ctxwsapi.dll")]
            public static extern bool CtxWSGetSessionId(ref uint sessionId);

            /// <summary>
            /// Opens the virtual channel.
            /// </summary>
            /// <param name="hServer">The h server.</param>
            /// <param name="SessionId">The session id.</param>
            /// <param name="vcName">Name of the vc.</param>
            /// <returns></returns>
            [DllImport("ctxwsapi.dll", CharSet = CharSet.Ansi)]
            public static extern IntPtr CtxWSVirtualChannelOpen(IntPtr hServer,
                uint SessionId, String vcName);
            /// <summary>
            /// Gets virtual data from the channel.
            /// </summary>
            /// <param name="hChannel">The h channel.</param>
            /// <param name="buffer">The buffer.</param>
            /// <param name="bytesReturned">The bytes returned.</param>
            /// <returns>
            ///   <c>true</c> if it gets virtual data from channel; otherwise, <c>false</c>.
            /// </returns>
            [DllImport("ctxwsapi.dll")]
            public static extern bool CtxWSGetVirtualDataFromChannel(IntPtr hChannel,
                [Out] out IntPtr buffer, ref uint bytesReturned);
        }
        /// <summary>
        /// These are the 64-bit counterparts of the 32-bit imports, differing only in DLL names.
        /// Signatures and CharSet must stay identical in both classes, or one bitness will marshal
        /// differently from the other.
        /// </summary>
        static class CtxWsApiNativeMethods64
        {
            /// <summary>
            /// Frees the memory.
            /// </summary>
            /// <param name="pMemory">The p memory.</param>
            [DllImport("ctxwsapi64.dll")]
            public static extern void CtxWSFreeMemory(IntPtr pMemory);

            /// <summary>
            /// Gets the type of the session protocol.
            /// </summary>
            /// <param name="sessionId">The session identifier.</param>
            /// <returns>
            ///   The protocol of the session.
            /// </returns>
            [DllImport("cutildll64.dll")]
            public static extern uint CtxGetSessionProtocol(uint sessionId);

            /// <summary>
            /// Gets the session identifier.
            /// </summary>
            /// <param name="sessionId">The session identifier.</param>
            /// <returns>
            ///   <c>true</c> if it gets process session id; otherwise, <c>false</c>.
            /// </returns>
            [DllImport("ctxwsapi64.dll")]
            public static extern bool CtxWSGetSessionId(ref uint sessionId);

            /// <summary>
            /// Opens the virtual channel.
            /// </summary>
            /// <param name="hServer">The h server.</param>
            /// <param name="SessionId">The session id.</param>
            /// <param name="vcName">Name of the vc.</param>
            /// <returns></returns>
            [DllImport("ctxwsapi64.dll", CharSet = CharSet.Ansi)]
            public static extern IntPtr CtxWSVirtualChannelOpen(IntPtr hServer,
                uint SessionId, String vcName);

            /// <summary>
            /// Gets virtual data from the channel.
            /// </summary>
            /// <param name="hChannel">The h channel.</param>
            /// <param name="buffer">The buffer.</param>
            /// <param name="bytesReturned">The bytes returned.</param>
            /// <returns>
            ///   <c>true</c> if it gets virtual data from channel; otherwise, <c>false</c>.
            /// </returns>
            [DllImport("ctxwsapi64.dll")]
            public static extern bool CtxWSGetVirtualDataFromChannel(IntPtr hChannel,
                [Out] out IntPtr buffer, ref uint bytesReturned);
        }
    }
}
