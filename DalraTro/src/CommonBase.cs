/*
 * Implements the service-object life cycle shared by every device class. The constructor reads the
 * virtual PIDX_BASE to set the input, output and async traits. OpenService loads registry settings
 * and prepares the poll timer and threads. ClaimDevice and ReleaseDevice hold a named mutex around
 * the derived ClaimDevice_ and ReleaseDevice_ hooks, and CloseService drops a claim and returns
 * logging to the shared base file. Public methods check state with __RequirementCheck and report
 * through SetResultCode, which stores ResultCode, the error text and State. Each State change
 * reaches the host through SOStatusUpdate. A NotImplementedException from ClaimDevice_ or
 * ReleaseDevice_ makes the base do the claim or release bookkeeping itself.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using System.Reflection;
using System.IO;
using System.Collections.Generic;
using System.Threading;

using System.Diagnostics;
using System.Linq;

using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml.Xsl;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace DalraTro
{
	[Guid("6ABB8B60-7B12-4C4B-80BA-8AE668539447")]
	public partial class CommonBase
	{
		/// <summary>
		/// Callback for DoForAllAncestor: it receives one type from the inheritance chain together
		/// with the object being walked.
		/// </summary>
		public delegate void ProcForAllAncestorExec(Type ObjType, object Obj);

		/// <summary>
		/// Attribute carrying a version-independent ProgID; RegisterFunction reads it from the
		/// registered type alongside ProgIdAttribute and GuidAttribute.
		/// </summary>
		public class VersionIndependentProgID : Attribute
		{
			private string AProgID = "";

			public VersionIndependentProgID(string progId)
			{
				this.AProgID = progId;
			}

			public string Value
			{
				get
				{
					return this.AProgID;
				}
			}
		}

		/// <summary>
		/// Virtual so a derived class can intercept reads and writes of the error text.
		/// SetResultCode and SetResultCodeWithMsg build the text here, and UpdateStatus copies it
		/// into _StatusText.
		/// </summary>
		protected virtual string _ErrorText { get { return __ErrorText; } set { __ErrorText = value; } }
		private string __ErrorText = "";
		/// <summary>
		/// Set by LoadFromRegistry from the DeviceName given to OpenService; it appears in every
		/// error text and in the claim mutex name.
		/// </summary>
		protected string _CODeviceName;			//Physical Name in Registry
		/// <summary>
		/// Read from the BaseDeviceName registry value by ReadDeviceInfo, falling back to
		/// _CODeviceName when that value is absent.
		/// </summary>
		protected string _CODeviceBaseName;     //Core Device Type

		// Optional properties
		//~ Only Get
		protected bool bOpened;
		/// <summary>
		/// Re-open mode flag. When it is non-zero on an open service, OpenService returns success
		/// instead of OPOS_OR_ALREADYOPEN, and __GetProperty and __PropertyChanged call OpenService
		/// again before doing their own work.
		/// </summary>
		protected Int32 bOpenedEndOnState = 0;
		// bOpened State otherwise cause exception if DeviceEnabled state is false
		//to true. bOpenedEndOnState -> 0 or PIDX_DeviceEnabled
		protected bool bInOpenService = false;

		// Required properties
		protected bool bFreezeEvents = false;

		//Not properties
		protected bool bInputDevice = false;            //DataEvent support
		protected bool bInputWithTimer = false;         //DataEvent inside Timer support
		protected bool bOutputDevice = false;           //OutputCompleteEvent or DirectIOEvent support
		protected bool bAsyncDevice = false;            //Having AsyncMode property
		protected bool bAsyncResult = false;            //ResultCodeExtended is reverted back as an ResultData
		protected bool bAsyncOutputWithThread = false;  //Output methods are given to Thread

		// Optional properties set by child class
		protected string _StatusText;
		// Internal variables
		protected int _tryCount = 0;
		/// <summary>
		/// Open result returned by GetOpenResult. It is set to the OR or ORS code on an open error,
		/// and to OPOS_OR_FAILEDOPEN by any other error reported before the device is open.
		/// </summary>
		protected int _nOpenResult = 0;
		/// <summary>
		/// Last value seen by Succeeded or Failed, so callers can write "if (Failed(x)) return
		/// _LastReturnValue;" without running x twice. InvokeOPOSMethod also reports it once its
		/// retries run out.
		/// </summary>
		protected int _LastReturnValue;
		/// <summary>
		/// Nesting count behind COLocked; 0 means unlocked.
		/// </summary>
		private int _locked = 0;
		/// <summary>
		/// Set once InputDataCheck throws NotImplementedException, so timer polling stops calling
		/// it. After that, only data handed in directly gets queued.
		/// </summary>
		private bool _bInputFuncNotImplemented = false;
		private bool _bInputDataEventNotImplemented = false;

		//   Application object interfaces for OPOS event callback
		protected COPOSEvents _comObj;

		/// <summary>
		/// Poll timer created by the WithTimer setter. Its ticks run DoTimerEventBlock, and
		/// TimerEnableCount pauses and resumes it through Change.
		/// </summary>
		protected Timer _timer;
		protected bool bWithTimer = false;

		/// <summary>
		/// Pause nesting count behind TimerEnableCount; the timer runs only while this is 0.
		/// </summary>
		private int _TimerEnableCount = 0;

		// Device claim flag for use in claiming a device (exclusive or sharable)
		protected bool ExclusiveUse = false;
		/// <summary>
		/// Named mutex held while the device is claimed exclusively. ClaimDevice creates it;
		/// ReleaseDevice releases and disposes it.
		/// </summary>
		private System.Threading.Mutex MutexForClaim = null;

		// Input data for response by event
		protected int InputDataQueuePos = 0;
		/// <summary>
		/// Created unstarted by ResetParameters at RL_OPENDEVICE2 for input devices. ResumeThread
		/// starts it the first time DeviceEnabled and DataEventEnabled are both true.
		/// </summary>
		protected Thread InputDataThread;

		// Output data for response by event
		protected int OutputDataQueuePos = 0;
		/// <summary>
		/// Created by OpenService for output devices flagged bAsyncOutputWithThread, with
		/// OutputEvents as its body.
		/// </summary>
		protected Thread OutputDataThread;

		//Hardware connect information such as Port name, TCP Address, Configuration File name, etc..
		protected ConnectionDataStruct ConnectionData;

		#region constructor, destructor bloklari
		/// <summary>
		/// Slots for the common numeric properties 1 to 14; index n is kept in slot n-1.
		/// </summary>
		private int[] CommonNumericValues = new int[14];
		/// <summary>
		/// Slots for the common capability properties 501 to 505; the slot is the index minus 501.
		/// </summary>
		private int[] CommonCapabilityValues = new int[5];
		/// <summary>
		/// Slots for the common string properties PIDX_STRING+1 to PIDX_STRING+4; the slot is the
		/// index minus PIDX_STRING minus 1.
		/// </summary>
		private string[] CommonStringValues = new string[4];

		/// <summary>
		/// Numeric slots for the device class's own properties, counted from PIDX_BASE+1.
		/// </summary>
		private int[] NumericValues = new int[150];
		/// <summary>
		/// Capability slots for the device class, counted from PIDX_BASE+501.
		/// </summary>
		private int[] CapabilityValues = new int[150];
		/// <summary>
		/// String slots for the device class, counted from PIDX_STRING+PIDX_BASE+1.
		/// </summary>
		private string[] StringValues = new string[150];
		/// <summary>
		/// PIDX_BASE is virtual and C# dispatches virtual calls from a base constructor to the
		/// override. The switch below therefore already sees the derived class's base index, even
		/// though the derived constructor body has not run yet.
		/// </summary>
		public CommonBase()
		{
			// Hooking assembly resolution first lets dependencies placed beside the driver's
			// assemblies load even when the host's probing path does not cover that folder.
			AppDomain.CurrentDomain.AssemblyResolve += OPOSAssemblyResolve;

			// A ResultCode read before OpenService reports a closed
			// device. immediately=true stores the value without calling __PropertyChanged.
			__SetProperty(PIDX_ResultCode, OPOS_E_CLOSED, true);

			// Reads the trace path and on/off flag before the first WriteTrace. Until then
			// _TraceOn is false and trace calls return at once.
			OpenLogSystem();


			// Fixes the parsing format used by TryParse: '.' is the decimal separator and ',' the
			// group separator, whatever the base culture uses, so "1,234.50" parses as 1234.50.
			// The digit counts set here affect formatting only.
			PrgCulture.NumberFormat.CurrencyDecimalDigits = 2;
			PrgCulture.NumberFormat.CurrencyDecimalSeparator = ".";
			PrgCulture.NumberFormat.CurrencyGroupSeparator = ",";
			PrgCulture.NumberFormat.CurrencyNegativePattern = 5;
			PrgCulture.NumberFormat.NumberDecimalSeparator = ".";
			PrgCulture.NumberFormat.NumberGroupSeparator = ",";
			PrgCulture.NumberFormat.NumberNegativePattern = 1;
			PrgCulture.NumberFormat.NumberDecimalDigits = 6;

			// String slots start as "" so that reads return an empty string rather than null.
			for (int i = 0; i < CommonStringValues.Length; i++)
				CommonStringValues[i] = "";

			for (int i = 0; i < StringValues.Length; i++)
				StringValues[i] = "";

			// All traits are cleared here, and only the switch below turns any of them on.
			bOpened = false;

			bInputDevice = false;
			bInputWithTimer = false;
			bOutputDevice = false;
			bAsyncDevice = false;
			bAsyncResult = false;
			bAsyncOutputWithThread = false;


			// Classes not listed, such as CashDrawer or Keylock, keep every trait false. A derived
			// constructor runs after this body, so it can still change any trait.
			switch (PIDX_BASE)
			{
				case PIDX_DISP:
					bOutputDevice = true;
					break;
				case PIDX_MSR:
					bInputDevice = true;
					break;
				case PIDX_MICR:
					bInputDevice = true;
					break;

				case PIDX_PTR:
					bOutputDevice = true;
					bAsyncDevice = true;
					break;

				case PIDX_SCAL:
					bInputDevice = true;
					bAsyncDevice = true;
					break;

				case PIDX_SCAN:
					bInputDevice = true;
					break;

				case PIDX_SIG:
					bInputDevice = true;
					break;

				case PIDX_KBD:
					bInputDevice = true;
					break;

				case PIDX_CHAN:
					bInputDevice = true;
					bAsyncDevice = true;
					bAsyncResult = true;
					break;

				case PIDX_TONE:
					bOutputDevice = true;
					bAsyncDevice = true;
					break;

				case PIDX_BB:
					bInputDevice = true;
					bOutputDevice = true;
					bAsyncDevice = true;
					break;

				case PIDX_FPTR:
					bOutputDevice = true;
					bAsyncDevice = true;
					break;

				case PIDX_PPAD:
					bInputDevice = true;
					break;

				case PIDX_ROD:
					bInputDevice = true;
					bOutputDevice = true;
					bAsyncDevice = true;
					break;

				case PIDX_CAT:
					bOutputDevice = true;
					bAsyncDevice = true;
					break;

				case PIDX_PCRW:
					bInputDevice = true;
					bOutputDevice = true;
					break;

				case PIDX_CHK:
					bInputDevice = true;
					break;

				case PIDX_SCRW:
					bInputDevice = true;
					bOutputDevice = true;
					break;

				case PIDX_BIO:
					bInputDevice = true;
					break;

				case PIDX_EJ:
					bInputDevice = true;
					bOutputDevice = true;
					bAsyncDevice = true;
					break;

				case PIDX_BACC:
					bInputDevice = true;
					break;

				case PIDX_BDSP:
					bAsyncResult = true;
					bAsyncDevice = true;
					break;

				case PIDX_CACC:
					bInputDevice = true;
					break;

				case PIDX_IMG:
					bInputDevice = true;
					break;

				case PIDX_EVRW:
					bInputDevice = true;
					bOutputDevice = true;
					bAsyncDevice = true;
					break;

				case PIDX_RFID:
					bInputDevice = true;
					bOutputDevice = true;
					break;

			}
			// Check initial paramters

			OpenLogFile("Base", FileShare.ReadWrite);

			// This is the host executable: the entry assembly when there is one (under Mono the
			// main module is the runtime), else the process main module, not this driver's assembly.
			string MainModuleName = Assembly.GetEntryAssembly()?.Location ?? System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
			WriteTrace("Main module : {0} ", MainModuleName);
			WriteTrace("{0} construction complete (Common)", GetType().Name);
		}

		/// <summary>
		/// Returns the requesting assembly when it is the one asked for and exists on disk.
		/// Otherwise it takes the simple name before the first comma, for example
		/// "Newtonsoft.Json" from a full display name, and loads "Newtonsoft.Json.dll" from the
		/// first assembly folder in this type's hierarchy that holds it.
		/// </summary>
		protected virtual Assembly OPOSAssemblyResolve(object sender, ResolveEventArgs args)
		{
			WriteTrace("Assembly search {0} ", args.Name);
			if (args.RequestingAssembly != null && args.RequestingAssembly.FullName == args.Name && File.Exists(args.RequestingAssembly.Location))
				return args.RequestingAssembly;

			string FilenameOnly = args.Name.Split(',')[0];
			string FoundPath = FindFileNearAssemblies(FilenameOnly + ".dll");
			if (!string.IsNullOrEmpty(FoundPath))
				return Assembly.LoadFrom(FoundPath);
			// A null return tells the runtime the resolve failed.
			return null;
		}

		/// <summary>
		/// Runs on the finalizer thread when the object is collected. An open service is closed
		/// first, then the trace file.
		/// </summary>
		~CommonBase()
		{
			if (this.bOpened)
				CloseService();

			CloseLogFile();
		}
		#endregion

		#region COM BASE JOB PART
		/// <summary>
		/// The property that defines whether OPOS object set to state that 
		/// can't access device. For example, OPOS can't access to device
		/// when OPOS mutex is in another state of mutex which can't get access mutex.
		/// when getting property, if OPOS mutex can't get access mutex state then set
		/// or get state as COLocked.
		/// </summary>
		protected bool COLocked
		{
			get
			{
				return IntToBool(_locked);
			}
			set
			{
				// Locked is a nesting count: true adds one and false removes one, never going
				// below 0. COLockChanged fires only on the edge: 0→1 calls it with true and 1→0
				// with false, while 1→2 or 2→1 call nothing.
				Int32 _prevValue = _locked;
				_locked = UpdateIntAsBool(_locked, value);

				if (_prevValue != _locked)
				{
					if (COLocked == false)
						COLockChanged(false);
					if (_prevValue == 0)
						COLockChanged(true);
				}
			}
		}

		// if COLock state is changed, then raise event which is indicate by OLE protocol        
		protected virtual void COLockChanged(bool IsLocked)
		{
			bool bIsLocked = true;
			WriteTrace("COLockChanged <- {0}", IsLocked);
			// Locking adds one to the nested FreezeEvents count and unlocking removes one. Events
			// therefore stay frozen while locked, and a freeze set separately by the application
			// survives the unlock.
			if (IsLocked)
			{
				if (IsLocked == bIsLocked)
					__SetProperty(PIDX_FreezeEvents, true);
			}
			else
				__SetProperty(PIDX_FreezeEvents, false);
		}
		#endregion

		#region Parameter set, reset job
		/// <summary>
		/// Levels cascade through goto: RL_OPENDEVICE2 also does the work of RL_OPENED,
		/// RL_CLAIMDEVICE and RL_DEVICEENABLED, so resetting to an earlier stage undoes everything
		/// set up in later ones. RL_CREATE, RL_OPENDEVICE1 and RL_NONE do nothing here; derived
		/// overrides add their own work per level.
		/// </summary>
		protected virtual void ResetParameters(CommonBase.ResetLevels Level)
		{
			//Reset each Level Parameters
			switch (Level)
			{
				case CommonBase.ResetLevels.RL_OPENDEVICE2:
					// for input device's status update
					if (bInputDevice)
						InputDataThread = new Thread(this.InputEvents);
					goto case CommonBase.ResetLevels.RL_OPENED;
				case CommonBase.ResetLevels.RL_OPENED:
					goto case CommonBase.ResetLevels.RL_CLAIMDEVICE;
				case CommonBase.ResetLevels.RL_CLAIMDEVICE:
					// Claiming or reopening always leaves the device disabled. The int overload
					// runs __PropertyChanged when the device was enabled, which also suspends the
					// input thread.
					__SetProperty(PIDX_DeviceEnabled, 0);
					goto case CommonBase.ResetLevels.RL_DEVICEENABLED;

				case CommonBase.ResetLevels.RL_DEVICEENABLED:
				case CommonBase.ResetLevels.RL_STATISTICS:
					{
						goto case CommonBase.ResetLevels.RL_NONE;
					}

				case CommonBase.ResetLevels.RL_NONE:
					break;
				case CommonBase.ResetLevels.RL_CREATE:
					break;
				case CommonBase.ResetLevels.RL_OPENDEVICE1:
					break;
			}
		}

		/// <summary>
		/// Clears both result code properties and the error text; SetResultCode relies on this when
		/// it reports success.
		/// </summary>
		protected virtual void ResetResultCodes()
		{
			__SetProperty(PIDX_ResultCode, 0);
			__SetProperty(PIDX_ResultCodeExtended, 0);
			_ErrorText = "";
		}

		/// <summary>
		/// The code is set first, which already fills _ErrorText with the standard resource text;
		/// AErrorText is formatted after that. With no args, {0} is the device name and {1} the
		/// device class; otherwise args fill the placeholders. A leading '+' appends the message
		/// after a space instead of replacing the text: "+port busy" after resource text T gives "T
		/// port busy".
		/// </summary>
		protected virtual Int32 SetResultCodeWithMsg(Int32 AResultCode, Int32 AExtended = 0, string AErrorText = "", params object[] args)
		{
			Int32 res = SetResultCode(AResultCode, AExtended);
			string errMsg = "";

			if (!string.IsNullOrEmpty(AErrorText))
			{
				if (args.Length == 0)
					errMsg = FormatText(AErrorText, _CODeviceName, _CODeviceClass);
				else
					errMsg = FormatText(AErrorText, args);
			}

			if (errMsg != "")
			{
				// The message is traced even when it only extends the stored text.
				WriteTrace(errMsg);
				if (errMsg[0] == '+')
				{
					if (_ErrorText != "")
						_ErrorText += " " + errMsg.Substring(1);
					else
						_ErrorText = errMsg.Substring(1);
				}
				else
					_ErrorText = errMsg;
			}
			return res;
		}

		/// <summary>
		/// string.Format that gives Text back unchanged when it is no format string, as an
		/// exception message with braces may not be.
		/// </summary>
		private static string FormatText(string Text, params object[] args)
		{
			try { return string.Format(Text, args); }
			catch (FormatException) { return Text; }
		}

		/// <summary>
		/// Sorts the code into bands, checked from the top: 401 and above are open-service results,
		/// 301 to 400 open results, 100 to 199 standard errors, and anything else is stored raw in
		/// ResultCode. Each error band writes a text, moves State to OPOS_S_ERROR and traces; the
		/// two open bands return the code without touching ResultCode. Example: 106 stores
		/// ResultCode 106 with the OPOS_E_ILLEGAL text.
		/// </summary>
		protected virtual Int32 SetResultCode(Int32 AResultCode, Int32 AExtended = 0)
		{
			string ResultCodeStr = "";
			// Success clears codes and text and sets State back to idle, which reaches the host as
			// a status update when State actually changes.
			if (AResultCode == OPOS_SUCCESS)
			{
				ResetResultCodes();
				UpdateStatus(OPOS_S_IDLE, "");
				return OPOS_SUCCESS;
			}
			if (AResultCode >= CommonBase.OPOS_ORS_NOPORT)
			{
				_nOpenResult = AResultCode;
				switch (AResultCode)
				{
					case CommonBase.OPOS_ORS_CONFIG: ResultCodeStr = "OPOS_ORS_CONFIG"; _ErrorText = string.Format(OPOSResources.SOPOS_ORS_CONFIG, _CODeviceName); break;
					case CommonBase.OPOS_ORS_NOPORT: ResultCodeStr = "OPOS_ORS_NOPORT"; _ErrorText = string.Format(OPOSResources.SOPOS_ORS_NOPORT, _CODeviceName); break;
					case CommonBase.OPOS_ORS_NOTSUPPORTED: ResultCodeStr = "OPOS_ORS_NOTSUPPORTED"; _ErrorText = string.Format(OPOSResources.SOPOS_ORS_NOTSUPPORTED, _CODeviceName); break;
					default:
						{
							ResultCodeStr = ">OPOS_ORS_SPECIFIC";
							// Codes 404 to 449 get no new text, so the previous _ErrorText stays;
							// from 450 up the resource text also receives the code.
							if (AResultCode >= CommonBase.OPOS_ORS_SPECIFIC)
								_ErrorText = string.Format(OPOSResources.SOPOS_ORS_SPECIFIC, _CODeviceName, AResultCode);
							break;
						}
				}
				_ErrorText = FormatText(_ErrorText, _CODeviceName);
				UpdateStatus(OPOS_S_ERROR, _ErrorText);
				WriteTrace("** Failed: OpenService error({0}) {1}", ResultCodeStr, _ErrorText);
				return _nOpenResult;
			}

			if (AResultCode >= CommonBase.OPOS_OR_ALREADYOPEN)
			{
				_nOpenResult = AResultCode;
				switch (AResultCode)
				{
					case CommonBase.OPOS_OR_ALREADYOPEN: ResultCodeStr = "OPOS_OR_ALREADYOPEN"; _ErrorText = string.Format(OPOSResources.SOPOS_OR_ALREADYOPEN, _CODeviceName); break;
					case CommonBase.OPOS_OR_REGBADNAME: ResultCodeStr = "OPOS_OR_REGBADNAME "; _ErrorText = string.Format(OPOSResources.SOPOS_OR_REGBADNAME, _CODeviceName); break;
					case CommonBase.OPOS_OR_REGPROGID: ResultCodeStr = "OPOS_OR_REGPROGID  "; _ErrorText = string.Format(OPOSResources.SOPOS_OR_REGPROGID, _CODeviceName); break;
					case CommonBase.OPOS_OR_CREATE: ResultCodeStr = "OPOS_OR_CREATE     "; _ErrorText = string.Format(OPOSResources.SOPOS_OR_CREATE, _CODeviceName); break;
					case CommonBase.OPOS_OR_BADIF: ResultCodeStr = "OPOS_OR_BADIF      "; _ErrorText = string.Format(OPOSResources.SOPOS_OR_BADIF, _CODeviceName); break;
					case CommonBase.OPOS_OR_FAILEDOPEN: ResultCodeStr = "OPOS_OR_FAILEDOPEN "; _ErrorText = string.Format(OPOSResources.SOPOS_OR_FAILEDOPEN, _CODeviceName); break;
					case CommonBase.OPOS_OR_BADVERSION: ResultCodeStr = "OPOS_OR_BADVERSION "; _ErrorText = string.Format(OPOSResources.SOPOS_OR_BADVERSION, _CODeviceName); break;
				}
				_ErrorText = FormatText(_ErrorText, _CODeviceName);
				UpdateStatus(OPOS_S_ERROR, _ErrorText);
				WriteTrace("** Failed: {0} OpenService error(OR) {1}", ResultCodeStr, _ErrorText);
				return _nOpenResult;
			}

			// OPOS_IO_STATUSMESSAGE (200) serves here only as the upper bound of the standard
			// error band.
			if (AResultCode < CommonBase.OPOS_IO_STATUSMESSAGE && AResultCode >= 100)
			{
				__SetProperty(PIDX_ResultCode, AResultCode);
				switch (AResultCode)
				{
					case OPOS_SUCCESS:
						{
							UpdateStatus(OPOS_S_IDLE, "");
							return OPOS_SUCCESS;
						}
					case CommonBase.OPOS_E_CLOSED: ResultCodeStr = "OPOS_E_CLOSED     "; _ErrorText = string.Format(OPOSResources.SOPOS_E_CLOSED, _CODeviceName); break;
					case CommonBase.OPOS_E_CLAIMED: ResultCodeStr = "OPOS_E_CLAIMED    "; _ErrorText = string.Format(OPOSResources.SOPOS_E_CLAIMED, _CODeviceName); break;
					case CommonBase.OPOS_E_NOTCLAIMED: ResultCodeStr = "OPOS_E_NOTCLAIMED "; _ErrorText = string.Format(OPOSResources.SOPOS_E_NOTCLAIMED, _CODeviceName); break;
					case CommonBase.OPOS_E_NOSERVICE: ResultCodeStr = "OPOS_E_NOSERVICE  "; _ErrorText = string.Format(OPOSResources.SOPOS_E_NOSERVICE, _CODeviceName); break;
					case CommonBase.OPOS_E_DISABLED: ResultCodeStr = "OPOS_E_DISABLED   "; _ErrorText = string.Format(OPOSResources.SOPOS_E_DISABLED, _CODeviceName); break;
					case CommonBase.OPOS_E_ILLEGAL: ResultCodeStr = "OPOS_E_ILLEGAL    "; _ErrorText = string.Format(OPOSResources.SOPOS_E_ILLEGAL, _CODeviceName); break;
					case CommonBase.OPOS_E_NOHARDWARE: ResultCodeStr = "OPOS_E_NOHARDWARE "; _ErrorText = string.Format(OPOSResources.SOPOS_E_NOHARDWARE, _CODeviceName); break;
					case CommonBase.OPOS_E_OFFLINE: ResultCodeStr = "OPOS_E_OFFLINE    "; _ErrorText = string.Format(OPOSResources.SOPOS_E_OFFLINE, _CODeviceName); break;
					case CommonBase.OPOS_E_NOEXIST: ResultCodeStr = "OPOS_E_NOEXIST    "; _ErrorText = string.Format(OPOSResources.SOPOS_E_NOEXIST, _CODeviceName); break;
					case CommonBase.OPOS_E_EXISTS: ResultCodeStr = "OPOS_E_EXISTS     "; _ErrorText = string.Format(OPOSResources.SOPOS_E_EXISTS, _CODeviceName); break;
					case CommonBase.OPOS_E_FAILURE: ResultCodeStr = "OPOS_E_FAILURE    "; _ErrorText = string.Format(OPOSResources.SOPOS_E_FAILURE, _CODeviceName); break;
					case CommonBase.OPOS_E_TIMEOUT: ResultCodeStr = "OPOS_E_TIMEOUT    "; _ErrorText = string.Format(OPOSResources.SOPOS_E_TIMEOUT, _CODeviceName); break;
					case CommonBase.OPOS_E_BUSY: ResultCodeStr = "OPOS_E_BUSY       "; _ErrorText = string.Format(OPOSResources.SOPOS_E_BUSY, _CODeviceName); break;
					case CommonBase.OPOS_E_DEPRECATED: ResultCodeStr = "OPOS_E_DEPRECATED "; _ErrorText = string.Format(OPOSResources.SOPOS_E_DEPRECATED, _CODeviceName); break;
					// An extended error stores AExtended in ResultCodeExtended and keeps the
					// current text, which SetResultCodeWithMsg then replaces or extends with its
					// own message.
					case CommonBase.OPOS_E_EXTENDED:
						{
							__SetProperty(PIDX_ResultCodeExtended, AExtended);
							_ErrorText = FormatText(_ErrorText, _CODeviceName);
							WriteTrace("** Extended Error: 0x{0:X} ({0}) : {1}", AExtended, _ErrorText);
							if (bOpened == false)
								_nOpenResult = OPOS_OR_FAILEDOPEN;
							UpdateStatus(OPOS_S_ERROR, _ErrorText);
							return AResultCode;
						}
				}
				_ErrorText = FormatText(_ErrorText, _CODeviceName);
				UpdateStatus(OPOS_S_ERROR, _ErrorText);
				WriteTrace("Error : 0x{0:X} ({0} {1}) : '{2}'", (int)AResultCode, ResultCodeStr, _ErrorText);
			}
			else
			{
				// Codes outside every band, for example 50 or 250, are stored as given and the
				// text is left as it was.
				__SetProperty(PIDX_ResultCode, AResultCode);
				UpdateStatus(OPOS_S_ERROR, _ErrorText);
				WriteTrace("Error : 0x{0:X} ({0}) : '{1}'", (int)AResultCode, _ErrorText);
			}
			// Any error before the device is open also marks the open result as OPOS_OR_FAILEDOPEN
			// (306), so GetOpenResult reports a failed open.
			if (bOpened == false)
				_nOpenResult = OPOS_OR_FAILEDOPEN;
			// Reads back the stored ResultCode, so the caller returns exactly what the property
			// shows.
			return __GetPropertyInt(PIDX_ResultCode);
		}

		/// <summary>
		/// Both helpers record the value in _LastReturnValue. 0 is success; any other value,
		/// negative ones included, is failure.
		/// </summary>
		protected bool Succeeded(int AReturnValue)
		{
			_LastReturnValue = AReturnValue;
			return AReturnValue == 0;
		}

		protected bool Failed(int AReturnValue)
		{
			_LastReturnValue = AReturnValue;
			return AReturnValue != 0;
		}

		//NotImpl = "success"  -derived'da exception olsa bile 0 sonuc donduruyor.
		//NotImpl = "failure"  -derived'da exception olsa bile OPOS_E_ILLEGAL sonuc donduruyor
		protected int InvokeOPOSMethod(string MethodName, params object[] args)
		{
			//KIP METHOD PART
			string MName = MethodName;
			// The name may carry options after '?', split on ';' into key=value pairs, for example
			// "PrintNormal?NotImpl=failure". NotImpl decides what a NotImplementedException from
			// the target does: "throw" (0, also used for unknown values) rethrows it, "success"
			// (1) returns 0, and "failure" (2) returns OPOS_E_ILLEGAL with a message.
			int NotImpl = 0;

			if (MethodName.IndexOf('?') >= 0)
			{
				MName = MethodName.Substring(0, MethodName.IndexOf('?'));
				string[] ExInfo = MethodName.Substring(MethodName.IndexOf('?') + 1).Split(new Char[] { ';' });
				for (int i = 0; i < ExInfo.Length; i++)
				{
					string[] PairInfo = ExInfo[i].Split(new char[] { '=' });
					string Command = PairInfo[0];
					if (Command == "NotImpl")
					{
						if (PairInfo[1].Equals("throw", StringComparison.InvariantCultureIgnoreCase))
							NotImpl = 0;
						else if (PairInfo[1].Equals("success", StringComparison.InvariantCultureIgnoreCase))
							NotImpl = 1;
						else if (PairInfo[1].Equals("failure", StringComparison.InvariantCultureIgnoreCase))
							NotImpl = 2;
					}
				}

			}
			//--- KIP METHOD part

			int ret;
			// The outer count is pushed so a method invoked here can call InvokeOPOSMethod again
			// with its own count; the finally block restores it on every exit. The invoked method
			// can read _tryCount to learn which retry it is on.
			_tryCounts.Push(_tryCount);

			try
			{
				_tryCount = 0;
				do
				{
					try
					{
						// Reflection finds public or non-public instance methods by name and
						// unboxes the result to int, so the target must return int. Exceptions
						// from the target arrive wrapped in TargetInvocationException, which is
						// why the handlers test InnerException.
						ret = (int)GetType().GetMethod(MName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, args);
						return ret;
					}
					catch (Exception ex)
					{
						if (ex.InnerException is OPOSExceptionRetry)
						{
							// OPOSExceptionRetry means try again after a growing pause of 20 ms,
							// then 40, 60 and so on. With _maxTryCount at 100, the last pause is 2
							// s and the pauses add up to about 101 s before giving up.
							_tryCount = _tryCount + 1;
							Thread.Sleep(_tryCount * 20);
							WriteTrace("{0} fonksiyonu {1} kez denendi, ancak sonuca ulaşılamadı.", MName, _tryCount);
							continue;
						}
						else if (ex.InnerException is NotImplementedException)
						{
							switch (NotImpl)
							{
								case 0:
									WriteTrace("{0} fonksiyonu hazırlanmamış : {1}", MName, ex.InnerException.Message);
									throw ex.InnerException;

								case 1:
									return OPOS_SUCCESS;

								case 2:
									return SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, "{0} yordamı hazırlanmamış. Sürücü tasarım hatası.", MName);

							}
						}
						else
						{
							WriteTrace("{0} fonksiyonunda hata : {1}", MName, ex.InnerException.Message);
							// Any other failure becomes OPOS_E_FAILURE with the exception message
							// as error text, instead of propagating to the host.
							return SetResultCodeWithMsg(OPOS_E_FAILURE, 0, ex.InnerException.Message); //Hata Devam Etsin için
						}
					}
				} while (_tryCount < _maxTryCount);

				WriteTrace("{0} fonksiyonu {1} kez denendi, ancak sonuca ulaşılamadı.", MName, _tryCount);
				// After the retries, reports the last value the invoked code passed through
				// Succeeded or Failed.
				return SetResultCode(_LastReturnValue);
			}
			finally
			{
				_tryCount = _tryCounts.Pop();
			}
		}

		#endregion

		#region property get/set jobs
		/// <summary>
		/// Runs after a property value really changes, unless the setter passed immediately=true.
		/// DeviceEnabled drives the poll timer and, together with DataEventEnabled, the input
		/// thread; State is forwarded to the host.
		/// </summary>
		protected virtual void __PropertyChanged(int Pidx, object OldValue, object NewValue)
		{
			// In re-open mode every change first calls OpenService again, unless bInOpenService is
			// set.
			if (bOpened && bOpenedEndOnState != 0 && !bInOpenService)
				OpenService("", "", null);

			switch (Pidx)
			{

				case PIDX_DeviceEnabled:
					if (WithTimer) TimerEnabled = IntToBool((int)NewValue);
					// The input thread runs only while DeviceEnabled and DataEventEnabled are both
					// true; turning either off suspends it. ResumeThread starts an unstarted
					// thread, so the first enable starts it.
					if (InputDataThread != null)
					{
						if (IntToBool((int)NewValue) && __GetPropertyBool(PIDX_DataEventEnabled))
							ResumeThread(InputDataThread);
						else
							SuspendThread(InputDataThread);
					}
					break;

				case PIDX_DataEventEnabled:
					if (InputDataThread != null)
					{
						if (IntToBool((int)NewValue) && __GetPropertyBool(PIDX_DeviceEnabled))
							ResumeThread(InputDataThread);
						else
							SuspendThread(InputDataThread);
					}
					break;

				// Every State change, including those UpdateStatus makes inside SetResultCode, is
				// sent to the host as a status update.
				case PIDX_State:
					SOStatusUpdate((int)NewValue);
					break;
				case PIDX_FreezeEvents:
					break;

			}
			
		}

		/// <summary>
		/// Checks only a capability. When CapabilityPIDX names one and it is false, the call fails
		/// with OPOS_E_ILLEGAL and the name without its "PIDX_" prefix, e.g. "CapUpdateFirmware"
		/// for PIDX_CapUpdateFirmware.
		/// </summary>
		protected virtual Int32 __RequirementCheck(Int32 CapabilityPIDX = 0)
		{
			if (CapabilityPIDX != 0)
			{
				if (GetPropertyBool(CapabilityPIDX) == false)
					return SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_EX_NOTCAPABILITY, NameOf(CapabilityPIDX).Substring(5));
			}
			return OPOS_SUCCESS;
		}

		/// <summary>
		/// Checks open, then claimed, then enabled, then capability, and returns the first failure.
		/// Asking only for EnableCheck still yields OPOS_E_CLOSED on a closed device and
		/// OPOS_E_NOTCLAIMED on an unclaimed one.
		/// </summary>
		protected virtual Int32 __RequirementCheck(bool OpenCheck, bool ClaimCheck, bool EnableCheck, Int32 CapabilityPIDX = 0)
		{
			if ((OpenCheck || ClaimCheck || EnableCheck) && bOpened == false)
				return SetResultCode(OPOS_E_CLOSED);

			if ((ClaimCheck || EnableCheck) && GetPropertyBool(PIDX_Claimed) == false)
				return SetResultCode(OPOS_E_NOTCLAIMED);

			if (EnableCheck && GetPropertyBool(PIDX_DeviceEnabled) == false)
				return SetResultCode(OPOS_E_DISABLED);

			if (CapabilityPIDX != 0)
			{
				if (GetPropertyBool(CapabilityPIDX) == false)
					return SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_EX_NOTCAPABILITY, NameOf(CapabilityPIDX).Substring(5));
			}
			return OPOS_SUCCESS;
		}

		/// <summary>
		/// _StatusText is set before State, so the text is already in place when the State change
		/// notifies the host. DirectIO hands it out for OPOS_IO_STATUSMESSAGE.
		/// </summary>
		protected virtual void UpdateStatus(Int32 Status, string StatusText)
		{
			_StatusText = StatusText;
			__SetProperty(PIDX_State, Status);
		}

		public virtual Int32 CheckHealth(Int32 Level)
		{
			// The base accepts every level and succeeds without testing anything.
			return OPOS_SUCCESS;
		}

		/// <summary>
		/// Derived hook for the device-specific claim work. Throwing NotImplementedException, as
		/// the base does, makes ClaimDevice mark the device claimed itself.
		/// </summary>
		public virtual Int32 ClaimDevice_(Int32 Timeout)
		{
			throw new NotImplementedException();
		}

		public Int32 ClaimDevice(Int32 Timeout)
		{
			// Claiming needs an open device. A second claim of an already claimed device succeeds
			// without doing anything.
			if (Failed(__RequirementCheck(true, false, false))) return _LastReturnValue;
			if (GetPropertyBool(PIDX_Claimed)) return SetResultCode(OPOS_SUCCESS);

			// Only exclusive claims are handled; with ExclusiveUse false the call always ends in
			// OPOS_E_ILLEGAL.
			if (ExclusiveUse)
			{
				bool CreatedNew = false;

				// The mutex name joins class and device, e.g. "POSPrinter_Printer1", so every
				// process in the same session that claims that device meets the same mutex. It is
				// created with initial ownership: when CreatedNew is true this thread already owns
				// it, otherwise WaitOne waits up to Timeout milliseconds, and -1 waits forever.
				MutexForClaim = new Mutex(true, _CODeviceClass + "_" + _CODeviceName, out CreatedNew);
				try
				{
					if (CreatedNew || MutexForClaim.WaitOne(Timeout))
					{
						WriteTrace("{0} mutex created", _CODeviceClass + "_" + _CODeviceName);
						try
						{
							if (Failed(ClaimDevice_(Timeout))) return _LastReturnValue;
						}
						catch (NotImplementedException)
						{
							__SetProperty(PIDX_Claimed, true);
						}
						catch (Exception ex)
						{
							WriteTrace("ClaimeDevice_ hata döndü : {0}", ex.Message);
							return SetResultCodeWithMsg(OPOS_E_FAILURE, 0, "ClaimeDevice_ hata döndü : {0}", ex.Message);
						}
						// A successful claim resets to RL_CLAIMDEVICE, which leaves DeviceEnabled
						// off.
						ResetParameters(CommonBase.ResetLevels.RL_CLAIMDEVICE);
						return SetResultCode(OPOS_SUCCESS);
					}
					else
					{
						return SetResultCode(OPOS_E_TIMEOUT);
					}
				}
				catch (System.ArgumentOutOfRangeException)
				{
					return SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_E_ILLEGAL_PARAM, "ClaimDevice");
				 }
				catch (Exception ex)
				{
					// Any other exception, such as AbandonedMutexException when the previous
					// holder ended without releasing, is reported as OPOS_E_ILLEGAL with its
					// message.
					return SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, ex.Message);
				}
				finally
				{
					// A claim that did not succeed gives the mutex up, so that another process
					// can claim the device.
					if (!GetPropertyBool(PIDX_Claimed))
					{
						try { MutexForClaim.ReleaseMutex(); } catch (ApplicationException) { }
						MutexForClaim.Dispose();
						MutexForClaim = null;
					}
				}
			}

			return SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_E_ILLEGAL_METHOD, "ClaimDevice");
		}

		public Int32 ClearInput()
		{
			// Emptying the queue and rewinding the position makes the next InputEvents start at
			// the first new entry.
			InputDataQueue.Clear();
			InputDataQueuePos = 0;
			return OPOS_SUCCESS;
		}

		public Int32 ClearOutput()
		{
			OutputDataQueue.Clear();
			OutputDataQueuePos = 0;
			return OPOS_SUCCESS;
		}

		public Int32 CloseService()
		{
			// A failed release keeps the service open and returns that code.
			if (GetPropertyBool(PIDX_Claimed) && Failed(ReleaseDevice())) return _LastReturnValue;
			bOpened = false;
			UpdateStatus(OPOS_S_CLOSED, "Closed");

			// Logging switches back to the shared "Base" file, which closes this device's own log.
			OpenLogFile("Base", FileShare.ReadWrite);
			WriteTrace("CloseService ({0}, {1})", _CODeviceClass, _CODeviceName);
			return OPOS_SUCCESS;
		}

		//This action must return something for input event data
		//it must not be nothing
		//return CommonBase.InputData..;
		protected virtual CommonBase.InputData InputDataCheck()
		{
			// Polling hook: return the next data read from the device, or null when nothing is
			// waiting. The base throws NotImplementedException, which InputDataAccepted remembers
			// so that polling stops asking.
			throw new NotImplementedException();
		}

		//If InputDataCheck() function is not Implemented, this function must be called with data param
		//But data param is not null, then some feature must be decided such as failure, throw, etc
		protected virtual bool InputDataAccepted(object data = null)
		{
			// With data null this polls InputDataCheck; with data given the poll is skipped, so a
			// driver that pushes its own data keeps working after InputDataCheck was found
			// unimplemented. Data that is not an InputData fails the cast, is traced and gives
			// false.
			if (_bInputFuncNotImplemented && data == null)
				return false;

			try
			{
				CommonBase.InputData indata;
				if (data != null)
					indata = (CommonBase.InputData)data;
				else
					indata = InputDataCheck();

				if (indata != null)
				{
					InputDataQueue.Add(indata);
					return true;
				}

				return false;
			}
			catch (NotImplementedException)
			{
				_bInputFuncNotImplemented = true;
				return false;
			}
			catch (Exception ex)
			{
				WriteTrace("InputDataAccepted hata döndü : {0}", ex.Message);
				return false;
			}
		}

		//After making event of RaiseInputDataEvent function call, user must store the escaped data to SOData
		//This could be called by derived class
		//This method may be called by user timing
		public virtual void InputEvents()
		{
			// At most one queued item is delivered per call, and only while the service is open,
			// the device is enabled, data events are on and events aren't frozen.
			if (bOpened == false || bInputDevice == false) return;
			if (GetPropertyBool(PIDX_DeviceEnabled) == false) return;
			// Once every entry has been delivered, the queue is cleared and the position rewound
			// instead of raising an event.
			if (InputDataQueue.Count > 0 && InputDataQueuePos >= InputDataQueue.Count)
			{ ClearInput(); return; }
			if (GetPropertyBool(PIDX_DataEventEnabled) == false || GetPropertyBool(PIDX_FreezeEvents)) return;
			if (InputDataQueue.Count == 0) return;

			CommonBase.InputData Data = (CommonBase.InputData)InputDataQueue[InputDataQueuePos];
			// DataEventEnabled is turned off before the event is raised, so the application must
			// enable it again for the next item. immediately=true skips __PropertyChanged, so this
			// call does not suspend the input thread.
			__SetProperty(PIDX_DataEventEnabled, false, true);
			try
			{
				// The derived RaiseInputDataEvent builds the event from the item, and its int
				// result goes to the host as the data event status.
				SOData(RaiseInputDataEvent(Data));
			}
			catch (NotImplementedException)
			{
				throw;
			}

			//Queue forwarding
			InputDataQueuePos = InputDataQueuePos + 1;
			if (InputDataQueuePos >= InputDataQueue.Count) ClearInput();
		}
		
		//After making a Data fields(strings, etc), this might be called for Event store in SO
		//Normally this method is called by derived object class
		//The method could be programmed any timing
		//After this function called, must enable to accept a DataEvent, AutoDisable for next event
		public virtual int RaiseInputDataEvent(object Data)
		{
			// Derived hook that turns one queued item into event data; its return value becomes
			// the status of the host's data event.
			throw new NotImplementedException();
		}

		public virtual void OutputEvents()
		{
			while (bOpened == true && bOutputDevice == true)
			{
				int CurPos = OutputDataQueuePos;
				int end = OutputDataQueue.Count;
			}
		}

		public virtual int RaiseOutputDataEvent(object Data)
		{
			throw new NotImplementedException();
		}

		public virtual int OutputComplete(int DataID, object Data)
		{
			throw new NotImplementedException();
		}

		public virtual Int32 CallEvents()
		{
			// Nothing is delivered while events are frozen; COFreezeEvents calls this again once
			// they are thawed.
			if (bFreezeEvents) return OPOS_SUCCESS;

			//Queue forwarding
			while (++OutputDataQueuePos < OutputDataQueue.Count)
			{
				if (OutputDataQueue[OutputDataQueuePos] is CommonBase.InOutData)
				{
					CommonBase.InOutData Data = (CommonBase.InOutData)OutputDataQueue[OutputDataQueuePos];
				}
			}
			return OPOS_SUCCESS;
		}
		#endregion

		#region bu Sinifa ozgu fonksiyonlar
		public virtual Int32 COFreezeEvents(bool Freeze)
		{
			// Only a change from frozen to thawed triggers CallEvents. The flag is cleared first
			// because CallEvents returns at once while it is set. This flag is separate from the
			// FreezeEvents property count.
			if (bFreezeEvents && !Freeze)
			{
				bFreezeEvents = Freeze;
				CallEvents();
			}
			else
			{
				bFreezeEvents = Freeze;
			}
			//Bekleyen bir sey var mi ?
			WriteTrace(String.Format("FreezeEvents {0}", Freeze));
			return OPOS_SUCCESS;
		}

		public virtual Int32 CompareFirmwareVersion_(string FirmwareFileName, out Int32 pResult)
		{
			// The base cannot compare firmware and always reports OPOS_CFV_FIRMWARE_UNKNOWN.
			pResult = OPOS_CFV_FIRMWARE_UNKNOWN;
			return SetResultCode(OPOS_SUCCESS);
		}

		public Int32 CompareFirmwareVersion(string FirmwareFileName, out Int32 pResult)
		{
			// pResult is set first because C# requires an out value on every return path, the
			// early failures included.
			pResult = OPOS_CFV_FIRMWARE_UNKNOWN;
			if (GetPropertyBool(PIDX_CapCompareFirmwareVersion) == false) return SetResultCode(OPOS_E_ILLEGAL);
			if (File.Exists(FirmwareFileName) == false) return SetResultCodeWithMsg(OPOS_E_NOEXIST, 0, OPOSResources.SOPOS_E_NOEXIST, FirmwareFileName);
			return CompareFirmwareVersion_(FirmwareFileName, out pResult);
		}

		public virtual int DirectIO(int lCommand, ref int pData, ref string pString)
		{
			// Base commands: OPOS_IO_STATUSMESSAGE returns _StatusText, OPOS_IO_EXEPATH the host
			// executable path, and the three hash commands a hash of that executable. Other
			// commands leave the arguments untouched and return success; derived classes override
			// this to add theirs.
			switch (lCommand)
			{
				case OPOS_IO_STATUSMESSAGE:
					pString = _StatusText;
					break;
				case OPOS_IO_EXEPATH:
				case OPOS_IO_EXEHASHMD5:
				case OPOS_IO_EXEHASHSHA1:
				case OPOS_IO_EXEHASHSHA256: 
					{
						HashAlgorithm hash;
						// The host executable, not this driver's assembly: the entry assembly when
						// there is one (under Mono the main module is the runtime), else the main module.
						string ModuleFile = Assembly.GetEntryAssembly()?.Location ?? Process.GetCurrentProcess().MainModule.FileName;

						if (lCommand == OPOS_IO_EXEHASHMD5)
							hash = MD5.Create();
						else if (lCommand == OPOS_IO_EXEHASHSHA1)
							hash = SHA1.Create();
						else if (lCommand == OPOS_IO_EXEHASHSHA256)
							hash = SHA256.Create();
						else
						{ pString = ModuleFile; break; }


						try
						{
							using Stream inputStream = File.OpenRead(ModuleFile);

							byte[] hashBytes = hash.ComputeHash(inputStream);
							StringBuilder builder = new StringBuilder();
							for (int i = 0; i < hashBytes.Length; i++)
							{
								// "X2" writes each byte as two uppercase hex digits, so MD5 gives
								// 32 characters, SHA1 40 and SHA256 64.
								builder.Append(hashBytes[i].ToString("X2"));
							}
							pString = builder.ToString();
						}
						catch
						{ 
							// A file that can't be read yields an empty string, and OPOS_E_FAILURE
							// is returned directly without setting ResultCode.
							pString = ""; return OPOS_E_FAILURE; 
						}
						break;

					}
				default:
					break;
			}

			return OPOS_SUCCESS;
		}

		public Int32 GetOpenResult()
		{
			// 0 until SetResultCode records an open-related error.
			return _nOpenResult;
		}

		public bool GetPropertyBool(Int32 PropIndex)
		{
			// The typed getters reject the wrong kind of index with OPOSPrgException: numeric
			// indexes lie below PIDX_STRING and strings from it up. Any non-zero value reads as
			// true, so -1 and 1 both count.
			if (IsNumericPidx(PropIndex))
				return __GetPropertyBool(PropIndex);
			else
			{
				throw new OPOSPrgException(OPOSResources.SOPOSExNonNumericPropertyCalled);
			}
		}

		public Int32 GetPropertyNumber(Int32 PropIndex)
		{
			if (IsNumericPidx(PropIndex))
				return (int)__GetProperty(PropIndex);
			else
			{
				throw new OPOSPrgException(OPOSResources.SOPOSExNonNumericPropertyCalled);
			}
		}

		public string GetPropertyString(Int32 PropIndex)
		{
			if (IsStringPidx(PropIndex))
				return (string)__GetProperty(PropIndex);
			else
			{
				throw new OPOSPrgException(OPOSResources.SOPOSExNonStringPropertyCalled);
			}
		}

		/// <summary>
		/// Opens the service for a class and logical device name. It switches tracing to a
		/// per-device log, loads properties and connection settings from the registry, and sets up
		/// the timer and output thread. pDispatch is the host's event sink; null is accepted, and
		/// the SO event forwarders then do nothing.
		/// </summary>
		public virtual Int32 OpenService(string DeviceClass, string DeviceName, Object pDispatch)
		{
			// A second open is an error, except in re-open mode where it succeeds; property access
			// triggers those re-opens.
			if (bOpened)
			{
				if (bOpenedEndOnState != 0)
					return SetResultCode(OPOS_SUCCESS);
				else
					return SetResultCode(OPOS_OR_ALREADYOPEN);
			}




			// A non-null pDispatch that doesn't implement COPOSEvents throws InvalidCastException
			// here.
			_comObj = (COPOSEvents)pDispatch;

			// FileShare.Read lets others read this device's log but not write it, while the shared
			// base log uses ReadWrite so other instances can open it for writing as well.
			OpenLogFile(DeviceName, FileShare.Read);

			// PowerState starts as unknown; immediately=true stores it without __PropertyChanged.
			__SetProperty(PIDX_PowerState, OPOS_PS_UNKNOWN, true);
			// Its exceptions for a wrong class or a missing key are not caught here, so they reach
			// the caller and the service stays unopened.
			LoadFromRegistry(DeviceClass, DeviceName);
			ResetParameters(CommonBase.ResetLevels.RL_OPENDEVICE1);

			//if WithTimer option is not setted, then check bInputWithTimer if true 
			if (WithTimer == false && bInputDevice && bInputWithTimer)
			{
				// TimerEnabled is set false first, so the timer is created with an infinite due
				// time and doesn't tick before the device is enabled.
				TimerEnabled = false;
				WithTimer = true;
			}

			if (bOutputDevice && bAsyncOutputWithThread)
				OutputDataThread = new Thread(OutputEvents);

			__SetProperty(PIDX_ServiceObjectVersion, 1014001);

			WriteTrace("OpenService-ResetParameters(RL_OPENDEVICE1). ok");
			return OPOS_SUCCESS;
		}

		/// <summary>
		/// Poll period in milliseconds, passed again on every pause and resume.
		/// </summary>
		protected uint TimerInterval = 1000;

		/// <summary>
		/// Timer callback. It pauses the timer while it works so ticks don't overlap, polls for
		/// input when the class polls on a timer, runs the DoTimerEvent hook, and resumes in
		/// finally even when the work throws.
		/// </summary>
		private void DoTimerEventBlock(object state)
		{
			TimerEnabled = false;
			try
			{
				//If thread is accepting queued data, then NotImplementedFunction must not be check : avoid WriteTrace text happen continuously
				if (bInputDevice && bInputWithTimer && !_bInputFuncNotImplemented)
					InputDataAccepted();
				DoTimerEvent(state);
			}
			finally
			{
				TimerEnabled = true;
			}
		}

		/// <summary>
		/// Timer call back pause and resume property, 0 or less is resume, 1 or pos over is pause
		/// </summary>
		internal int TimerEnableCount { get { return _TimerEnableCount; } set { if (_TimerEnableCount != value) { _TimerEnableCount = value; if (_timer == null) return; if (_TimerEnableCount <= 0) _TimerEnableCount = 0; switch (_TimerEnableCount) { case 0: _timer.Change(TimerInterval, TimerInterval); break; case 1: _timer.Change(-1, TimerInterval); break; } } } }
		/// <summary>
		/// Turning this on creates the timer, started at once if TimerEnabled is true and paused
		/// otherwise; turning it off disposes the timer.
		/// </summary>
		protected bool WithTimer { get { return bWithTimer; } set { if (bWithTimer != value) { bWithTimer = value; if (value) { if (_timer == null) { if (TimerEnabled) _timer = new Timer(DoTimerEventBlock, this, 0, TimerInterval); else _timer = new Timer(DoTimerEventBlock, this, -1, TimerInterval); } } else { if (_timer != null) _timer.Dispose(); _timer = null; } } } }
		/// <summary>
		/// Pause-counter view: false adds one pause and true removes one, and the timer runs only
		/// at zero. Example: two false sets give 2; one true gives 1 and the timer stays paused; a
		/// second true gives 0 and it resumes through Change, firing a TimerInterval later.
		/// </summary>
		protected bool TimerEnabled { get { return TimerEnableCount == 0; } set { if (value) TimerEnableCount--; else TimerEnableCount++; } }
		/// <summary>
		/// Derived hook run on each tick after input polling; the base does nothing.
		/// </summary>
		protected virtual void DoTimerEvent(object state) { }

		/// <summary>
		/// Derived hook for the device-specific release. Throwing NotImplementedException, as the
		/// base does, makes ReleaseDevice clear Claimed itself.
		/// </summary>
		public virtual int ReleaseDevice_()
		{
			throw new NotImplementedException();
		}

		public Int32 ReleaseDevice()
		{
			// Disabling comes first, so the timer and input thread stop before the claim is
			// dropped.
			if (GetPropertyBool(PIDX_DeviceEnabled)) __SetProperty(PIDX_DeviceEnabled, false);

			if (GetPropertyBool(PIDX_Claimed))
			{
				// ReleaseMutex throws unless the calling thread owns the mutex, for example when
				// the release runs on a different thread than the claim. The empty catch absorbs
				// that, and the device release continues.
				if (ExclusiveUse && MutexForClaim != null)
				{
					try
					{
						MutexForClaim.ReleaseMutex();
						MutexForClaim.Dispose();
						MutexForClaim = null;
						WriteTrace("{0} mutex released", _CODeviceClass + "_" + _CODeviceName);
					}
					catch { }
				}

				try
				{
					// A derived ReleaseDevice_ must clear Claimed itself; only the
					// NotImplementedException path does that here.
					if (Failed(ReleaseDevice_())) return _LastReturnValue;
					return SetResultCode(OPOS_SUCCESS);
				}
				catch (NotImplementedException)
				{
					__SetProperty(PIDX_Claimed, false);
				}
				catch (Exception ex)
				{
					WriteTrace("ReleaseDevice_ hata döndü : {0}", ex.Message);
					return SetResultCodeWithMsg(OPOS_E_FAILURE, 0, "ReleaseDevice_ hata döndü : {0}", ex.Message);
				}
				WriteTrace("{0} released", __GetProperty(PIDX_DeviceName));
				return SetResultCode(OPOS_SUCCESS);
			}
			else
			{
				// Releasing an unclaimed device is an illegal call.
				return SetResultCodeWithMsg(OPOS_E_ILLEGAL, 0, OPOSResources.SOPOS_E_ILLEGAL_METHOD, "ReleaseDevice");
			}

		}

		public virtual Int32 ResetStatistics_(string StatisticsBuffer)
		{
			// The base keeps no statistics, so there is nothing to reset.
			return OPOS_SUCCESS;
		}

		public virtual Int32 ResetStatistics(string StatisticsBuffer)
		{
			// Both statistics capabilities are required. After the hook succeeds, RL_STATISTICS
			// lets a derived ResetParameters clear its counters.
			if (GetPropertyBool(PIDX_CapStatisticsReporting) == false || GetPropertyBool(PIDX_CapUpdateStatistics) == false)
				return SetResultCode(OPOS_E_ILLEGAL);
			if (Failed(ResetStatistics_(StatisticsBuffer))) return _LastReturnValue;

			ResetParameters(CommonBase.ResetLevels.RL_STATISTICS);
			return SetResultCode(OPOS_SUCCESS);
		}

		/// <summary>
		/// Reading equipment statistics from POS_retrieveStatistics OPOS unit
		/// </summary>
		public virtual Int32 RetrieveStatistics_(ref string pStatisticsBuffer)
		{
			return OPOS_SUCCESS;
		}

		/// <summary>
		/// Reading equipment statistics from POS_retrieveStatistics OPOS unit
		/// </summary>
		public virtual Int32 RetrieveStatistics(ref string pStatisticsBuffer)
		{
			// Only CapStatisticsReporting is required to read statistics; the derived hook fills
			// pStatisticsBuffer.
			if (GetPropertyBool(PIDX_CapStatisticsReporting) == false) return SetResultCode(OPOS_E_ILLEGAL);
			if (Failed(RetrieveStatistics_(ref pStatisticsBuffer))) return _LastReturnValue;

			return SetResultCode(OPOS_SUCCESS);
		}

		/// <summary>
		/// The IOPOSEvents retrieve the data from the Service Object.
		/// </summary>
		/// <param name="Status">
		/// This arguemnt is a number that corresponds to the input status value. 
		/// If BinaryConversion property is in effect, then this argument value may not be 
		/// a value that can be distinguished from a character. Furthermore, in this case 
		/// there is no restriction on the bit format being used.
		///           
		/// If other than that, this argument is a value of ASCII code foramt. 
		/// </param>
		public virtual void SOData(Int32 Status)
		{
			// Forwards to the host's event sink; without one the event is dropped.
			if (_comObj != null) _comObj.SOData(Status);
		}

		/// <summary>
		/// The IOPOSEvents informs the Control Object of information unique to the device.
		/// </summary>
		/// <param name="EventNumber">
		/// This argument is a number unique to each device that corresponds to the vendor-
		/// specific information. 
		/// </param>
		/// <param name="pData">
		/// This argument is a number unique to each device that corresponds to the vendor-specific information. 
		/// The meaning of this argument is also unique to each device.
		/// </param>
		/// <param name="pString">
		/// This argument represents an unknown number of pasired NULL-separated vendor-unique defined strings.
		/// Each string contains a pair of values separated by a tab(0x09) character and with no spaces in between.        
		/// </param>
		public virtual void SODirectIO(Int32 EventNumber, ref Int32 pData, ref string pString)
		{
			// pData and pString come back with whatever the host's sink writes into them.
			if (_comObj != null) _comObj.SODirectIO(EventNumber, ref pData, ref pString);
		}

		/// <summary>
		/// The IOPOSEvents proceeds the error process for this failure if the Service Object detects 
		/// a failure occurrence during asynchronous processing.
		/// </summary>
		/// <param name="ResultCode">
		/// This argument is the same as the value OPOS obtains at the result code. 
		/// </param>
		/// <param name="ResultCodeExtended">
		/// This argument is the same as the value OPOS obtains at the result code. 
		/// </param>
		/// <param name="ErrorLocus">
		///<para> OPOS_EL_OUTPUT(1)</para> 
		///<para> The Control Object can request processing for re-printing, and the control to be returned to 
		///synchronous processing. </para>  
		///<para> OPOS_EL_INPUT(2) </para>
		///<para> The information that is about to be entered is returned in the response argument.</para> 
		///<para> OPOS_EL_INPUT_DATA(3)</para>
		///<para> The Control Object can request the deletion of the relevant data. </para>
		/// </param>  
		/// <param name="pErrorResponse">
		/// This argument contains the response value for the Service Object corresponding the 
		/// error reaction method when the Service Object suspends the processing. 
		/// However, the value that can be returned may differ depending on the value that is contained in the 
		/// argument.      
		/// The follow is a possible return value for pErroResponses: 
		///<para> OPOS_ER_CLEAR(12)</para>
		///<para> OPOS_ER_CONTINUE(13)</para>           
		///<para> OPOS_ER_RETRY(11); </para>
		/// </param>
		public virtual void SOError(Int32 ResultCode, Int32 ResultCodeExtended, Int32 ErrorLocus, ref Int32 pErrorResponse)
		{
			// The host chooses the recovery in pErrorResponse, for example OPOS_ER_RETRY,
			// OPOS_ER_CLEAR or OPOS_ER_CONTINUE.
			if (_comObj != null) _comObj.SOError(ResultCode, ResultCodeExtended, ErrorLocus, ref pErrorResponse);
		}

		/// <summary>
		/// The IOPOSEvents, that notifies the Control Object of the asynchronous output.
		/// </summary>
		/// <param name="OutputID">
		/// This argument contains the ID of the asynchronous output operation for which the process has been completed.
		/// </param>
		public virtual void SOOutputComplete(Int32 OutputID)
		{
			if (_comObj != null) _comObj.SOOutputComplete(OutputID);
		}

		/// <summary>
		/// Start the SO and switch to the WaitForSingleObject stand-by status in the waiting loop to end SO
		/// The Control Object provides information about the process that, which is executing the COsinstance
		/// To call the Service Object, and this method also controls the SO lifetime.
		/// </summary>
		/// <returns> Returns the process ID, 0 if no Control Object is attached. </returns>
		public virtual Int32 SOProcessID()
		{
			Int32 nProcessID = 0;

			// nProcessID stays 0 when no host is attached.
			if (_comObj != null) _comObj.SOProcessID(out nProcessID);
			return nProcessID;
		}

		/// <summary>
		/// Sends a notification to the Control Object about information unique to the device.
		/// </summary>
		/// <param name="Data">
		/// A value of Data notified by the Service Object. 
		/// See the State property for the constant definitions.
		/// </param>
		public virtual void SOStatusUpdate(Int32 Data)
		{
			// __PropertyChanged calls this on every State change.
			if (_comObj != null) _comObj.SOStatusUpdate(Data);
		}

		public virtual Int32 UpdateFirmware_(string FirmwareFileName)
		{
			return SetResultCode(OPOS_SUCCESS);
		}

		public virtual Int32 UpdateFirmware(string FirmwareFileName)
		{
			// The capability is checked first, then the file must exist, before the derived hook
			// runs.
			if (GetPropertyBool(PIDX_CapUpdateFirmware) == false) return SetResultCode(OPOS_E_ILLEGAL);
			if (File.Exists(FirmwareFileName) == false) return SetResultCodeWithMsg(OPOS_E_NOEXIST, 0, OPOSResources.SOPOS_E_NOEXIST, FirmwareFileName);
			return UpdateFirmware_(FirmwareFileName);
		}

		public virtual Int32 UpdateStatistics_(string StatisticsBuffer)
		{
			return OPOS_SUCCESS;
		}

		public Int32 UpdateStatistics(string StatisticsBuffer)
		{
			// Unlike ResetStatistics, only CapUpdateStatistics is checked, and the hook's result
			// is returned as is.
			if (GetPropertyBool(PIDX_CapUpdateStatistics) == false) return SetResultCode(OPOS_E_ILLEGAL);
			return UpdateStatistics_(StatisticsBuffer);
		}
		#endregion

		#region SetProperty
		public void SetPropertyNumber(int PropIndex, int Number)
		{
			// Public setters go through __SetProperty, so the kind of index is checked and a real
			// change runs __PropertyChanged.
			__SetProperty(PropIndex, Number);
		}

		public void SetPropertyString(int PropIndex, string String)
		{
			__SetProperty(PropIndex, String);
		}

		public Int32 ClearInputProperties()
		{
			// The base keeps no input properties, so this always succeeds.
			return OPOS_SUCCESS;
		}
		#endregion
	}
}
