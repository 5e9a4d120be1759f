using System;
using System.Runtime.InteropServices;
using Invelos.DVDProfilerPlugin;

namespace SideCar
{
	/// <summary>
	/// Dual class interface, so scripts can call the getters below through IDispatch.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class DVDData : Exposed
	{
		// Indicates whether the Object can be touched in unsafe ways by untrusted callers
		private bool _fSafeForScripting = true;
		// Indicates whether the Object is ready to safely use data from an unsafe caller
		private bool _fSafeForInitializing = true;
		// The GUID of the interface we need to know about in order to allow it to assume
		// we are safe for it to call in unsafe ways
		private const string _IID_IDispatch = @"{00020400-0000-0000-c000-000000000046}";
		private const string _IID_IDispatchEx = @"{a6ef9860-c720-11d0-9337-00a0c90dcaa9}";
		private const string _IID_IPersistStorage = @"{0000010a-0000-0000-c000-000000000046}";
		private const string _IID_IPersistStream = "{00000109-0000-0000-c000-000000000046}";
		private const string _IID_IPersistPropertyBag = "{37d84f60-42cb-11ce-8135-00aa004bb851}";
		// The constants IE knows about
		private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;
		private const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;
		// HRESULTs which represent the function having completed successfully
		private const int S_OK = 0;
		// HRESULTs which represent the function not being able to complete
		private const Int32 E_FAIL = unchecked((int)0x80004005);
		// This is returned when the interface in question isn't implemented by this object
		private const Int32 E_NOINTERFACE = unchecked((int)0x80004002);

		/// <summary>
		/// These static values are shared by all instances, so any instance returns the last values
		/// that were set.
		/// </summary>
		public static string debug = "";
		public static string retailertype = "";
		public static string retailerwebsite = "";
		public static string parentprofile = "";
		public static string watchedhistory = "";
		public static string boxsetcontents = "";

		public string Debug()
		{
			return debug;
		}

		public string RetailerType()
		{
			return retailertype;
		}

		public string RetailerWebsite()
		{
			return retailerwebsite;
		}

		public string ParentProfile()
		{
			return parentprofile;
		}
		public string WatchedHistory()
		{
			return watchedhistory;
		}
		public string BoxSetContents()
		{
			return boxsetcontents;
		}

		/// <summary>
		/// Reports which safety options apply for the requested interface. The IID is formatted as
		/// a braced GUID and compared as a string against the constants, so case must match.
		/// Unknown IIDs return E_NOINTERFACE.
		/// </summary>
		public int GetInterfaceSafetyOptions(ref Guid riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
		{
			int hr = E_FAIL;
			string sGUID;

			sGUID = riid.ToString("B");
			// Both options are always reported as supported, whatever the IID.
			pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;

			// the safeties apply, so make the determination
			switch (sGUID)
			{
				case (_IID_IDispatch):
				case (_IID_IDispatchEx):
					hr = S_OK;
					// The enabled options are cleared first, so a false flag reports none.
					pdwEnabledOptions = 0;
					if (_fSafeForScripting == true)
						pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER;
					break;
				case (_IID_IPersistStorage):
				case (_IID_IPersistStream):
				case (_IID_IPersistPropertyBag):
					hr = S_OK;
					pdwEnabledOptions = 0;
					if (_fSafeForInitializing == true)
						pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_DATA;
					break;
				default:
					// The interface in question may not be implemented on this Object
					hr = E_NOINTERFACE;
					break;
			}


			return hr;
		}

		/// <summary>
		/// Succeeds only when the masked options equal exactly the single flag for that interface
		/// group. A request with both flags set, or with neither, returns E_FAIL.
		/// </summary>
		public int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions)
		{
			// unless we find one of our cases, we can't function
			int hr = E_FAIL;
			string sGUID;

			// make the determination
			sGUID = riid.ToString("B");
			switch (sGUID)
			{
				case (_IID_IDispatch):
				case (_IID_IDispatchEx):
					if ((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_CALLER)
					{
						if (_fSafeForScripting == true)
							hr = S_OK;
					}
					break;
				case (_IID_IPersistStorage):
				case (_IID_IPersistStream):
				case (_IID_IPersistPropertyBag):
					if ((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_DATA)
					{
						if (_fSafeForInitializing == true)
							hr = S_OK;
					}
					break;
				default:
					// The interface in question may not be implemented on this Object
					hr = E_NOINTERFACE;
					break;
			}

			return hr;
		}
	}
}
