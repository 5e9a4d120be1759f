// Stand-in of the host application's plug-in API: the interfaces and enums the plug-in calls,
// with only the members it uses. The working host behind them is HostApi in this folder.
using System;

namespace Invelos.DVDProfilerPlugin
{
	public enum Events
	{
		eDVDListPopulated = 1,
		eDVDSelected = 2,
		eDVDDisplayed = 3,
		eMenuItemClicked = 4,
		eSetBackupOnline = 5,
		eRestoreBackupStart = 6,
		eRestoreBackupEnd = 7,
		eRestoreBackupCancelled = 8
	}

	public enum eMenuItemContext
	{
		eDetailsWindow = 1
	}

	public enum DPPMenuFlags
	{
		eMenuFlag_AnyDetailsView = 1
	}

	public enum dpFieldDataType
	{
		dpInteger = 1,
		dpString = 2,
		dpDateTime = 3,
		dpCurrency = 4,
		dpImage = 5,
		dpBoolean = 6,
		dpShortInteger = 7,
		dpStringArray = 8
	}

	public interface IDVDProfilerPlugin
	{
		void Load(IDVDProfilerAPI DVDProAPI);
		void Unload();
		void HandleEvent(int EventType, object EventData);
		int GetPluginAPIVersion();
	}

	public interface IDVDProfilerPluginInfo
	{
		string GetName();
		string GetDescription();
		string GetAuthorName();
		string GetAuthorWebsite();
		int GetVersionMajor();
		int GetVersionMinor();
	}

	public interface IDVDProfilerDataAwarePlugin
	{
		bool ExportsCustomDataXML();
		string GetCustomDataXMLForDVD(IDVDInfo SourceDVD);
		string GetHTMLForTag(string TagName, string FullTag, IDVDInfo SourceDVD, IDVDInfo CompareDVD, out bool Handled);
		string GetHTMLForDPVarsFunctionSection();
		string GetHTMLForDPVarsDataSection(IDVDInfo SourceDVD, IDVDInfo CompareDVD);
		object GetCustomHTMLTagNames();
		object GetCustomHTMLParamsForTag(string TagName);
		bool FilterFieldMatch(string FieldFilterToken, int ComparisonTypeIndex, object ComparisonValue, IDVDInfo TestDVD);
	}

	public interface ICollectionFilter
	{
	}

	public interface IDVDProfilerUser
	{
		string GetFirstName();
		string GetLastName();
	}

	public interface IDVDInfo
	{
		string GetProfileID();
		string GetXML(bool IncludePersonalInfo);
		bool GetPurchasePlaceIsOnline();
		string GetPurchasePlaceWebsite();
		string GetParentProfileID();
		int GetBoxSetContentCount();
		string GetBoxSetContentByIndex(int Index);
		int GetEventCount();
		void GetEventByIndex(int Index, out string UserFirstName, out string UserLastName, out int EventType, out DateTime Timestamp, out string Note);

		string GetCustomString(string Domain, string FieldName, string ReadKey, string Default);
		int GetCustomInt(string Domain, string FieldName, string ReadKey, int Default);
		bool GetCustomBool(string Domain, string FieldName, string ReadKey, bool Default);
		DateTime GetCustomDateTime(string Domain, string FieldName, string ReadKey, DateTime Default);
		long GetCustomCurrency(string Domain, string FieldName, string ReadKey, long Default);
		object GetCustomStringArray(string Domain, string FieldName, string ReadKey);
		object GetCustomIntArray(string Domain, string FieldName, string ReadKey);
		object GetCustomByteArray(string Domain, string FieldName, string ReadKey);

		void SetCustomString(string Domain, string FieldName, string WriteKey, string Value);
		void SetCustomInt(string Domain, string FieldName, string WriteKey, int Value);
		void SetCustomBool(string Domain, string FieldName, string WriteKey, bool Value);
		void SetCustomDateTime(string Domain, string FieldName, string WriteKey, DateTime Value);
		void SetCustomCurrency(string Domain, string FieldName, string WriteKey, long Value);
		void SetCustomStringArray(string Domain, string FieldName, string WriteKey, object Values);
		void SetCustomByteArray(string Domain, string FieldName, string WriteKey, object Value);
	}

	public interface IDVDProfilerAPI
	{
		void GetCurrentDatabaseInformation(out string FileName, out bool IsLite, out string DatabaseID);
		int GetDVDProfilerBuildNumber();
		string GetLastError();
		void ShowNotification(string Text, string Title);

		void RegisterForEvent(int EventType);
		string RegisterMenuItem(int Context, int Flags, string MenuPath, string Caption, int ActionID);
		void SetMenuGlyph(string MenuID, object LargeGlyph, object SmallGlyph, string Group, string Hint);
		void UnregisterMenuItem(string MenuID);

		IDVDInfo GetDisplayedDVD();
		void DVDByProfileID(out IDVDInfo DVD, string ProfileID, int CollectionNumber, int Flags);
		ICollectionFilter GetCollectionFilter();
		object GetFilteredProfileIDs(ICollectionFilter Filter);
		object GetUserIDs(bool Active, bool Borrowers, bool Watchers);
		IDVDProfilerUser GetUserByID(int UserID);

		string GetGlobalSetting(string Domain, string Name, string ReadKey, string Default);
		void SetGlobalSetting(string Domain, string Name, string Value, string ReadKey, string WriteKey);

		void CreateCustomDVDField(string Domain, string FieldName, int FieldType, string ReadKey, string WriteKey);
		void SetCustomDVDFieldStorage(string Domain, string FieldName, string WriteKey, bool StoreInBackup, bool StoreInDPO);
		void DeleteCustomDVDField(string Domain, string FieldName, string WriteKey);
		string GetCustomDVDFieldDefinitions();

		string SetCustomFieldFilterable(string Domain, string FieldName, string ReadKey, string Caption);
		string SetCustomFieldFilterableA(string Caption, int EditType, object Comparisons, object Choices);
		void RemoveCustomFilterField(string FilterToken);
	}
}
