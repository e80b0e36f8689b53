using System;
using System.IO.Ports;
using System.Runtime.InteropServices;

namespace DORDETEC.Common
{
    /// <summary>
    /// 通讯
    /// </summary>
    public class CommPort
    {
        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const uint FILE_FLAG_OVERLAPPED = 0x40000000;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;
        private const uint MAXDWORD = 0xffff;
        private const uint PURGE_TXCLEAR = 0x0004;
        private const uint PURGE_RXCLEAR = 0x0008;
        private const int RTS_CONTROL_ENABLE = 0x00000001;
        private const int OPEN_EXISTING = 3;
        private const int INVALID_HANDLE_VALUE = -1;


        private const uint MS_CTS_ON = 0x0010;
        private const uint MS_DSR_ON = 0x0020;
        private const uint MS_RING_ON = 0x0040;
        private const uint MS_RLSD_ON = 0x0080;

        [DllImport("kernel32.dll", EntryPoint = "CreateFile")]
        private static extern int CreateFile(string lpFileName, uint dwDesiredAccess, 
       int dwShareMode,   int lpSecurityAttributes, int dwCreationDisposition, 
       int dwFlagsAndAttributes, int hTemplateFile);


        [DllImport("kernel32.dll", EntryPoint = "GetCommState")]
        private static extern bool GetCommState(int hFile, 
                                                ref DCB lpDCB);

        [DllImport("kernel32.dll", EntryPoint = "BuildCommDCB")]
        private static extern bool BuildCommDCB(string lpDef, 
                                                ref DCB lpDCB);

        [DllImport("kernel32.dll", EntryPoint = "SetCommState")]
        private static extern bool SetCommState(int hFile, 
                                              ref DCB lpDCB);

        [DllImport("kernel32.dll", EntryPoint="GetCommTimeouts" ) ]
        private static extern bool GetCommTimeouts(int hFile, ref COMMTIMEOUTS lpCommTimeouts);

        [DllImport("kernel32.dll", EntryPoint="SetCommTimeouts" ) ]
        private static extern bool SetCommTimeouts(int hFile, ref COMMTIMEOUTS lpCommTimeouts);

        [DllImport("kernel32.dll", EntryPoint="ReadFile" ) ]
        private static extern bool ReadFile(int hFile, 
                                            byte[] lpBuffer,
                                            int nNumberOfBytesToRead, 
                                            ref int lpNumberOfBytesRead, 
                                            ref OVERLAPPED lpOverlapped); 

        [DllImport("kernel32.dll", EntryPoint="WriteFile" ) ]
        private static extern bool WriteFile(int hFile, 
                                             byte[] lpBuffer, 
                                             int nNumberOfBytesToWrite, 
                                             ref int lpNumberOfBytesWritten, 
                                             ref OVERLAPPED lpOverlapped); 

        [DllImport("kernel32.dll", EntryPoint="CloseHandle" ) ]
        private static extern bool CloseHandle(int hObject);

        [DllImport("kernel32.dll", EntryPoint="GetLastError" ) ]
        private static extern uint GetLastError();

        [DllImport("kernel32.dll", EntryPoint="ClearCommError" ) ]
        private static extern bool ClearCommError(int hFile, ref int lpErrors, ref COMSTAT lpStat);

        [DllImport("kernel32.dll", EntryPoint="SetupComm" ) ]
        private static extern bool SetupComm(int hFile, int dwInQueue, int dwOutQueue);

        [DllImport("kernel32.dll", EntryPoint="PurgeComm" ) ]
        private static extern bool PurgeComm(int hFile, int dwFlags);

        [DllImport("kernel32.dll", EntryPoint = "GetCommModemStatus")]
        private static extern bool GetCommModemStatus(int hFile, out uint lpModemStat);

        /// <summary>
        /// These settings are read only by Open; changing them while the port is open has no effect
        /// until it is reopened.
        /// </summary>
        private string _portNum = "COM1";
        private int _baudRate = 19200;
        private byte _byteSize = 8;
        private byte _parity = 0;
        private byte _stopBits = 0;
        private bool _rtsFlg = false;
        private bool _ctsFlg = false;
        private System.Int32 _readTimeout = 1000;
        private bool _opened = false;



        public string PortNum
        {
            get { return _portNum; }
            set { _portNum = value; }
        }
            
        public int BaudRate
        {
            get { return _baudRate; }
            set { _baudRate = value; }        
        }


        public int ByteSize
        {
            get 
            {                
                return _byteSize;    
            }
            set 
            { 
                try
                {
                    _byteSize = (byte)value;
                }
                catch
                {
                    _byteSize = 8;
                }
            }
        }


        public ParityType Parity
        {
            get { return (ParityType)_parity; }
            set { 
                try
                {
                    _parity = (byte)value;
                }
                catch
                {
                    _parity = 0;
                }
            }
        }

        public StopBitsType StopBits
        {
            get { return (StopBitsType)_stopBits; }
            set 
            { 
                try
                {
                    _stopBits = (byte)value;
                }
                catch
                {
                    _stopBits = 0;
                }
            }
        }

        public int ReadTimeout
        {
            get { return _readTimeout; }
            set 
            { 
                _readTimeout = value; 
            }
        }

        public bool Opened
        {
            get { return _opened; }
        }

        public bool RTSFlow
        {
            get { return _rtsFlg; }
            set { _rtsFlg = value; }
        }

        public bool CTSFlow 
        {
            get { return _ctsFlg; }
            set { _ctsFlg = value; }
        }


        /// <summary>
        /// Writes setting into the DCB bit field starting at bit whichFlag, clearing only that
        /// field's width first (2 bits at 4 and 12, 17 at 15, else 1). setting is not masked, so a
        /// value wider than its field spills into neighbouring bits. Example: SetDcbFlag(12, 1,
        /// 0x3) gives 0x1003.
        /// </summary>
        private uint SetDcbFlag(Int32 whichFlag, Int32 setting, uint oldFlg)
        {
            setting <<= whichFlag;
            uint mask; // switch used to hold modifier values... NOT as BITS...
            if (whichFlag == 4 || whichFlag == 12)
            { // because fDtrControl and fRtsControl are TWO bits
                mask = 0x3;
            }
            else if (whichFlag == 15)
            { // because fDummy2 has 17 bits...
                mask = 0x1ffff; //17 bits set to 1...
            }
            else
            {// All other values are single bit fields...
                mask = 0x1;
            }
            uint clearDef = oldFlg & ~(mask << whichFlag);
            clearDef |= (uint)setting;
            return clearDef;
        }
        /// <summary>
        /// INVALID_HANDLE_VALUE means no handle is open; Close, Read and Write test for it.
        /// </summary>
        private int hComm = INVALID_HANDLE_VALUE;



        /// <summary>
        /// 打开串口
        /// </summary>
        public void Open()
        {
            DCB dcbCommPort = new DCB();
            COMMTIMEOUTS ctoCommPort = new COMMTIMEOUTS();

            // The \\.\ device prefix lets CreateFile open port names such as COM10 and above,
            // which the bare name does not reach.
            string strCOMPort = "\\\\.\\" + PortNum;

            // A handle still held from an earlier Open, even one that threw, is released first;
            // the exclusive CreateFile below would fail on it and lose it.
            Close();

            // Share mode 0 asks for exclusive access, so this fails while another process holds
            // the port. Flags 0 opens the handle without overlapped I/O, so ReadFile and WriteFile
            // return only when they finish.
            hComm = CreateFile(strCOMPort,
                GENERIC_READ | GENERIC_WRITE,
               0,
              0,
               OPEN_EXISTING,
               0,
               0
               );
            if (hComm == INVALID_HANDLE_VALUE)
            {
                throw (new ApplicationException("Invalid operation，can't open COM！")); //可能是被占用
            }
            else
            {
                SetupComm(hComm, 1024, 10240);
                // Drops bytes left in the driver queues so the first Read sees only data that
                // arrives after Open.
                PurgeComm(hComm, (int)(PURGE_TXCLEAR | PURGE_RXCLEAR));
                // set the properties of the read and write timeouts
                GetCommTimeouts(hComm, ref ctoCommPort);

                // An inter-byte gap of 65535 ms and a read total of ReadTimeout are set, so Read
                // returns once numBytes have arrived or ReadTimeout passes, with what has come.
                ctoCommPort.ReadIntervalTimeout = UInt16.MaxValue;
                ctoCommPort.ReadTotalTimeoutConstant = _readTimeout;
                ctoCommPort.ReadTotalTimeoutMultiplier = 0;                
                ctoCommPort.WriteTotalTimeoutMultiplier = 0;
                ctoCommPort.WriteTotalTimeoutConstant = 0;

                SetCommTimeouts(hComm, ref ctoCommPort);

                // Starting from the driver's current DCB keeps fields not set below, such as the
                // XON/XOFF characters and limits.
                GetCommState(hComm, ref dcbCommPort);
                dcbCommPort.BaudRate = _baudRate;
                dcbCommPort.ByteSize = _byteSize;
                dcbCommPort.StopBits = _stopBits;
                dcbCommPort.Parity = _parity;
                // Clearing all flag bits first leaves every field not set below off: no DSR flow
                // control, DTR control disabled, no XON/XOFF and no abort on error.
                dcbCommPort.flags = 0;
                // Bit 0, fBinary; Win32 supports only binary mode, so it must be 1.
                dcbCommPort.flags = SetDcbFlag(0, 1, dcbCommPort.flags);
                // Bit 1, fParity: parity checking is enabled only when a parity other than None is
                // chosen.
                dcbCommPort.flags = SetDcbFlag(1, Parity == ParityType.None ? 0 : 1, dcbCommPort.flags);//HasParity为0
                if (CTSFlow)
                {
                    // Bit 2, fOutxCtsFlow: output is held while the peer drops CTS.
                    dcbCommPort.flags = SetDcbFlag(2, 1, dcbCommPort.flags);
                }
                if (RTSFlow)
                {
                    // Bits 12-13, fRtsControl: RTS is raised while the port is open; otherwise the
                    // field stays 0 and RTS is held low.
                    dcbCommPort.flags = SetDcbFlag(12, RTS_CONTROL_ENABLE, dcbCommPort.flags);
                }     
                if (!SetCommState(hComm, ref dcbCommPort))
                {
                    throw (new ApplicationException("Invalid operation，can't open COM！"));
                }
                // Set only after SetCommState succeeds; if it throws, hComm still holds the handle
                // while Opened is false, and Close or the next Open releases it.
                _opened = true;
            }
        }

        /// <summary>
        /// 关闭串口
        /// </summary>
        public void Close()
        {
            // hComm is reset to INVALID_HANDLE_VALUE, so a second Close does nothing.
            if (hComm != INVALID_HANDLE_VALUE)
            {
                CloseHandle(hComm);
                hComm = INVALID_HANDLE_VALUE;
                _opened = false;
            }
        }

        /// <summary>
        /// Returns a copy trimmed to the bytes actually read, which may be fewer than numBytes or
        /// none.
        /// </summary>
        public byte[] Read(int numBytes)
        {
            byte[] Buffer = new byte[numBytes];
            if (hComm != INVALID_HANDLE_VALUE)
            {              
                OVERLAPPED ovlCommPort = new OVERLAPPED();
                Int32 Read = 0;
                ReadFile(hComm, Buffer, numBytes, ref Read, ref ovlCommPort);              
                byte[] buf = new byte[Read];
                Array.Copy(Buffer, buf, Read);
                return buf;
            }
            else
            {
                throw new ApplicationException("COM not opened！");
            }            
        }

        public int Write(byte[] writeBytes)
        {
            if (hComm != INVALID_HANDLE_VALUE && _opened )
            {
                OVERLAPPED ovlCommPort = new OVERLAPPED();
                Int32 Written = 0;

                // Keeps at least sendDelayMilliseconds between writes. Example: delay 50, previous
                // write ended 20 ms ago, so it sleeps 30 ms. lastSendDT starts at construction, so
                // the first write may wait too.
                if (sendDelayFlg && sendDelayMilliseconds > 0)
                {
                    TimeSpan t = DateTime.Now - lastSendDT;
                    if (t.TotalMilliseconds < sendDelayMilliseconds)
                    {
                        int sleep_ms = (int)(sendDelayMilliseconds - t.TotalMilliseconds);
                        System.Threading.Thread.Sleep(sleep_ms);
                    }
                }

                //串口的“写入”用的是WIN32的API函数WriteFile
                //Write 串口使用的文件句柄,所要传输的数据数组
                WriteFile(hComm, writeBytes, writeBytes.Length, ref Written, ref ovlCommPort);
                // Taken after WriteFile returns, so the gap is measured from the end of the
                // previous write.
                lastSendDT = DateTime.Now;
                return Written;
            }
            else
            {
                throw new ApplicationException("COM not opened！");
            }
        } // func write

        /// <summary>
        /// Returns the number of received bytes waiting in the input queue; ClearCommError also
        /// resets the driver's error flags as a side effect.
        /// </summary>
        public int HasReceiveData()
        {
            if (hComm != INVALID_HANDLE_VALUE && _opened)
            {
                COMSTAT MyStatus = new COMSTAT();
                Int32 MyErrors = 0;

                ClearCommError(hComm, ref MyErrors, ref MyStatus);

                return MyStatus.cbInQue;
            }
            else
            {
                throw new ApplicationException("COM not opened！");
            }   
        }   
     
 

        /// <summary>
        /// Field order must match the Win32 COMMTIMEOUTS structure; all values are milliseconds.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct COMMTIMEOUTS
        {
            public Int32 ReadIntervalTimeout;
         	// maximum time between read chars.
	        public Int32 ReadTotalTimeoutMultiplier;
	        // multiplier of characters.
	        public Int32 ReadTotalTimeoutConstant;
	        // constant in milliseconds.
	        public Int32 WriteTotalTimeoutMultiplier;
	        // multiplier of characters.
	        public Int32 WriteTotalTimeoutConstant;
 	        // constant in milliseconds.
        } // struct COMMTIMEOUTS

        /// <summary>
        /// Passed by ref to GetCommState, BuildCommDCB and SetCommState, so field order and sizes
        /// must match the Win32 DCB exactly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DCB 
        {
            /// <summary>
            /// DCB structure length
            /// </summary>
            public System.Int32 DCBlength;

            /// <summary>
            /// Baudrate (9600, 19200, and such)
            /// </summary>
            public System.Int32 BaudRate;
            //Second dword or flags integer: (bit packed) 
            //fBinary :1,     /* binary mode, no EOF check        */ ONLY for Win32
            //fParity    :1, -- if set, then enable parity checking.
            //fOutxCtsFlow :1, -- if set, then use CTS output flow control    
            //fOutxDsrFlow :1, -- if set, then use DSR output flow control    
            //fDtrControl  :2, /* DTR flow control type            */
            //fDsrSensitivity    :1, /* DSR sensitivity                  */
            //fTXContinueOnXoff  :1, /* XOFF continues Tx                */
            //fOutX       :1, /* XON/XOFF out flow control        */
            //fInX        :1, /* XON/XOFF in flow control         */
            //fErrorChar  :1, /* enable error replacement         */
            //fNull       :1, /* enable null stripping            */
            //fRtsControl :2, /* RTS flow control */            
            //fAbortOnError :1, /*  abort reads/writes on error      */
            //fDummy2       :17; /*  reserved                         */
            public System.UInt32 flags;
            //第二个双字的“位移打包”的意思是比如说，
            //fDummy2 :17 ,表示这个字段的长度为17个bit，所以这17个bit放在了第二个dword的最高位上面
            public UInt16 wReserved; // not currently used                     
            public UInt16 XonLim;  // transmit XON threshold                
            public UInt16 XoffLim; // transmit XOFF threshold               
            public byte ByteSize;  // number of bits/byte, 4-8                
            public byte Parity;    // 0-4=no,odd,even,mark,space             
            public byte StopBits;  // 0,1,2 = 1, 1.5, 2                      
            public sbyte XonChar;  // Tx and Rx XON character                
            public sbyte XoffChar; // Tx and Rx XOFF character               
            public sbyte ErrorChar;// error replacement character           
            public sbyte EofChar;  // end of input character                              
            public sbyte EvtChar;  // received event character              
            public UInt16 wReserved1;
        }

        [StructLayout( LayoutKind.Sequential )]
        private struct COMSTAT
        {
		    public int cbOutQue;//代表了从当前串口中输出的数据
		    public int cbInQue;//代表了当前从串口输入缓冲区中读入的字符数
		    public int fReserved;//保留没用
		    public int fTxim;//表明有字符等待传输，做为X-ON字符发送.
		    public int fEof;//收到EOF字符
		    public int fXoffSent;
		    public int fXoffHold;		    
		    public int fRlsdHold;		    
		    public int fDsrHold;		    
		    public int fCtsHold;		    
        }

        [StructLayout( LayoutKind.Sequential )]
        private struct OVERLAPPED
        {
            public Int32 Internal;
	        public Int32 InternalHigh;
	        public Int32 Offset;
	        public Int32 OffsetHigh;
	        public Int32 hEvent;
        } // struct OVERLAPPED        
        private bool sendDelayFlg = false;
        /// <summary>
        /// 发送前是否延迟
        /// </summary>
        public bool SendDelayFlg
        {
            get { return sendDelayFlg; }
            set { sendDelayFlg = value; }
        }

        private int sendDelayMilliseconds = 0;
        /// <summary>
        /// 延迟时长（毫秒）
        /// </summary>
        public int SendDelayMilliseconds
        {
            get { return sendDelayMilliseconds; }
            set { sendDelayMilliseconds = value; }
        }

        private DateTime lastSendDT = DateTime.Now;

        /// <summary>
        /// A device counts as attached only when the peer asserts CTS; the DSR, RING and RLSD bits
        /// are not consulted.
        /// </summary>
        public bool HasConnectDevice()
        {
            uint MS = 0;
            GetCommModemStatus(hComm, out MS);
            
            bool ret = (MS & MS_CTS_ON) != 0;
            return ret;
        }
    }//class
}
