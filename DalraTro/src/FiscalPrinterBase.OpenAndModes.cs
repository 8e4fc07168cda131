/*
 * Base fiscal-printer service logic: it reads and writes device settings in the registry, opens
 * the device in a resumable staged sequence, checks the fiscal ID, and runs the begin/end pairs of
 * each printing mode. The begin/end methods all follow one pattern. They pass `__RequirementCheck`
 * with a capability index, check the current `PrinterState` where the mode needs it, delegate the
 * device work to a named method through `InvokeOPOSMethod`, and only on success move
 * `PrinterState` (or the training flag) to the next value. `ResetParameters` and stage 8 of
 * `OpenService` derive the quantity and amount limits from device properties. `EndFiscalReceipt`
 * closes the receipt that `BeginFiscalReceipt` created in `AktifEvrak`.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Newtonsoft.Json;
using Microsoft.Win32;
using PrinterStates = DalraTro.FiscalPrinterBase;
using FptrErrorCodeExtended = DalraTro.FiscalPrinterBase;
using CommonProps = DalraTro.CommonBase;


namespace DalraTro
{
	/// <summary>
	/// SmartOPOS Fiscal Printer Implementation for Turkish Authorized Fiscal Printer Model.
	/// </summary>
	public abstract partial class FiscalPrinterBase : CommonBase
	{
        /// <summary>
        /// POS Bilgilerini Yükler
        /// </summary>
        protected virtual int LoadFiscalInfos(ref int _LoadState)
        {
            // `state` starts at 0 and is passed to `_GetData` as its argument, then reused as the
            // parse target. If the call fails or the text is not an integer, `DayOpened` is left
            // as it was. The method always returns 0, so stage 7 of `OpenService` never stops
            // here.
            int state = 0;
            string result = "";

            // A parsed value of 0 or 1 marks the day as opened; for example "2" sets `DayOpened`
            // to false.
            if (Succeeded(_GetData(20, state, ref result)) && int.TryParse(result, out state))
                __SetProperty(PIDXFptr_DayOpened, state <= 1, false );

            return 0;
        }

        /// <summary>
		/// Cihaza ait Yazılım bilgilerinin kontrolü yapılır.
		/// </summary>
        protected virtual int CheckPOSInfo(ref int _LoadState)
        {
            // With `CapReadFiscalID`, the ID read from the device must match the configured one.
            // Without it, a configured ID only has to exist.
            if ( DeviceSettings.DeviceInfo.CapReadFiscalID)
            {
                string s = "";

                // The return code is ignored; an empty result string alone decides that the ID
                // could not be read.
                _GetData(9, 0, ref s);

                if (s == "")
                    return SetResultCodeWithMsg(OPOS_ORS_NOTSUPPORTED, 0, OPOSResources.SOPOS_EFPTR_FISCAL_ID_CANNOT_READ);

                // A missing configured ID is fetched through direct IO 301 straight into the
                // `DeviceInfo` field by ref. `WriteDeviceInfo` later persists it because it is no
                // longer empty.
                if (DeviceSettings.DeviceInfo.FiscalPrinterID == "")
                    _SODirectIO(301, 0, ref DeviceSettings.DeviceInfo.FiscalPrinterID);

                if (DeviceSettings.DeviceInfo.FiscalPrinterID == "")
                    return SetResultCodeWithMsg(OPOS_ORS_FISCAL_ID_NOT_DEFINED, 0, OPOSResources.SOPOS_EFPTR_FISCAL_ID_NOT_DEFINED);

                // The comparison uses invariant culture and ignores case, so "ab12" and "AB12"
                // match.
                if (DeviceSettings.DeviceInfo.FiscalPrinterID.Equals(s, StringComparison.InvariantCultureIgnoreCase) == false)
                    return SetResultCodeWithMsg(OPOS_ORS_FISCAL_ID_INVALID, 0, OPOSResources.SOPOS_EFPTR_FISCAL_ID_INVALID);
            }
            else
            {
                if (DeviceSettings.DeviceInfo.FiscalPrinterID == "")
                    _SODirectIO(301, 0, ref DeviceSettings.DeviceInfo.FiscalPrinterID);

                if (DeviceSettings.DeviceInfo.FiscalPrinterID == "")
                    return SetResultCodeWithMsg(OPOS_ORS_FISCAL_ID_NOT_DEFINED, 0, OPOSResources.SOPOS_EFPTR_FISCAL_ID_NOT_DEFINED);
            }

            // Success here lets stage 6 of `OpenService` advance to loading fiscal infos.
            return SetResultCode(OPOS_SUCCESS);
        }

       /// <summary>
        /// Hook point for F-Printer specific E-receipt object. E-Receipt helper returns this
        /// object when user request 'get e-receipt object'. This method avoid possible unneccessary
        /// re-creation of device specific objects.
        /// </summary>
	    public virtual object GetDeviceSpecificEvrakHelperObject(object item)
	    {
	        // Returns null in this class, meaning no device-specific helper object.
	        return null;
	    }

        /// <summary>
        /// Yazar Kasanın herhangi bir işlemi olup olmadığı kontrol edilir
        /// </summary>
        protected virtual int CheckFiscalPrinterStates()
        {
            // Returns 0 without checking anything.
            return 0;
        }

		/// <summary>
		/// Base settings are read first, then the fiscal ID, the definitions and transform file
		/// paths, and the capability flags.
		/// </summary>
		protected override void ReadDeviceInfo(RegistryKey rk)
		{
            bool defFileread = false;

			base.ReadDeviceInfo(rk);

			// A missing `PrgFiscalID` value gives "", which `CheckPOSInfo` treats as "not
			// defined".
			DeviceSettings.DeviceInfo.FiscalPrinterID = (string)rk.GetValue("PrgFiscalID", "");

			// *****************************************
			// Definition file - Tanımlamaları okutuyoruz.

            DeviceSettings.DeviceInfo.DefinitionsFile = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), _CODeviceName + ".def");
            // The first existing candidate wins. The order is: device name, base device name (only
            // when non-empty), type name, assembly file name, device class, and finally the
            // registry `DefinitionsFile` value.
            defFileread = File.Exists(DeviceSettings.DeviceInfo.DefinitionsFile);

            if (! defFileread)
            {
                if (_CODeviceBaseName != "")
                {
                    DeviceSettings.DeviceInfo.DefinitionsFile = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), _CODeviceBaseName + ".def");
                    defFileread = File.Exists(DeviceSettings.DeviceInfo.DefinitionsFile);
                }
                if (!defFileread)
                {
                    DeviceSettings.DeviceInfo.DefinitionsFile = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), GetType().Name + ".def");
                    defFileread = File.Exists(DeviceSettings.DeviceInfo.DefinitionsFile);
                }
                if (! defFileread)
                {
                    DeviceSettings.DeviceInfo.DefinitionsFile = Path.ChangeExtension(GetType().Assembly.Location, ".def");
                    defFileread = File.Exists(DeviceSettings.DeviceInfo.DefinitionsFile);
                }
                if (!defFileread)
                {
                    DeviceSettings.DeviceInfo.DefinitionsFile = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), _CODeviceClass + ".def");
                    defFileread = File.Exists( DeviceSettings.DeviceInfo.DefinitionsFile);
                }
                if (! defFileread)
                {
                    // The registry lookup defaults to the device-class candidate. When the key is
                    // absent, `DefinitionsFile` keeps a path even though no file exists there.
                    DeviceSettings.DeviceInfo.DefinitionsFile = (string)rk.GetValue("DefinitionsFile", DeviceSettings.DeviceInfo.DefinitionsFile);
                    defFileread = File.Exists( DeviceSettings.DeviceInfo.DefinitionsFile);
                }
            }
			
			// The transform path is the definitions path with a `.xslt` extension, unless the
			// registry overrides it. A path that does not exist is blanked to "".
			DeviceSettings.DeviceInfo.TransformFile = Path.ChangeExtension(DeviceSettings.DeviceInfo.DefinitionsFile,  ".xslt");
			DeviceSettings.DeviceInfo.TransformFile = (string)rk.GetValue("TransformFile", DeviceSettings.DeviceInfo.TransformFile);
			if (!File.Exists(DeviceSettings.DeviceInfo.TransformFile))
                DeviceSettings.DeviceInfo.TransformFile = "";

			// Every `GetValue` defaults to the current field value, so a missing key keeps
			// whatever `DeviceInfo` already holds.
			DeviceSettings.DeviceInfo.CapDocumentTypes = (FiscalDocumentType)(int)rk.GetValue("CapDocumentTypes", (int)DeviceSettings.DeviceInfo.CapDocumentTypes);
			DeviceSettings.DeviceInfo.CapEscPos = Convert.ToBoolean(rk.GetValue("EscPosCompatible", DeviceSettings.DeviceInfo.CapEscPos));
			DeviceSettings.DeviceInfo.CapForeignCurrency = Convert.ToBoolean(rk.GetValue("CapForeignCurrency", DeviceSettings.DeviceInfo.CapForeignCurrency));
			DeviceSettings.DeviceInfo.CapOverrideCurrencyRate = Convert.ToBoolean(rk.GetValue("CapOverrideCurrencyRate", DeviceSettings.DeviceInfo.CapOverrideCurrencyRate));
			DeviceSettings.DeviceInfo.CapMultiBankCardPayment = Convert.ToBoolean(rk.GetValue("CapMultiBankCardPayment", DeviceSettings.DeviceInfo.CapMultiBankCardPayment));
			DeviceSettings.DeviceInfo.CapBankAppSelectOnPos = Convert.ToBoolean(rk.GetValue("CapBankAppSelectOnPos", DeviceSettings.DeviceInfo.CapBankAppSelectOnPos));
			DeviceSettings.DeviceInfo.CapBankAppBonusOnPos = Convert.ToBoolean(rk.GetValue("CapBankAppBonusOnPos", DeviceSettings.DeviceInfo.CapBankAppBonusOnPos));
			DeviceSettings.DeviceInfo.CapBankCardInfo = Convert.ToBoolean(rk.GetValue("CapBankCardInfo", DeviceSettings.DeviceInfo.CapBankCardInfo));
			DeviceSettings.DeviceInfo.CapBankAppList = Convert.ToBoolean(rk.GetValue("CapBankAppList", DeviceSettings.DeviceInfo.CapBankAppList));
			DeviceSettings.DeviceInfo.CapUnitType = Convert.ToBoolean(rk.GetValue("CapUnitType", DeviceSettings.DeviceInfo.CapUnitType));
			DeviceSettings.DeviceInfo.ReqSelectBankApp = Convert.ToBoolean(rk.GetValue("SelectBankAppFirst", DeviceSettings.DeviceInfo.ReqSelectBankApp));
			DeviceSettings.DeviceInfo.ReqSelectCashier = Convert.ToBoolean(rk.GetValue("RequireSelectCashier", DeviceSettings.DeviceInfo.ReqSelectCashier));

			// *****************************************
		}

		/// <summary>
		/// The three string settings are written only when non-empty, so a blank value never
		/// overwrites a stored one. The capability flags are always written, under the same names
		/// `ReadDeviceInfo` reads (`CapEscPos` as `EscPosCompatible`, for example).
		/// </summary>
		protected override void WriteDeviceInfo(RegistryKey rk)
		{
			base.WriteDeviceInfo(rk);

            if (DeviceSettings.DeviceInfo.FiscalPrinterID != "")
                rk.SetValue("PrgFiscalID", DeviceSettings.DeviceInfo.FiscalPrinterID);

            if (DeviceSettings.DeviceInfo.DefinitionsFile != "")
                rk.SetValue("DefinitionsFile", DeviceSettings.DeviceInfo.DefinitionsFile);
            if (DeviceSettings.DeviceInfo.TransformFile != "")
                rk.SetValue("TransformFile", DeviceSettings.DeviceInfo.TransformFile);

			rk.SetValue("CapDocumentTypes", (int)DeviceSettings.DeviceInfo.CapDocumentTypes);
			rk.SetValue("EscPosCompatible", DeviceSettings.DeviceInfo.CapEscPos);
			rk.SetValue("CapForeignCurrency", DeviceSettings.DeviceInfo.CapForeignCurrency);
			rk.SetValue("CapOverrideCurrencyRate", DeviceSettings.DeviceInfo.CapOverrideCurrencyRate);
			rk.SetValue("CapMultiBankCardPayment", DeviceSettings.DeviceInfo.CapMultiBankCardPayment);

			rk.SetValue("SelectBankAppFirst", DeviceSettings.DeviceInfo.ReqSelectBankApp);
			rk.SetValue("RequireSelectCashier", DeviceSettings.DeviceInfo.ReqSelectCashier);

			rk.SetValue("CapBankAppSelectOnPos", DeviceSettings.DeviceInfo.CapBankAppSelectOnPos);
			rk.SetValue("CapBankAppBonusOnPos", DeviceSettings.DeviceInfo.CapBankAppBonusOnPos);
			rk.SetValue("CapBankCardInfo", DeviceSettings.DeviceInfo.CapBankCardInfo);
			rk.SetValue("CapBankAppList", DeviceSettings.DeviceInfo.CapBankAppList);
			rk.SetValue("CapUnitType", DeviceSettings.DeviceInfo.CapUnitType);

		}

		/// <summary>
		/// The first switch cascades through `goto case`. `RL_CREATE` also runs the `OPENDEVICE1`
		/// and `OPENDEVICE2` resets, and `OPENDEVICE1` also runs `OPENDEVICE2`.
		/// </summary>
		protected override void ResetParameters(ResetLevels Level)
		{
			base.ResetParameters(Level);
			switch (Level)
			{
				case ResetLevels.RL_CREATE:
					// `DeviceInfo` is cleared only at creation, so registry-loaded settings
					// survive later reopen levels.
					DeviceSettings.DeviceInfo.Clear();
                    goto case ResetLevels.RL_OPENDEVICE1;
				case ResetLevels.RL_OPENDEVICE1:
					__SetProperty(PIDXFptr_DayOpened, false, false );
					__SetProperty(PIDXFptr_ChangeDue, OPOSResources.SFPTR_ChangeDue, false );
					__SetProperty(PIDXFptr_CapPercentAdjustment, true, true);
					__SetProperty(PIDXFptr_CapSubPercentAdjustment, true, true);
					__SetProperty(PIDXFptr_CapAmountAdjustment, true, true);
					__SetProperty(PIDXFptr_CapSubAmountAdjustment, true, true);
					// A receipt begun without a FiscalReceiptType is a sales receipt.
					__SetProperty(PIDXFptr_FiscalReceiptType, (int)FiscalReceiptType.FPTR_RT_SALES, false);
                    goto case ResetLevels.RL_OPENDEVICE2;
				case ResetLevels.RL_OPENDEVICE2:
					__SetProperty(PIDXFptr_DuplicateReceipt, false, false );
					// Every level that reaches `OPENDEVICE2` resets `_StatesChecked` and the
					// duplicate-receipt flag.
					_StatesChecked = false;
					break;
			}

			// The second switch does not cascade. `FiscalInfo` is cleared only at exactly
			// `RL_OPENDEVICE1`, not at `RL_CREATE`.
			switch (Level)
			{
                case ResetLevels.RL_OPENDEVICE1:
                    DeviceSettings.FiscalInfo.Clear();
				    break;
                case ResetLevels.RL_OPENED:

                    // On `RL_OPENED` the print helper buffer is cleared and reset before the
                    // numeric limits are derived from the device properties.
                    prn.Helper.ClearBuffer();
                    prn.Helper.Reset();

                    _QuantityMax = PlaceValueOfNumberOfDigits(__GetPropertyInt(PIDXFptr_QuantityLength));
                    // A zero place value falls back to 9 before the adjustment below.
                    if (_QuantityMax == 0)
                        _QuantityMax = 9;
                    _QuantityMax = (1 - 1 / _QuantityMax) * _QuantityMax;

                    _QuantityDecimalDivider = PlaceValueOfNumberOfDigits(__GetPropertyInt(PIDXFptr_QuantityDecimalPlaces));
                    // Non-positive dividers fall back to 1, so the divisions that follow never
                    // divide by zero.
                    if (_QuantityDecimalDivider <= 0)
                        _QuantityDecimalDivider = 1;
                    // The quantity ceiling is scaled down by the quantity decimal divider.
                    _QuantityMax /= _QuantityDecimalDivider;

                    _AmountDecimalDivider = PlaceValueOfNumberOfDigits(__GetPropertyInt(PIDXFptr_AmountDecimalPlaces));
                    if (_AmountDecimalDivider <= 0)
                        _AmountDecimalDivider = 1;

                    // When `_DuzeltmeDegeri` still holds 0.0001, it becomes one unit of the last
                    // amount digit. For example, a divider of 100 gives 0.01.
                    if (_DuzeltmeDegeri == 0.0001M)
                        _DuzeltmeDegeri = 1.0M / _AmountDecimalDivider;

                    // `NumVatRates` is updated only when tax types were loaded; otherwise it keeps
                    // its previous value.
                    if (DeviceSettings.TaxTypes.Count > 0)
                        __SetProperty(PIDXFptr_NumVatRates, DeviceSettings.TaxTypes.Count, false );

                    break;
			}
		}

		/// <summary>
		/// Payment types are unique by their char code. An unknown code is created and added, so
		/// later calls with the same char return the same instance. `ATypeName` is used only when
		/// the type is created.
		/// </summary>
		public PaymentType GetPaymentType(char AType, string ATypeName="")
		{
		    PaymentType T = DeviceSettings.PaymentTypes.Find(x => (x.Type == AType));
		    if (T == null)
		    {
                T = new PaymentType(AType, ATypeName);
                DeviceSettings.PaymentTypes.Add(T);
		    }
		    return T;
		}

	    /// <summary>
	    /// No-op returning 0. `EndFiscalReceipt` calls it first and stops if it fails.
	    /// </summary>
	    protected virtual int SendAsyncBuffer()
	    {
            return 0;
	    }

        /// <summary>
        /// No-op returning 0. `EndFiscalReceipt` ignores its result.
        /// </summary>
        protected virtual int ReleaseAsyncBuffer()
        {
            return 0;
        }

        #region Staged OpenService

		/// <summary>
		/// Stages 0–8 run in order, and each success increments `stageState`. `eState` and
		/// `LoadState` are passed by ref so a retried stage can keep its progress, and they reset
		/// to 0 once a stage completes. The method is sealed, so subclasses change the behaviour by
		/// overriding the stage methods.
		/// </summary>
		public override sealed int OpenService(string DeviceClass, string DeviceName, object pDispatch)
		{
			var stageState = 0;
			var eState = 0;
			var LoadState = 0;

			bInOpenService = true;
			// On a repeat call for an already opened object, the loop resumes from the stored
			// stage and runs to the end. Setting `bOpenedEndOnState` to 9 routes the exit to the
			// second-call branch below.
			if (bOpened && bOpenedEndOnState != 0)
			{
				stageState = bOpenedEndOnState;
				bOpenedEndOnState = 9;
			}

			do
			{
				try
				{
					switch (stageState)
					{
						// Stage 0 is the base open. Any stage failure returns `_nOpenResult` at
						// once.
						case 0:	if (Failed(base.OpenService(DeviceClass, DeviceName, pDispatch)))
									return _nOpenResult;

								stageState++;
								eState = 0;
								break;

						// Stage 1 opens the connection; `eState` records its progress.
						case 1: if (Failed(OpenConnection(ref eState)))
									return _nOpenResult;

								stageState++;
								eState = 0;
                            break;

						// Stages 2–5 load POS info, tax rates, unit types and predefined payment
						// types.
						case 2: if (Failed(LoadPOSInfo(ref LoadState)))
									return _nOpenResult;

								stageState++;
								LoadState = 0;
						    break;

						case 3: if (Failed(LoadTaxInfos(ref LoadState)))
									return _nOpenResult;

								stageState++;
								LoadState = 0;
						    break;

						case 4: if (Failed(LoadUnitTypes(ref LoadState)))
									return _nOpenResult;

								stageState++;
								LoadState = 0;
						    break;

						case 5: if (Failed(LoadPredefinedPaymentTypes(ref LoadState)))
									return _nOpenResult;

								stageState++;
								LoadState = 0;
						    break;
                        
                        // Stage 6 validates the fiscal ID, so every data load before it has
                        // already been done.
                        case 6: if (Failed(CheckPOSInfo(ref LoadState)))
                            return _nOpenResult;

                            stageState++;
                            LoadState = 0;
                            break;

						case 7:
						    if (Failed(LoadFiscalInfos(ref LoadState)))
						        return _nOpenResult;

							stageState++;
							LoadState = 0;
						break;


                    // Stage 8 derives the same limits as `ResetParameters` at `RL_OPENED`. It then
                    // runs the `OPENDEVICE2` reset, which clears the duplicate-receipt flag and
                    // `_StatesChecked`.
                    case 8:
						prn.Helper.ClearBuffer();
						prn.Helper.Reset();

						_QuantityMax = PlaceValueOfNumberOfDigits(__GetPropertyInt(PIDXFptr_QuantityLength));
						if (_QuantityMax == 0)
							_QuantityMax = 9;
						_QuantityMax = (1 - 1 / _QuantityMax) * _QuantityMax;

						_QuantityDecimalDivider = PlaceValueOfNumberOfDigits(__GetPropertyInt(PIDXFptr_QuantityDecimalPlaces));
						if (_QuantityDecimalDivider <= 0)
							_QuantityDecimalDivider = 1;
						_QuantityMax /= _QuantityDecimalDivider;

						_AmountDecimalDivider = PlaceValueOfNumberOfDigits(__GetPropertyInt(PIDXFptr_AmountDecimalPlaces));
						if (_AmountDecimalDivider <= 0)
							_AmountDecimalDivider = 1;

                        if (_DuzeltmeDegeri == 0.0001M)
							_DuzeltmeDegeri = 1.0M / _AmountDecimalDivider;

						if (DeviceSettings.TaxTypes.Count > 0)
							__SetProperty(PIDXFptr_NumVatRates, DeviceSettings.TaxTypes.Count, false );

						ResetParameters(ResetLevels.RL_OPENDEVICE2);
						stageState++;
						break;
					}
				}
				catch (NotImplementedException e)
				{
					// A stage that throws `NotImplementedException` is skipped. The trace shows
					// the already advanced stage number.
					stageState++;
					WriteTrace("Open Service Error Stage : {0} Error :  {1}", stageState, e.Message);
				}
				catch (OPOSExceptionRetry e)
				{
					_ErrorText = e.Message;
					WriteTrace("Open Service Error Retry Stage : {0} Error :  {1}", stageState, e.Message);
					// The same stage is repeated after 200 ms, keeping its ref progress counters.
					Thread.Sleep(200);
				}
				catch (OPOSExceptionRetryAll e)
				{
					WriteTrace("Open Service Error Retry All Stage : {0} Error :  {1}", stageState, e.Message);
					// All stages restart from 0 after 200 ms. `LoadState` is not reset here.
					stageState = 0;
					eState = 0;
					Thread.Sleep(200);
				}
				catch (Exception e)
				{
					// Any other exception aborts the open with `OPOS_E_NOSERVICE` and clears
					// `bInOpenService`.
					bInOpenService = false;
					return SetResultCodeWithMsg(OPOS_E_NOSERVICE, 0, e.Message);
				}
			} while (stageState < 9 && (bOpenedEndOnState == 0 || stageState < bOpenedEndOnState));

			if (bOpened && bOpenedEndOnState != 0 && stageState >= bOpenedEndOnState)
			{
				// Clearing the marker ends the resumed open; the stored result code decides the
				// return value.
				bOpenedEndOnState = 0;
                
			    if ( Failed(__GetPropertyInt((int)CommonProps.PIDX_ResultCode)) )
			        return _LastReturnValue;

				WriteTrace("OpenService second call ok ({0}, {1})", DeviceClass, DeviceName);
			}
			else
			{
				// The non-short-circuit `&` evaluates both checks. `bOpened` is true only when
				// both the result code and `_nOpenResult` are success.
				bOpened = __GetPropertyInt((int)CommonProps.PIDX_ResultCode) == OPOS_SUCCESS & _nOpenResult == OPOS_SUCCESS;
				// Runs the `RL_OPENED` limit derivation again after the loop.
				ResetParameters(ResetLevels.RL_OPENED);
				if (!bOpened && Failed(__GetPropertyInt((int)CommonProps.PIDX_ResultCode)) )
                    return _LastReturnValue;
				WriteTrace("OpenService ok ({0}, {1})", DeviceClass, DeviceName);
				__SetProperty((int)CommonProps.PIDX_State, OPOS_S_IDLE, false);
			}

			bInOpenService = false;
			return OPOS_SUCCESS;
		}
		#endregion Staged OpenService

		#region Device hooks
		// Each is called by name through InvokeOPOSMethod (LoadTaxInfos directly) and is written
		// by the device driver. The NotImplementedException below reaches the caller, which skips
		// the step, falls back to its Std* method or fails the call.
		protected virtual int LoadTaxInfos(ref int _LoadState) { throw new NotImplementedException(); }
		public virtual int BeginFiscalDocument_(int DocumentAmount) { throw new NotImplementedException(); }
		public virtual int EndFiscalDocument_() { throw new NotImplementedException(); }
		public virtual int BeginFiscalReceipt_(bool PrintHeader) { throw new NotImplementedException(); }
		public virtual int EndFiscalReceipt_(bool PrintHeader) { throw new NotImplementedException(); }
		public virtual int PrintRecTrailerLines() { throw new NotImplementedException(); }
		public virtual int PrintAdditionalTrailerLines() { throw new NotImplementedException(); }
		public virtual int BeginFixedOutput_(int Station, int DocumentType) { throw new NotImplementedException(); }
		public virtual int EndFixedOutput_() { throw new NotImplementedException(); }
		public virtual int BeginItemList_(int VatID) { throw new NotImplementedException(); }
		public virtual int EndItemList_() { throw new NotImplementedException(); }
		public virtual int BeginNonFiscal_() { throw new NotImplementedException(); }
		public virtual int EndNonFiscal_() { throw new NotImplementedException(); }
		public virtual int BeginTraining_() { throw new NotImplementedException(); }
		public virtual int EndTraining_() { throw new NotImplementedException(); }
		public virtual int PrintFiscalDocumentLine_(string DocumentLine) { throw new NotImplementedException(); }
		public virtual int PrintFixedOutput_(int DocumentType, int LineNumber, string Data) { throw new NotImplementedException(); }
		#endregion Device hooks

	    public int BeginFiscalDocument(int DocumentAmount)
	    {
	        // Requires the slip fiscal document capability. The result is returned unchanged,
	        // without `SetResultCode`.
	        if (Failed( __RequirementCheck( true, true, true, PIDXFptr_CapSlpFiscalDocument)))
	            return _LastReturnValue;

	        int ret = InvokeOPOSMethod("BeginFiscalDocument_", new object[] {DocumentAmount});

	        if (ret == 0)
	        {
	            // Only a zero return moves the state to fixed output and marks the day opened.
	            __SetProperty(PIDXFptr_PrinterState, (int) PrinterStates.FPTR_PS_FIXED_OUTPUT, false);
				__SetProperty(PIDXFptr_DayOpened, true, false);
	        }

	        return ret;
	    }

		/// <summary>
		/// Açık mali fisi açar.
		/// </summary>
		public int BeginFiscalReceipt(bool PrintHeader)
		{
            // Capability index 0 means no specific capability is checked, only the general
            // requirements.
            if (Failed( __RequirementCheck( true, true, true, 0)))
                return _LastReturnValue;

			// StationSelection parameter validation, and disabling with capabilities.
			if ( !__GetPropertyBool( PIDXFptr_CapFiscalReceiptStation ) )
				__SetProperty(PIDXFptr_FiscalReceiptStation, FPTR_S_JOURNAL, true);

			// The monitor-state check runs when training is unsupported or active. A device that
			// supports training but has it inactive skips it.
			if ( __GetPropertyBool( PIDXFptr_CapTrainingMode ) == false || __GetPropertyBool( PIDXFptr_TrainingModeActive ))
			{
				if (__GetPropertyInt(PIDXFptr_PrinterState) != (int) PrinterStates.FPTR_PS_MONITOR)
					return SetResultCode(OPOS_E_EXTENDED, (int) FptrErrorCodeExtended.OPOS_EFPTR_WRONG_STATE);
			}

		    WriteTrace("BeginFiscalReceipt start");

            // Fiş Oluşturulur.
            AktifEvrak = new TEvrak(Evraklar, this);

            // Yeni Fiş Ayarlarının Oluşturulması
            if (__GetPropertyBool(PIDXFptr_CapFiscalReceiptType))
                AktifEvrak.ReceiptType = (FiscalReceiptType)__GetPropertyInt(PIDXFptr_FiscalReceiptType);
            else
                AktifEvrak.ReceiptType = FiscalReceiptType.FPTR_RT_GENERIC;

		    AktifEvrak.TransactionType = FiscalTransactionType.FPTR_TT_SALE;
		    
		    // Receipt info is filled into `_AktifEvrak` before the device begin. A failure here
		    // leaves the printer state unchanged.
		    if ( Failed(GetReceiptInfo( ref _AktifEvrak ) ))
		        return _LastReturnValue;

			int ret = InvokeOPOSMethod("BeginFiscalReceipt_?NotImpl=failure", new object[] {PrintHeader});

	        if (ret == 0 )
	        {
	            __SetProperty(PIDXFptr_PrinterState, (int) PrinterStates.FPTR_PS_FISCAL_RECEIPT, false);
				__SetProperty(PIDXFptr_DayOpened, true, false);


                // The header is printed separately only when requested and `CapIndependentHeader`
                // is set. If it fails, the state is already `FISCAL_RECEIPT`.
                if ( PrintHeader && __GetPropertyBool(PIDXFptr_CapIndependentHeader)  && Failed(PrintRecHeader() ))
					return _LastReturnValue;

	            return SetResultCode(OPOS_SUCCESS);
	        }


            return SetResultCode(ret);
        }

		public int BeginFixedOutput(int Station, int DocumentType)
		{
            if (Failed( __RequirementCheck( true, true, true, PIDXFptr_CapFixedOutput)))
                return _LastReturnValue;

			// The monitor-state check applies only when `Station` equals the fiscal receipt
			// station and that capability exists.
			if ( __GetPropertyBool(PIDXFptr_CapFiscalReceiptStation) && __GetPropertyInt( PIDXFptr_FiscalReceiptStation ) == Station)
			{
				if (__GetPropertyInt(PIDXFptr_PrinterState) != (int) PrinterStates.FPTR_PS_MONITOR)
					return SetResultCodeWithMsg(OPOS_E_EXTENDED, (int) FptrErrorCodeExtended.OPOS_EFPTR_WRONG_STATE, OPOSResources.SOPOS_EFPTR_WRONG_STATE + "\n BeginFixedOutput");
			}

            int nResult;

            // `Station` is a bitmask, and each selected station needs its presence capability. For
            // example, receipt|slip checks both `CapRecPresent` and `CapSlpPresent`.
            if (((Station & FPTR_S_RECEIPT) != 0) && ((nResult = __RequirementCheck(true, true, true, PIDXFptr_CapRecPresent)) != 0))
                return nResult;


            if (((Station & FPTR_S_SLIP) != 0) && ((nResult = __RequirementCheck(true, true, true, PIDXFptr_CapSlpPresent)) != 0))
                return nResult;


            if (((Station & FPTR_S_JOURNAL) != 0) && ((nResult = __RequirementCheck(true, true, true, PIDXFptr_CapJrnPresent)) != 0))
                return nResult;

			// Slip istasyonu sorgulanıyorsa ve slip yok ise hata dönüyoruz.
			if ( ((Station & FPTR_S_SLIP) != 0) && __GetPropertyBool(PIDXFptr_SlpEmpty))
				return SetResultCodeWithMsg(OPOS_E_EXTENDED, (int) FptrErrorCodeExtended.OPOS_EFPTR_SLP_EMPTY, OPOSResources.SOPOS_EFPTR_SLP_EMPTY);

            if (Failed(InvokeOPOSMethod("BeginFixedOutput_", new object[] {Station, DocumentType})))
                return _LastReturnValue;

            __SetProperty(PIDXFptr_PrinterState, (int)PrinterStates.FPTR_PS_FIXED_OUTPUT, false);

            return OPOS_SUCCESS;
		}

        public virtual int BeginInsertion(int Timeout)
        {
            // Only the slip-present capability is checked; the result is returned directly.
            return __RequirementCheck( true, true, true, PIDXFptr_CapSlpPresent);
        }

        public virtual int EndInsertion()
        {
            return __RequirementCheck( true, true, true, PIDXFptr_CapSlpPresent);
        }

        public virtual int BeginRemoval(int Timeout)
        {
            return __RequirementCheck( true, true, true, PIDXFptr_CapSlpPresent);
        }

        public virtual int EndRemoval()
        {
            return __RequirementCheck( true, true, true, PIDXFptr_CapSlpPresent);
        }

		public int BeginItemList(int VatID)
		{
            if (Failed( __RequirementCheck( true, true, true, PIDXFptr_CapItemList)))
                return _LastReturnValue;

            // The second check uses the single-argument overload with `CapHasVatTable`.
            if (Failed( __RequirementCheck( PIDXFptr_CapHasVatTable)))
                return _LastReturnValue;

            if (Failed(InvokeOPOSMethod("BeginItemList_", new object[] {VatID})))
                return _LastReturnValue;
            __SetProperty(PIDXFptr_PrinterState, (int)PrinterStates.FPTR_PS_ITEM_LIST, false);
            return OPOS_SUCCESS;
		}

		public int BeginNonFiscal()
		{
            if (Failed( __RequirementCheck( true, true, true, PIDXFptr_CapNonFiscalMode)))
                return _LastReturnValue;

			// Non-fiscal mode can start only from the monitor state.
			if (__GetPropertyInt(PIDXFptr_PrinterState) != (int) PrinterStates.FPTR_PS_MONITOR)
				return SetResultCodeWithMsg(OPOS_E_EXTENDED, (int)FptrErrorCodeExtended.OPOS_EFPTR_WRONG_STATE, "");

            if (Failed(InvokeOPOSMethod("BeginNonFiscal_", new object[] {})))
                return _LastReturnValue;

            __SetProperty(PIDXFptr_PrinterState, (int)PrinterStates.FPTR_PS_NONFISCAL, false);

			return OPOS_SUCCESS;
		}

		public int BeginTraining()
		{
            if (Failed( __RequirementCheck( true, true, true, PIDXFptr_CapTrainingMode)))
                return _LastReturnValue;

			// Training starts only from the monitor state and sets only `TrainingModeActive`;
			// `PrinterState` is not changed.
			if (__GetPropertyInt(PIDXFptr_PrinterState) != (int) PrinterStates.FPTR_PS_MONITOR)
				return SetResultCodeWithMsg(OPOS_E_EXTENDED, (int) FptrErrorCodeExtended.OPOS_EFPTR_WRONG_STATE, "");

            if (Failed(InvokeOPOSMethod("BeginTraining_", new object[] {})))
                return _LastReturnValue;

			__SetProperty(PIDXFptr_TrainingModeActive, true, false);
            return OPOS_SUCCESS;
		}

        /// <summary>
        /// Prints one line of the fiscal document that BeginFiscalDocument opened, which is the
        /// fixed output state.
        /// </summary>
        public int PrintFiscalDocumentLine(string DocumentLine)
        {
            if (Failed(prn.Flush()))
                return _LastReturnValue;

            if ( Failed( __RequirementCheck( true, true, true, PIDXFptr_CapSlpFiscalDocument)))
                return _LastReturnValue;

            if (__GetPropertyInt(PIDXFptr_PrinterState) != (int) PrinterStates.FPTR_PS_FIXED_OUTPUT)
                return SetResultCode(OPOS_E_EXTENDED, (int) FptrErrorCodeExtended.OPOS_EFPTR_WRONG_STATE);

            if (Failed(InvokeOPOSMethod("PrintFiscalDocumentLine_", new object[] {DocumentLine})))
                return _LastReturnValue;

            return SetResultCode(OPOS_SUCCESS);
        }

        public int EndFiscalDocument()
        {
            // Buffered output is flushed before the capability check and the device end call.
            if (Failed(prn.Flush()))
                return _LastReturnValue;

            if ( Failed( __RequirementCheck( true, true, true, PIDXFptr_CapSlpFiscalDocument)))
                return _LastReturnValue;

            if (Failed(InvokeOPOSMethod("EndFiscalDocument_", new object[] {})))
                return _LastReturnValue;

            __SetProperty(PIDXFptr_PrinterState, (int)PrinterStates.FPTR_PS_MONITOR, false);
            return SetResultCode(OPOS_SUCCESS);
        }

		/// <summary>
		/// Order: send the async buffer, release it (result ignored), flush, check requirements and
		/// state, print the trailer and additional trailer, run the `EndFiscalReceipt_` hook, then
		/// return to monitor state. Each failing step returns early, leaving the state unchanged.
		/// </summary>
		public int EndFiscalReceipt(bool PrintHeader)
		{
            // Asenkron mesaj kuyruğundaki son satırlara ait mesaj kuyruğu son satır
            // yazımını gönderiyoruz
            if (Failed(SendAsyncBuffer()))
                return _LastReturnValue;

            // Hata olmaya cihaz üzerinde kapat
			// hata dönse bile devam ederiz.
            ReleaseAsyncBuffer();

            // Buffer kuyruğu boşaltılır.
            if (Failed(prn.Flush()))
                return _LastReturnValue;

            // *********************************************************
            // Cihaz Kapasitesi Kontrol işlemi
            // *********************************************************
            if (Failed( __RequirementCheck( true, true, true, 0)))
                return _LastReturnValue;

            // Only sales, refund, simple invoice and generic receipts are validated here; other
            // types go straight to the trailer.
            if (AktifEvrak.ReceiptType == FiscalReceiptType.FPTR_RT_SALES
                || AktifEvrak.ReceiptType == FiscalReceiptType.FPTR_RT_REFUND
                || AktifEvrak.ReceiptType == FiscalReceiptType.FPTR_RT_SIMPLE_INVOICE
                || AktifEvrak.ReceiptType == FiscalReceiptType.FPTR_RT_GENERIC)
            {
                // A receipt with no items is voided with that text instead of closed, unless it
                // is voided already; the void leaves FISCAL_RECEIPT_ENDING, so the receipt then
                // ends as any other.
                if (AktifEvrak.Items.Count == 0 && AktifEvrak.TransactionType != FiscalTransactionType.FPTR_TT_VOID && Failed(PrintRecVoid("*** Satışsız ***")))
                    return _LastReturnValue;

                // A receipt, paid or voided, can close only from `FISCAL_RECEIPT_ENDING`.
                if (__GetPropertyInt(PIDXFptr_PrinterState)
                    != PrinterStates.FPTR_PS_FISCAL_RECEIPT_ENDING)
                    return SetResultCode(OPOS_E_EXTENDED, (int) FptrErrorCodeExtended.OPOS_EFPTR_WRONG_STATE);
            }

            // *********************************************************
            // Fiş Onay Alanının Yazdırılması
            // *********************************************************

            try
            {
                // The device-specific trailer is tried first. `NotImplementedException` falls back
                // to `StdPrintRecTrailer`, and any other exception becomes `OPOS_E_FAILURE`.
                if (Failed(InvokeOPOSMethod("PrintRecTrailerLines", new object[] {})))
                    return _LastReturnValue;
            }
            catch (NotImplementedException)
            {
                try
                {
                    if( Failed( InvokeOPOSMethod("StdPrintRecTrailer")  ))
                        return _LastReturnValue;
                }
                catch (Exception e)
                {
                    return SetResultCodeWithMsg( OPOS_E_FAILURE, 0, e.Message  );
                }
            }
            catch (Exception e)
            {
                return SetResultCodeWithMsg(OPOS_E_FAILURE, 0, e.Message);
            }


            // 2016-10-04 :: Sonradan eklendi.
            try
            {
                // Short-circuit evaluation invokes the additional trailer only when the capability
                // is set and the text is non-empty.
                if (__GetPropertyBool(PIDXFptr_CapAdditionalTrailer)
                    && __GetPropertyStr(PIDXFptr_AdditionalTrailer) != ""
                    && Failed(InvokeOPOSMethod("PrintAdditionalTrailerLines", new object[] { })))
                    return _LastReturnValue;
            }
            catch (NotImplementedException)
            {
                try
                {
                    if( Failed( InvokeOPOSMethod("StdPrintRecAdditionalTrailer" )))
                        return _LastReturnValue;
                }
                catch (Exception e)
                {
                    return SetResultCodeWithMsg(OPOS_E_FAILURE, 0, e.Message);
                }
            }
            catch (Exception e)
            {
                return SetResultCodeWithMsg(OPOS_E_FAILURE, 0, e.Message);
            }
            

            // DeviceSettings Dll'i tarafından kullanılabilece EndFiscalReceipt_ fonksiyonu
            // son işlem adımı olarak çağırıyoruz.
            try
            {
                // A missing `EndFiscalReceipt_` is tolerated; other exceptions fail the call.
                if (Failed(InvokeOPOSMethod("EndFiscalReceipt_", new object[] {PrintHeader})))
                    return _LastReturnValue;
            }
            catch (NotImplementedException)
            {
                // ignored  - iş akışından ilgili metodu çalıştırmaya çalışıyoruz.
            }
            catch (Exception e)
            {
                return SetResultCodeWithMsg(OPOS_E_FAILURE, 0, e.Message);
            }


            // İşlemin tamamlandı bilgisini sahayı arkamızda bırakalım.
            _HeaderPrinted = false;
            // Only after every step succeeded are the header flag cleared and the state returned
            // to monitor.
            __SetProperty(PIDXFptr_PrinterState, (int)PrinterStates.FPTR_PS_MONITOR, false);

            WriteTrace("EndFiscalReceipt complete.");

            // `PrintHeader` has no effect on closing; a true value is only traced.
            if (PrintHeader)
                WriteTrace("EndFiscalReceipt(true) olarak çalıştırılmış ancak PrintHeader true durumu sağlıklı gözükmüyor, parametre gözardı edildi.");

			return SetResultCode(OPOS_SUCCESS);
		}

		/// <summary>
		/// Açık Sabit Çıkışın yapılıp yapılmadığını sonlandırır.
		/// </summary>
		public virtual int EndFixedOutput()
		{
            // Flushing comes first so queued lines print inside the fixed output before it ends.
            if (Failed(prn.Flush()))
                return _LastReturnValue;

            if (Failed( __RequirementCheck( true, true, true, PIDXFptr_CapFixedOutput)))
                return _LastReturnValue;

            if (Failed(InvokeOPOSMethod("EndFixedOutput_", new object[] {})))
                return _LastReturnValue;

            __SetProperty(PIDXFptr_PrinterState, (int)PrinterStates.FPTR_PS_MONITOR, false);

            return OPOS_SUCCESS;
		}

		public virtual int PrintFixedOutput(int DocumentType, int LineNumber, string Data)
		{
            if (Failed( __RequirementCheck( true, true, true, PIDXFptr_CapFixedOutput)))
                return _LastReturnValue;

			if (__GetPropertyInt(PIDXFptr_PrinterState) != (int) PrinterStates.FPTR_PS_FIXED_OUTPUT)
				return SetResultCode(OPOS_E_EXTENDED, (int) FptrErrorCodeExtended.OPOS_EFPTR_WRONG_STATE);

            if (Failed(InvokeOPOSMethod("PrintFixedOutput_", new object[] {DocumentType, LineNumber, Data})))
                return _LastReturnValue;

            return OPOS_SUCCESS;
		}

		public virtual int EndItemList()
		{
            if (Failed( __RequirementCheck( true, true, true, PIDXFptr_CapItemList)))
                return _LastReturnValue;
            if ( Failed( __RequirementCheck( PIDXFptr_CapHasVatTable)))
                return _LastReturnValue;
			// Ending requires the item-list state.
			if (__GetPropertyInt(PIDXFptr_PrinterState) != (int) PrinterStates.FPTR_PS_ITEM_LIST)
				return SetResultCodeWithMsg(OPOS_E_EXTENDED, (int) FptrErrorCodeExtended.OPOS_EFPTR_WRONG_STATE, "");

            if (Failed(InvokeOPOSMethod("EndItemList_", new object[] {})))
                return _LastReturnValue;
            __SetProperty(PIDXFptr_PrinterState, (int)PrinterStates.FPTR_PS_MONITOR, false);
            return OPOS_SUCCESS;
		}

		public int EndNonFiscal()
		{
            if (Failed(__RequirementCheck(true, true, true, PIDXFptr_CapNonFiscalMode)))
                return _LastReturnValue;

            // No printer-state check runs before the end call, unlike `BeginNonFiscal`.
            if (Failed(InvokeOPOSMethod("EndNonFiscal_", new object[] {})))
                return _LastReturnValue;


            __SetProperty(PIDXFptr_PrinterState, (int)PrinterStates.FPTR_PS_MONITOR, false);
			
            return OPOS_SUCCESS;
		}

		public virtual int EndTraining()
		{
            if (Failed(__RequirementCheck(true, true, true, PIDXFptr_CapTrainingMode)))
                return _LastReturnValue;
			
            // Ending training requires the active flag; success clears it.
            if ( __GetPropertyBool(PIDXFptr_TrainingModeActive) == false)
				return SetResultCodeWithMsg(OPOS_E_EXTENDED, (int) FptrErrorCodeExtended.OPOS_EFPTR_WRONG_STATE, "");

			if (Failed(InvokeOPOSMethod("EndTraining_", new object[] {})))
				return _LastReturnValue;

			__SetProperty(PIDXFptr_TrainingModeActive, false, false);

            return OPOS_SUCCESS;
		}

		public virtual int PrintDuplicateReceipt()
		{
            // Flushes, then checks the capability, the `DuplicateReceipt` flag and the monitor
            // state, and returns success when all pass.
            if (Failed(prn.Flush() ))
                return _LastReturnValue;

            if ( Failed(__RequirementCheck(true, true, true, PIDXFptr_CapDuplicateReceipt)))
                return _LastReturnValue;

            if ( __GetPropertyBool(PIDXFptr_DuplicateReceipt) == false )
                return SetResultCodeWithMsg( OPOS_E_ILLEGAL, 0, "DuplicateReceipt değeri false olduğundan fiş kaydedilmemiş.");

            if (__GetPropertyInt(PIDXFptr_PrinterState) != (int) PrinterStates.FPTR_PS_MONITOR)
                return SetResultCode(OPOS_E_EXTENDED, (int) FptrErrorCodeExtended.OPOS_EFPTR_WRONG_STATE);

			return OPOS_SUCCESS;
		}

    }
}
