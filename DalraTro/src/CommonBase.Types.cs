/*
 * Declares the data types the service objects share: reset levels for ResetParameters, the queue
 * item classes, and the connection settings read from and written to the registry with their
 * serial-port enums. It also holds the platform flags, a small INI file wrapper over the Windows
 * profile API, and the retry and queue fields used by InvokeOPOSMethod and the input and output
 * event code.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace DalraTro
{
    public partial class CommonBase
    {
        /// <summary>
        /// Reset stages in life-cycle order. ResetParameters falls through from an earlier stage
        /// into every later one, so RL_OPENDEVICE2 also does the work of RL_OPENED through
        /// RL_DEVICEENABLED. ResetStatistics uses RL_STATISTICS on its own.
        /// </summary>
        public enum ResetLevels
        {
            RL_NONE = -1,
            RL_CREATE = 0,
            RL_OPENDEVICE1 = 1,
            RL_OPENDEVICE2 = 2,
            RL_OPENED = 3,
            RL_CLAIMDEVICE = 4,
            RL_DEVICEENABLED = 5,
            RL_STATISTICS = 20
        }

        /// <summary>
        /// InputEvents casts every input queue entry to InputData, so entries must be InputData or
        /// a subclass of it.
        /// </summary>
        protected class InputData : InOutData
        {
        }
        /// <summary>
        /// Output queue item carrying the output job's ID and its error codes.
        /// </summary>
        protected class OutputData : InOutData
        {
            public Int32 OutputID;
            public Int32 ErrorCode;
            public Int32 ErrorCodeEx;
        }
        protected class InOutData
        {
        }

        /// <summary>
        /// Each connection type is a single bit; ReadCommProperties and WriteCommProperties handle
        /// one type at a time.
        /// </summary>
        public enum ConnectionTypes
        {
            ctUnknown = 0,
            ctCOM = 1,
            ctTCPIP = 2,
            ctUSB = 4,
            ctConfigFile = 8
        }

        public enum COMPortParity
        {
            ptNone = 0,
            ptOdd = 1,
            ptEven = 2,
            ptMark = 3,
            ptSpace = 4
        }

        public enum COMStopBits
        {
            sbOneStopBit = 0,
            sbOne5StopBits = 1,
            sbTwoStopBits = 2
        }

        public enum COMDataBits
        {
            dbFive = 0,
            dbSix = 1,
            dbSeven = 2,
            dbEight = 3
        }

        public enum COMFlowControl
        {
            fcHardware = 0,
            fcSoftware = 1,
            fcNone = 2,
            fcCustom = 3
        }

        public enum OPOSOSPlatforms
        {
            None = 0,
            Win32 = 1,
            Win64 = 2,
            OSX = 4,
            iOS32 = 8,
            iOS64 = 16,
            iOSSim = 32,
            Android = 64,
            Linux = 128,
            Lin64 = 256
        }

        /// <summary>
        /// Connection settings for one device. Only the fields for the chosen Type are read from or
        /// written to the registry; the rest keep their values.
        /// </summary>
        public struct ConnectionDataStruct
        {
            public ConnectionTypes Type;
            
            public string ComPort;
            public Int32 BaudRate;
            public COMDataBits DataBits;
            public COMStopBits StopBits;
            public COMPortParity ParityBits;
            public COMFlowControl FlowControl;
            
            public string IP;
            public Int32 TCPPort;
            
            public string DevUID;
            
            public string ConfigFile;
            public string ConfigSection;

            /// <summary>
            /// DataBitsToInt gives the real bit count, 5 to 8, while the other helpers return the
            /// enum's position: sbTwoStopBits gives 2 but sbOne5StopBits gives 1, and fcNone gives
            /// 2. Values outside the enum give 0.
            /// </summary>
            public int DataBitsToInt()
            {
                switch (DataBits) {
                    case COMDataBits.dbFive: return 5;
                    case COMDataBits.dbSix: return 6;
                    case COMDataBits.dbSeven: return 7;
                    case COMDataBits.dbEight: return 8;
                    default: return 0;
                }
            }

            public int StopBitsToInt()
            {
                switch (StopBits) {
                    case COMStopBits.sbOneStopBit: return 0;
                    case COMStopBits.sbOne5StopBits: return 1;
                    case COMStopBits.sbTwoStopBits: return 2;
                    default: return 0;
                }
            }

            public int ParityBitstoInt()
            {
                switch (ParityBits) {
                    case COMPortParity.ptNone: return 0;
                    case COMPortParity.ptOdd: return 1;
                    case COMPortParity.ptEven: return 2;
                    case COMPortParity.ptMark: return 3;
                    case COMPortParity.ptSpace: return 4;
                    default: return 0;
                }
            }

            public int FlowControlToInt()
            {
                switch (FlowControl) {
                    case COMFlowControl.fcHardware: return 0;
                    case COMFlowControl.fcSoftware: return 1;
                    case COMFlowControl.fcNone: return 2;
                    case COMFlowControl.fcCustom: return 3;
					default: return 0;
				}
			}

		}

        /// <summary>
        /// Thin wrapper over the Windows profile functions, bound to one INI file path.
        /// </summary>
        public class INIFile
        {
            private string filePath;

            [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
            private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

            [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
            private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

            public INIFile(string filePath)
            {
                this.filePath = filePath;
            }

            public void WriteString(string section, string key, string value)
            {
                WritePrivateProfileString(section, key, value, filePath);
            }

            public void WriteInteger(string section, string key, int value)
            {
                WriteString(section, key, value.ToString());
            }

            public void WriteBool(string section, string key, bool value)
            {
                WriteString(section, key, value.ToString());
            }

            /// <summary>
            /// Values longer than 254 characters are cut short to fit the 255-character buffer.
            /// </summary>
            public string ReadString(string section, string key, string Default = "")
            {
                StringBuilder buffer = new StringBuilder(255);
                GetPrivateProfileString(section, key, Default, buffer, 255, filePath);
                return buffer.ToString();
            }

            /// <summary>
            /// A missing key reads as "", which fails to parse and gives Default, as does
            /// non-numeric text.
            /// </summary>
            public int ReadInteger(string section, string key, int Default = 0)
            {
                int result;
                if (!int.TryParse(ReadString(section, key), out result))
                    return Default;
                return result;
            }

            /// <summary>
            /// Default.ToString() is the fallback text, so a missing key parses back to Default;
            /// WriteBool writes the same "True"/"False" form.
            /// </summary>
            public bool ReadBool(string section, string key, bool Default = false)
            {
                bool result;
                if (bool.TryParse(ReadString(section, key, Default.ToString()), out result))
                    return result;
                return Default;
            }

            public string FilePath
            {
                get { return filePath; }
                set { filePath = value; }
            }
        }

        /// <summary>
        /// Attempt limit for InvokeOPOSMethod retries; the stack keeps the outer attempt count
        /// while a nested call runs.
        /// </summary>
        protected int _maxTryCount = 100;
        protected Stack<int> _tryCounts = new Stack<int>();

        /// <summary>
        /// Event queues read by position (InputDataQueuePos, OutputDataQueuePos) rather than
        /// emptied item by item; ClearInput and ClearOutput empty them.
        /// </summary>
        protected List<object> InputDataQueue = new List<object>();
        protected List<object> OutputDataQueue = new List<object>();
    }
}
