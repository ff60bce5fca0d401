// PC/SC calls made here (winscard.dll, Windows types: LONG = int32, DWORD = uint32,
// SCARDCONTEXT and SCARDHANDLE = pointer-sized; strings and multi-strings are ANSI):
//   LONG SCardEstablishContext(DWORD dwScope /* 0 = user */, LPCVOID pvReserved1 /* NULL */, LPCVOID pvReserved2 /* NULL */, SCARDCONTEXT *phContext)
//   LONG SCardReleaseContext(SCARDCONTEXT hContext)
//   LONG SCardListReadersA(SCARDCONTEXT hContext, LPCSTR mszGroups /* NULL */, LPSTR mszReaders, DWORD *pcchReaders)
//        called first with mszReaders NULL for the length, then with a buffer of that length
//   LONG SCardConnectA(SCARDCONTEXT hContext, LPCSTR szReader, DWORD dwShareMode /* 2 = shared */,
//        DWORD dwPreferredProtocols /* 3 = T0|T1 */, SCARDHANDLE *phCard, DWORD *pdwActiveProtocol)
//   LONG SCardStatusA(SCARDHANDLE hCard, LPSTR szReaderName /* NULL */, DWORD *pcchReaderLen /* 0 */, DWORD *pdwState,
//        DWORD *pdwProtocol, BYTE *pbAtr /* 36 bytes */, DWORD *pcbAtrLen /* 36 */)
//   LONG SCardTransmit(SCARDHANDLE hCard, const SCARD_IO_REQUEST *pioSendPci /* { active protocol, 8 } */, const BYTE *pbSendBuffer,
//        DWORD cbSendLength, SCARD_IO_REQUEST *pioRecvPci /* NULL */, BYTE *pbRecvBuffer /* 258 bytes */, DWORD *pcbRecvLength /* 258 */)
//   LONG SCardDisconnect(SCARDHANDLE hCard, DWORD dwDisposition /* 0 = leave card */)
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using Obrotro.HDX.ControlPanel.Configuration.Properties;

namespace Obrotro.HDX.ControlPanel.Configuration.VC
{
    /// <summary>
    /// Smart card channel: the resource manager's state and PC/SC diagnostics of the readers.
    /// </summary>
    public class SmartCard : VirtualChannel
    {
        const int SCARD_S_SUCCESS = 0;
        const uint SCARD_SCOPE_USER = 0;
        const uint SCARD_SHARE_SHARED = 2;
        const uint SCARD_PROTOCOL_T0 = 1;
        const uint SCARD_PROTOCOL_T1 = 2;
        const uint SCARD_LEAVE_CARD = 0;

        /// <summary>
        /// Card states SCardStatus reports, by value.
        /// </summary>
        static readonly string[] States = { "Unknown", "Absent", "Present", "Swallowed", "Powered", "Negotiable", "Specific" };

        [StructLayout(LayoutKind.Sequential)]
        struct SCARD_IO_REQUEST
        {
            public uint dwProtocol;
            public uint cbPciLength;
        }

        [DllImport("winscard.dll")]
        static extern int SCardEstablishContext(uint dwScope, IntPtr pvReserved1, IntPtr pvReserved2, out IntPtr phContext);

        [DllImport("winscard.dll")]
        static extern int SCardReleaseContext(IntPtr hContext);

        [DllImport("winscard.dll", EntryPoint = "SCardListReadersA", CharSet = CharSet.Ansi)]
        static extern int SCardListReaders(IntPtr hContext, string mszGroups, byte[] mszReaders, ref uint pcchReaders);

        [DllImport("winscard.dll", EntryPoint = "SCardConnectA", CharSet = CharSet.Ansi)]
        static extern int SCardConnect(IntPtr hContext, string szReader, uint dwShareMode, uint dwPreferredProtocols, out IntPtr phCard, out uint pdwActiveProtocol);

        [DllImport("winscard.dll", EntryPoint = "SCardStatusA")]
        static extern int SCardStatus(IntPtr hCard, byte[] szReaderName, ref uint pcchReaderLen, out uint pdwState, out uint pdwProtocol, byte[] pbAtr, ref uint pcbAtrLen);

        [DllImport("winscard.dll")]
        static extern int SCardTransmit(IntPtr hCard, ref SCARD_IO_REQUEST pioSendPci, byte[] pbSendBuffer, uint cbSendLength, IntPtr pioRecvPci, byte[] pbRecvBuffer, ref uint pcbRecvLength);

        [DllImport("winscard.dll")]
        static extern int SCardDisconnect(IntPtr hCard, uint dwDisposition);

        public SmartCard()
        {
            try
            {
                Init("Smart Card", "CTXSCRD", null);

                ServiceController resourceManager = new ServiceController("SCardSvr");

                if (resourceManager.Status == ServiceControllerStatus.Running)
                    Attributes[Resources.SMARTCARD_RESOURCE_MANAGER] = Resources.RUNNING;
                else
                    Attributes[Resources.SMARTCARD_RESOURCE_MANAGER] = Resources.NOT_RUNNING;
            }
            catch (Exception e)
            {
                throw new Exception(String.Format(Resources.FAIL_TO_INIT_SMARTCARD_CONFIG, e));
            }
        }

        /// <summary>
        /// Adds the name of every reader PC/SC knows; adds nothing when PC/SC fails.
        /// </summary>
        public void RetrieveReaderNames(LinkedList<string> readers)
        {
            IntPtr context;
            uint length = 0;

            if (SCardEstablishContext(SCARD_SCOPE_USER, IntPtr.Zero, IntPtr.Zero, out context) != SCARD_S_SUCCESS)
                return;

            if (SCardListReaders(context, null, null, ref length) == SCARD_S_SUCCESS)
            {
                byte[] names = new byte[length];

                // A multi-string: names ended by a NUL each, the list by one more.
                if (SCardListReaders(context, null, names, ref length) == SCARD_S_SUCCESS)
                {
                    foreach (string name in Encoding.ASCII.GetString(names, 0, (int)length).Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries))
                        readers.AddLast(name);
                }
            }

            SCardReleaseContext(context);
        }

        /// <summary>
        /// The state and ATR of the card in the reader, or the PC/SC error.
        /// </summary>
        public string RetrieveReaderDetailedStatusText(string reader)
        {
            IntPtr context, card;
            uint protocol, state = 0, readerLength = 0;
            byte[] atr = new byte[36];
            uint atrLength = (uint)atr.Length;

            int result = Connect(reader, out context, out card, out protocol);

            if (result == SCARD_S_SUCCESS)
                result = SCardStatus(card, null, ref readerLength, out state, out protocol, atr, ref atrLength);

            Disconnect(context, card);

            if (result != SCARD_S_SUCCESS)
                return ErrorText(result);

            return String.Format("{0}: {1}\r\n{2}: {3}", Resources.SMARTCARD_STATE, States[state], Resources.SMARTCARD_ATR, Hex(atr, atrLength));
        }

        /// <summary>
        /// Sends SELECT of the master file to the card in the reader and shows its answer, or the
        /// PC/SC error.
        /// </summary>
        public string DoSCardTransaction(string reader)
        {
            IntPtr context, card;
            uint protocol;
            byte[] command = { 0x00, 0xA4, 0x00, 0x00, 0x02, 0x3F, 0x00 };
            byte[] response = new byte[258];
            uint responseLength = (uint)response.Length;

            int result = Connect(reader, out context, out card, out protocol);

            if (result == SCARD_S_SUCCESS)
            {
                SCARD_IO_REQUEST sendPci;
                sendPci.dwProtocol = protocol;
                sendPci.cbPciLength = (uint)Marshal.SizeOf(typeof(SCARD_IO_REQUEST));
                result = SCardTransmit(card, ref sendPci, command, (uint)command.Length, IntPtr.Zero, response, ref responseLength);
            }

            Disconnect(context, card);

            if (result != SCARD_S_SUCCESS)
                return ErrorText(result);

            return String.Format("Command: {0}\r\nResponse: {1}", Hex(command, (uint)command.Length), Hex(response, responseLength));
        }

        int Connect(string reader, out IntPtr context, out IntPtr card, out uint protocol)
        {
            card = IntPtr.Zero;
            protocol = 0;

            int result = SCardEstablishContext(SCARD_SCOPE_USER, IntPtr.Zero, IntPtr.Zero, out context);

            if (result == SCARD_S_SUCCESS)
                result = SCardConnect(context, reader, SCARD_SHARE_SHARED, SCARD_PROTOCOL_T0 | SCARD_PROTOCOL_T1, out card, out protocol);

            return result;
        }

        void Disconnect(IntPtr context, IntPtr card)
        {
            if (card != IntPtr.Zero)
                SCardDisconnect(card, SCARD_LEAVE_CARD);

            if (context != IntPtr.Zero)
                SCardReleaseContext(context);
        }

        static string ErrorText(int result)
        {
            return String.Format("{0}: 0x{1:X8}", Resources.SMARTCARD_ERROR, result);
        }

        static string Hex(byte[] bytes, uint length)
        {
            return BitConverter.ToString(bytes, 0, (int)length).Replace('-', ' ');
        }
    }
}
