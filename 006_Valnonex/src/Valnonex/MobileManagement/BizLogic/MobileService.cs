/*
 * Runs mobile device management actions against device objects and records each direct action in
 * the journal. When either external data provider flag is set, the action is handed to a connector
 * workflow. Otherwise RunAction loads the device's asset row and checks that the device is managed
 * and synchronized. It then resolves the device's connector location settings, runs the operation
 * through a disposable operations client chosen by the settings' version, and journals the
 * outcome. Successful wipes also clear the device's enrolled flag. The class holds no mutable
 * state; only a static logger, resource helper and class ID are shared.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using Valnonex.BizLogic.Common.Journal;
using Valnonex.Contracts.Platform;
using Valnonex.Contracts.Platform.Connector;
using Valnonex.Contracts.Platform.Journal;
using Valnonex.Hosting.Contracts;
using Valnonex.MobileManagement.BizLogic.Api;
using Valnonex.MobileManagement.BizLogic.Api.DataContracts;
using Valnonex.MobileManagement.BizLogic.Configuration;
using Valnonex.BizLogic.Common.Contexts;
using Valnonex.Resources;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.Services.Workflow;
using talnerex.SPS.Connectors;
using talnerex.SPS.Contracts.AssetManager;
using talnerex.SPS.Contracts.AssetManager.DataContracts;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Command;
using talnerex.SPS.DataLayer.DataReader;
using talnerex.SPS.Instrumentation;
using talnerex.SPS.Security;
using talnerex.SPS.Utility;

#endregion

namespace Valnonex.MobileManagement.BizLogic
{
	public class MobileService : IMobileService
	{
		private static readonly ILogger _log = LoggerManager.GetLog();

		public bool ClearPasscode( Guid mobileDeviceId )
		{
			return RunAction( mobileDeviceId, MobileManagementOperation.ClearPasscode, null );
		}

		/// <summary>
		/// The enrolled flag is cleared only when RunAction returns true. A false result or an
		/// exception from RunAction leaves the flag untouched.
		/// </summary>
		public bool FullWipe( Guid mobileDeviceId )
		{
			var result = RunAction( mobileDeviceId, MobileManagementOperation.FullWipe, null );
			if( result )
				MarkDeviceAsUnenrolled( mobileDeviceId );

			return result;
		}

		/// <summary>
		/// Follows the same success-gated unenroll step as FullWipe.
		/// </summary>
		public bool CorporateWipe( Guid mobileDeviceId )
		{
			var result = RunAction( mobileDeviceId, MobileManagementOperation.CorporateWipe, null );
			if( result )
				MarkDeviceAsUnenrolled( mobileDeviceId );
			return result;
		}

		public bool LockDevice( Guid mobileDeviceId )
		{
			return RunAction( mobileDeviceId, MobileManagementOperation.LockDevice, null );
		}

		public bool SendMessage( Guid mobileDeviceId, string messageText )
		{
			return RunAction( mobileDeviceId, MobileManagementOperation.SendMessage, messageText );
		}

		/// <summary>
		/// Does not contact the device; it only writes a success journal entry, and the fragment ID
		/// is looked up inside AddJournal because none is passed.
		/// </summary>
		public bool RetrieveCurrentInfo( Guid mobileDeviceId )
		{
			AddJournal( mobileDeviceId, MobileManagementOperation.RetrieveCurrentInfo, true );
			return true;
		}

		/// <summary>
		/// Journals under the RetrieveCurrentInfo operation value, so the entry's operation name is
		/// the same as for RetrieveCurrentInfo.
		/// </summary>
		public bool LocateDeviceOnMap( Guid mobileDeviceId )
		{
			AddJournal( mobileDeviceId, MobileManagementOperation.RetrieveCurrentInfo, true );
			return true;
		}

		/// <summary>
		/// Preconditions: info and its group ID must be set, the group must resolve to exactly one
		/// row, that row must reference a connector location with loadable settings, and its
		/// ActivationCode must be non-empty. Each violation throws before any remote call is made.
		/// </summary>
		public void RegisterEnrollmentUser( EnrollmentUserInfo info )
		{
			if( info == null || info.DeviceConfigurationGroupId == Guid.Empty )
				throw new ArgumentNullException( nameof(info), @"Device Configuration Group is not defined" );

			var data =
				FragmentRequestBase.SimpleLoad( SPSDataEngineSchemaReader.ClassGetIDFromName("SPSDeviceConfigurationGroupClassBase"),
												"ActivationCode, Name, Location", string.Format( "[Expression-ObjectID] = '{0}'", info.DeviceConfigurationGroupId ));

			// Using != 1 rejects both a missing group and duplicate matches.
			if ( data.Rows.Count != 1 )
				throw new ArgumentException( $"The Device Configuration Group with ID { info.DeviceConfigurationGroupId } is not found" );

			var row = data.Rows[ 0 ];
			// An empty or unparsable Location becomes Guid.Empty, which
			// LoadConnectorLocationSettings maps to null, so the error below is raised.
			var connectorLocationId = ConvertHelper.ParseGuid( row[ "Location"], Guid.Empty );
			var settings = LoadConnectorLocationSettings( connectorLocationId );

			if( settings == null )
				throw new ArgumentException( $@"The Device Configuration Group '{ row[ "Name"] }' is not bound with the MDM Connector Location" );

			var activationCode = row[ "ActivationCode" ].ToString();

			if( string.IsNullOrEmpty( activationCode ) )
				throw new InvalidOperationException( string.Format( @"MDM Enrollment to Device Configuration Group ""{0}"" is failed because of absense of the specified Group ID", row[ "Name" ] ) );

			// The using block disposes the client even if registration throws.
			using( var operations = GetMobileManagmentOperations( settings ) )
			{
				operations.RegisterEnrollmentDevice( info, activationCode );
			}
		}

		/// <summary>
		/// If no row matches, the returned object keeps its default values and ObjectID is not set.
		/// When a row is found, missing values fall back to an empty name, ID -1 and an empty
		/// location.
		/// </summary>
		public MobileDeviceInfo GetMobileDeviceById( Guid mobileDeviceId )
		{
			var result = new MobileDeviceInfo();
			var info = new FragmentRequestBase( "SPSAssetClassMobile", ColumnSelectOption.OnlySelected, "MDMDeviceID, "
				+ "T(SPSComputerClassBase).Name as DeviceName, "
				+ "T(SPSComputerClassBase).ProvisioningLocation as MDMLocation, "
				+ "T(SPSComputerClassOS).Name as MobileDeviceOsName" );

			info.Where = string.Format( "[Expression-ObjectID] = '{0}'", mobileDeviceId );
			info.Load();

			if ( info.DataSet.Tables[0].Rows.Count > 0 )
			{
				var row = info.DataSet.Tables[ 0 ].Rows[ 0 ];
				result.Name = ConvertHelper.ParseString( row[ "DeviceName" ], String.Empty );
				result.ID = ConvertHelper.ParseInt( row[ "MDMDeviceID" ], -1 );	
				result.LocationID = ConvertHelper.ParseGuid(row[ "MDMLocation" ], Guid.Empty );
				result.ObjectID = mobileDeviceId;
				// Lower-cased so a caller can compare it against lowercase names such as the
				// "android" check in GetNotSupportedActions.
				result.OSName = ConvertHelper.ParseString( row[ "MobileDeviceOsName" ], String.Empty ).ToLower();
			}
			return result;
		}

		/// <summary>
		/// An empty device ID returns true with no action taken. With a provider flag set, the
		/// workflow is only started, so the result stays true unless starting throws. An activity
		/// with no matching case also leaves true.
		/// </summary>
		public bool SetMobileDeviceActivity( Guid mobileDeviceId, MobileDeviceManagementAction activity, string messageText,
						bool airWatchDataProviderIsUsed, bool silverbackDataProviderIsUsed, Guid connectorConfigurationId, string connectorPassword )
		{
			bool result = true;

			if( mobileDeviceId != Guid.Empty )
			{
				// If both flags are true, StartActionsWf picks the workflow from
				// airWatchDataProviderIsUsed alone.
				if( airWatchDataProviderIsUsed || silverbackDataProviderIsUsed )
				{
					try
					{
						StartActionsWf( mobileDeviceId, activity, airWatchDataProviderIsUsed, connectorConfigurationId, connectorPassword );
					}
					catch
					{
						throw;
					}
				}
				else
				{
					switch( activity )
					{
					case MobileDeviceManagementAction.RetrieveCurrentInfo:
						result = RetrieveCurrentInfo( mobileDeviceId );
						break;

					case MobileDeviceManagementAction.CorporateWipe:
						result = CorporateWipe( mobileDeviceId );
						break;

					case MobileDeviceManagementAction.FullWipe:
						result = FullWipe( mobileDeviceId );
						break;

					case MobileDeviceManagementAction.Lock:
						result = LockDevice( mobileDeviceId );
						break;

					case MobileDeviceManagementAction.ClearPasscode:
						result = ClearPasscode( mobileDeviceId );
						break;

					case MobileDeviceManagementAction.Message:
					    result = SendMessage( mobileDeviceId, messageText ); 
						break;
                        
					case MobileDeviceManagementAction.Locate:
						result = LocateDeviceOnMap( mobileDeviceId );
                        break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// mobileDeviceOsName must be non-null whenever silverbackDataProviderIsUsed is true,
		/// because Equals is called on it, and the comparison is case-sensitive. Examples:
		/// silverback true with "android" gives [RetrieveCurrentInfo, Message]; no provider gives
		/// [8].
		/// </summary>
		public int[] GetNotSupportedActions( bool airWatchDataProviderIsUsed, bool silverbackDataProviderIsUsed, string mobileDeviceOsName)
		{
			Queue<int> result = new Queue<int>();

			if( airWatchDataProviderIsUsed || silverbackDataProviderIsUsed)
			{
				result.Enqueue( (int)MobileDeviceManagementAction.RetrieveCurrentInfo );
				result.Enqueue( (int)MobileDeviceManagementAction.Message );
			}

			if( !silverbackDataProviderIsUsed || !mobileDeviceOsName.Equals("android") )
			{
				result.Enqueue( 8 );
			}
			return result.ToArray();
	    }

		/// <summary>
		/// The workflow class name is selected by the flag. Device, action and connector run info
		/// are passed as named arguments, with the password wrapped in SecureData. The culture
		/// context is disposed as soon as the start call returns.
		/// </summary>
		private void StartActionsWf( Guid mobileDeviceId, MobileDeviceManagementAction activity, bool airWatchDataProviderIsUsed,
									 Guid connectorConfigurationId, string connectorPassword )
		{
			var workflowClass = airWatchDataProviderIsUsed ? "Connectors.AirWatch.DeviceActions" : "Connectors.Silverback.DeviceActions";
			var factory = new WorkflowFactoryAsync( workflowClass );

			using(new WorkflowSystemCultureContext())
			{
				factory.StartWorkflow( new []
									{ new WorkflowArgument( "DeviceObjectId", mobileDeviceId ),
						  			  new WorkflowArgument( "Action", activity ),
									  new WorkflowArgument( "ConfigurationInfo", new ConnectorRunInfo() { ConfigurationId = connectorConfigurationId, Password = new SecureData( connectorPassword ) } ) } );
			}
		}


	    /// <summary>
	    /// Sets IsEnrolled to 0 on the mobile asset row for this object ID; an empty ID is a no-op.
	    /// </summary>
	    private static void MarkDeviceAsUnenrolled( Guid deviceObjId )
		{
			if( deviceObjId != Guid.Empty )
			{
				var cmd = new UpdateQueryCommand( SPSAssetClassMobileClassId, "IsEnrolled",
					string.Format( "'{0}' as IsEnrolled", 0 ), string.Format( "[Expression-ObjectId] = '{0}'", deviceObjId ) );
				cmd.Execute();
			}
		}

		/// <summary>
		/// Throws for an empty ID or an unknown device. Every other outcome, including a skipped or
		/// failed operation, ends in a journal entry. A FaultException is logged and replaced by an
		/// MDMException before the journal step, so no entry is written on that path.
		/// </summary>
		private static bool RunAction( Guid mobileDeviceId, MobileManagementOperation operation, string message )
		{
			if( mobileDeviceId == Guid.Empty )
				throw new ArgumentNullException( nameof(mobileDeviceId) );

			var classId = SPSDataEngineSchemaReader.ClassGetIDFromName( "SPSAssetClassMobile" );
			var assetData =
				FragmentRequestBase.SimpleLoad(
					classId,
					"ID as MobileDeviceFragmentID, MDMDeviceID, MDMLocationPath, IsEnrolled, MDMActivationCode, MDMDeviceType,"
					+ @"T(SPSComputerClassBase).Name as Name,T(SPSassetClassBase).ManagementType as ManagementType, " +
					 @"T(SPSCommonClassBase).State As State, T(SPSComputerClassBase).ProvisioningLocation As LocationId",
					string.Format( "[Expression-ObjectID] = '{0}'", mobileDeviceId ) );

			if( assetData.Rows.Count == 0 )
				throw new ArgumentException( string.Format( "Mobile device with Object ID = '{0}' is not found", mobileDeviceId ) );

			var row = assetData.Rows[ 0 ];
			var result = false;
			// Passed to AddJournal so it does not need to look the fragment ID up again.
			var mobileDeviceFragmentId = ConvertHelper.ParseGuid( row[ "MobileDeviceFragmentID" ], Guid.Empty );


			MobileDeviceOperationInfo deviceInfo = new MobileDeviceOperationInfo()
			{
				DeviceId = ConvertHelper.ParseInt( row[ "MDMDeviceID" ], -1 ),
				DeviceType = ConvertHelper.ParseInt( row["MDMDeviceType"], -1),
				ActivationCode = ConvertHelper.ParseString( row[ "MDMActivationCode" ], String.Empty ),
			};

			var mdmLocationPath = ConvertHelper.ParseString( row[ "MDMLocationPath" ], String.Empty );
			var managementType = ConvertHelper.ParseInt( row[ "ManagementType" ], -1 ); // MDM - 10
			var locationId = ConvertHelper.ParseGuid( row[ "LocationId" ], Guid.Empty );
			var deviceName = row["Name"].ToString();

			// Example: MDMDeviceID 5, path "x" and type 10 proceeds. DeviceID -1 (missing), an
			// empty path, or any other type logs a warning and journals a failure.
			if( !(deviceInfo.DeviceId >= 1 && mdmLocationPath.Length > 0) || managementType != 10 )
			{
				_log.Warning( @"MDM: The mobile device ""{0}"" is not operated by Mobile Device Management (either Management Type is wrong or object is not sync), therefore operation {1} cannot be executed.", deviceName, operation );
				result = false;
			}
			else
			{
				// A device without a location falls to the warning branch below, where result
				// stays false.
				if( locationId != Guid.Empty )
				{
					var connectorLocationSettings = LoadConnectorLocationSettings( locationId );

					if( connectorLocationSettings == null )
					{
						_log.Warning( @"MDM: Running {0} operation for the Mobile device ""{1}"" has been cancelled as no appropriate MDM Connector Location had found. ", operation, deviceName );
						result = false;
					}
					else
					{
						using( var operations = GetMobileManagmentOperations( connectorLocationSettings ) )
						{
							_log.Info( @"MDM: Running {0} operation for the Mobile device ""{1}"". ", operation, deviceName );
							try
							{
								// An operation without a case here, such as RetrieveCurrentInfo,
								// leaves result false.
								switch( operation )
								{
								case MobileManagementOperation.ClearPasscode:
									result = operations.ClearPasscode( deviceInfo );
									break;

								case MobileManagementOperation.CorporateWipe:
									result = operations.CorporateWipe( deviceInfo );
									break;

								case MobileManagementOperation.FullWipe:
									result = operations.FullWipe( deviceInfo );
									break;

								case MobileManagementOperation.LockDevice:
									result = operations.LockDevice( deviceInfo );
									break;

								case MobileManagementOperation.SendMessage:
									result = operations.SendMessage( deviceInfo, message );
									break;
								}
							}
							catch( FaultException ex )
							{
								// The fault code may be absent, in which case null is interpolated
								// into the log text.
								var code = ex.Code == null? (string) null : ex.Code.Name;
								string msg = $"Error on communication with DeviceService service. Code Name: {code}, Message: {ex.Message}";
                                _log.Error( msg, ex );

								// exceptions won't be shown to end user correctly while message contains ':' char     
								throw new MDMException( _res.GetTypeString( "CommunicationError" ) );                                
							}
						}
					}
					// Runs after both the missing-settings branch and the executed branch, so each
					// gets a success or failure log line.
					if( result )
						_log.Info( @"MDM: The operation {0} was successfully executed for Mobile device ""{1}"". ", operation, deviceName );
					else
						_log.Warning( @"MDM: The operation {0} executed for Mobile device ""{1}"" failed.", operation, deviceName );
				}
				else
				{
					_log.Warning( @"MDM: The mobile device ""{0}"" is not operated by Mobile Device Management is no Connector Location is referenced, therefore operation {1} cannot be executed.", deviceName, operation );
				}
			}

			AddJournal( mobileDeviceId, operation, result, message, mobileDeviceFragmentId );

			return result;
		}

		/// <summary>
		/// Picks the client implementation by the settings' version; any other version throws a
		/// plain Exception. Callers own the returned client and dispose it.
		/// </summary>
		private static IMobileManagmentOperations GetMobileManagmentOperations( ServiceConnectionInfo settings )
		{
			if( settings.Version == AirWatchVersion.AirWatch_5_17 )
			{
				return new MobileManagmentOperations( settings );
			}
			else if( settings.Version == AirWatchVersion.AirWatch_6_1 )
			{
				return new Api.V_6_1.MobileManagmentOperations(settings);
			}

			throw new Exception("Unknown version!");
		}
			


		/// <summary>
		/// Returns null for an empty ID and when the query finds zero rows or more than one row;
		/// callers treat null as "no connector location".
		/// </summary>
		private static ServiceConnectionInfo LoadConnectorLocationSettings( Guid connectorLocationId )
		{
			ServiceConnectionInfo result = null;

			if( connectorLocationId != Guid.Empty )
			{
				var requestLocation =
					new FragmentRequestBase( "SPSConnectorClassMDMLocation", ColumnSelectOption.All, null );
				requestLocation.Where = string.Format( "ID = '{0}'", connectorLocationId );
				requestLocation.Load();
				var serviceConnectionRows = requestLocation.DataSet.Tables[ 0 ].Rows;
				if( serviceConnectionRows.Count == 1 )
				{
					result = MDMSiteConfig.GetServiceConnectionFromLocationFragment( serviceConnectionRows[0] );
				}
			}
			return result;
		}

		/// <summary>
		/// Passing Guid.Empty as the fragment ID makes the full overload look it up.
		/// </summary>
		private static void AddJournal( Guid mobileDeviceId, MobileManagementOperation operation, bool operationResult )
		{
			AddJournal( mobileDeviceId, operation, operationResult, string.Empty, Guid.Empty );
		}

		/// <summary>
		/// Action codes: SendMessage success gives 302, any other success gives 300, and any
		/// failure gives 301. The message parameter is added only for SendMessage with non-empty
		/// text. The creator is taken from the current interactive principal.
		/// </summary>
		private static void AddJournal( Guid mobileDeviceId, MobileManagementOperation operation, bool operationResult,
									   string sendMessageText, Guid mobileDeviceFragmentId )
		{
			var classId = new Guid( "6fde3427-ec80-4436-8553-11ecbdb0ab43" );
			if( mobileDeviceFragmentId == Guid.Empty )
			{
				// The cast requires the reader to return a boxed Guid for the related mobile asset
				// ID.
				mobileDeviceFragmentId =
					(Guid)ObjectReader.GetValue( classId, mobileDeviceId, "RelatedSPSAssetClassMobile.ID" );
			}

			MDMActivityAction action = MDMActivityAction.MDMActionFailed;
			if( operation == MobileManagementOperation.SendMessage )
			{
				action = operationResult ? MDMActivityAction.MDMSendMessageSuccess : MDMActivityAction.MDMActionFailed;
			}
			else
			{
				action = operationResult ? MDMActivityAction.MDMActionSuccess : MDMActivityAction.MDMActionFailed;
			}
			var entry = new JournalEntry( mobileDeviceId, classId, (int)action );
			entry.Creator = SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID;
			entry.Parameters.Add( new JournalEntryDataObjectParameter("deviceName", SPSAssetClassMobileClassId, mobileDeviceFragmentId ) );
			entry.Parameters.Add( new JournalEntryPickupValueParameter("operationName", "SPSMDMPickupActivity", (int)operation ) );
			if( operation == MobileManagementOperation.SendMessage && !String.IsNullOrEmpty( sendMessageText ) )
			{
				entry.Parameters.AddStringParameter("message", sendMessageText);
			}
			JournalManager.AddJournalEntry( entry );
		}

		/// <summary>
		/// Used both by MarkDeviceAsUnenrolled and as the class of the journal's deviceName
		/// parameter.
		/// </summary>
		static private readonly Guid SPSAssetClassMobileClassId = new Guid( "fa39c26a-fb1a-4912-9576-69095ba38845" );
		private static readonly ResHelper _res = GRM.GetHelper( typeof( MobileService ) );

		/// <summary>
		/// Values are cast to int for the journal's operation pickup value (RetrieveCurrentInfo 0
		/// through SendMessage 5), so reordering changes what existing journal codes mean.
		/// </summary>
		private enum MobileManagementOperation
		{
			RetrieveCurrentInfo,
			CorporateWipe,
			FullWipe,
			LockDevice,
			ClearPasscode,
			SendMessage
		}

		/// <summary>
		/// These numbers are stored as journal entry action codes and must stay stable.
		/// </summary>
		private enum MDMActivityAction
		{
			MDMActionSuccess = 300,
			MDMActionFailed = 301,
			MDMSendMessageSuccess = 302
		}
	}
}
