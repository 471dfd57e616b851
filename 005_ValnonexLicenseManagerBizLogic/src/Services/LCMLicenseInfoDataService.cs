/*
 * Serves the license manager's license screens. It reads license records, base-license relations
 * and license state through FragmentRequestBase queries and DataLayerHelper calls. Validation bit
 * flags and base-license relations become HTML message fragments, and stored counts become
 * usage-right figures, where -1 stands for unlimited. Writes such as license model changes,
 * transfers, pool leasing, end of maintenance and new inventory go to the ILicense service, which
 * is resolved lazily, as is ISoftware. Demand filter expressions are built as query strings. Many
 * methods read Rows[0] directly, so callers must pass ids of licenses that exist.
 */
using Valnonex.Common;
using Valnonex.Contracts.LicenseManagement.DataContracts;
using Valnonex.Contracts.LicenseManagement.ServiceContracts;
using talnerex.LicenseManager.BizLogic.Common.DataContracts;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using talnerex.LicenseManager.LIS.Common;
using talnerex.LicenseManager.LIS.Common.DataContracts;
using talnerex.LicenseManager.BizLogic.Components;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.DataReader;
using talnerex.SPS.Utility.GlobalConfiguration;
using talnerex.SPS.Security;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Valnonex.Hosting.Contracts;
using Valnonex.LicenseManager.BizLogic.Helpers;

namespace Valnonex.LicenseManager.BizLogic.Services
{
	/// <summary>
	/// The only instance state is the two lazily resolved service references and a fixed cost
	/// center id. Each public method therefore works from fresh queries and does not depend on
	/// which methods ran before it.
	/// </summary>
	public class LCMLicenseInfoDataService : ILCMLicenseInfoDataService
	{
		/// <summary>
		/// This id is compared against LicenseInfo.CostCenter in the three demand expression
		/// builders. When the cost center equals it, no cost center condition is added to the
		/// filter.
		/// </summary>
		private Guid GlobalCostCenterID = new Guid("816361e3-13e6-4b44-96a9-fb44c63a8e36");
		private ILicense _service;
		private ISoftware _softwareService;
		/// <summary>
		/// The service is resolved from the container on first access and cached in the backing
		/// field for the lifetime of this instance. Later calls reuse the same reference.
		/// </summary>
		private ILicense Service => _service ?? (_service = ContainerFactory.Resolver.Get<ILicense>());
		/// <summary>
		/// The software service is resolved and cached in the same way. Only CheckLicenseTenant
		/// uses it.
		/// </summary>
		private ISoftware SoftwareService => _softwareService ?? (_softwareService = ContainerFactory.Resolver.Get<ISoftware>());

		#region ILCMLicenseInfoDataService

		/// <summary>
		/// Enum.ToObject does not check that the number is a defined member. Any value that matches
		/// none of the cases, such as an unlisted state, leaves the result as the empty string. For
		/// example, Valid yields the localized "Ok" text.
		/// </summary>
		public string ValidationState(int state)
		{
			string info = string.Empty;
			LicenseValidationResult validation = (LicenseValidationResult) Enum.ToObject(typeof (LicenseValidationResult),
				state);

			switch (validation)
			{
				case LicenseValidationResult.Undefined:
					info = GetLocalizationString("Undefined");
					break;
				case LicenseValidationResult.Valid:
					info = GetLocalizationString("Ok");
					break;
				case LicenseValidationResult.Invalid:
				// The three invalid variants share one "Failed" text, so a caller cannot tell from
				// the text which kind of invalidity it was.
				case LicenseValidationResult.InvalidDueToAssociated:
				case LicenseValidationResult.InvalidFromUpgrade:
					info = GetLocalizationString("Failed");
					break;
			}

			return info;
		}

		/// <summary>
		/// Produces the red bold title line. ValidationResult places it before a group of
		/// BodyMessage lines. The message text is inserted as given.
		/// </summary>
		private string HeaderMessage(string message)
		{
			return
				"<h4 style='font-weight: bold; text-transform: uppercase; letter - spacing: 0.02em; color: rgba(251, 72, 72, 1);' class='error-message-title'>" +
				message + "</h4>";
		}

		/// <summary>
		/// Red body line used for each individual validation failure.
		/// </summary>
		private string BodyMessage(string message)
		{
            return "<div style='color: rgb(251, 72, 72); margin-bottom: 0.4em;' class='error-message-text'>" + message + "</div>";
		}

		/// <summary>
		/// Orange variant used in DescribeBaseLicenseValidation for findings reported as warnings
		/// rather than failures, such as associated counts below purchased or several unlimited
		/// bases.
		/// </summary>
		private string WarningMessage(string message)
		{
			return "<div style='color: rgb(252, 108, 0); margin-bottom: 0.4em;' class='error-message-text'>" + message +
				   "</div>";
		}

		/// <summary>
		/// Decodes the LCMValidationResult bit mask into one localized HTML line per set flag. It
		/// then appends the base-license findings under their own header and joins everything with
		/// single spaces into a one-element array. For example, Period|Subscription gives the
		/// failure header, "PeriodLicenseFailed" and "SubscriptionExpired". The base check runs
		/// even when the mask is zero, so output can consist only of the base section. When nothing
		/// applies, the array holds one empty string.
		/// </summary>
		public string[] ValidationResult(int validationDetails, Guid licenseId)
		{
			List<string> validationErrors = new List<string>();

			// Each test uses (mask & flag) == flag, so a flag made of several bits counts only
			// when all of its bits are set.
			bool noLicense = (validationDetails & (int) LCMValidationResult.NoLicense) == (int) LCMValidationResult.NoLicense;
			bool softwareFailed = (validationDetails & (int) LCMValidationResult.Software) == (int) LCMValidationResult.Software;
			bool oemFailed = (validationDetails & (int) LCMValidationResult.Oem) == (int) LCMValidationResult.Oem;
			bool maintenanceFailed = (validationDetails & (int) LCMValidationResult.Maintenance) == (int) LCMValidationResult.Maintenance;
			bool eveidenceFailed = (validationDetails & (int) LCMValidationResult.Evidence) == (int) LCMValidationResult.Evidence;
			bool availabilityFailed = (validationDetails & (int) LCMValidationResult.Availability) == (int) LCMValidationResult.Availability;
			bool periodFailed = (validationDetails & (int) LCMValidationResult.Period) == (int) LCMValidationResult.Period;
			bool subscriptionFailed = (validationDetails & (int) LCMValidationResult.Subscription) == (int) LCMValidationResult.Subscription;
			bool licenseModelFailed = (validationDetails & (int) LCMValidationResult.LicenseModel) == (int) LCMValidationResult.LicenseModel;
			bool subscriptionNotAvailable = (validationDetails & (int) LCMValidationResult.SubscriptionNotAvailable) ==
											(int) LCMValidationResult.SubscriptionNotAvailable;
			bool invalidCompanyCode = (validationDetails & (int) LCMValidationResult.InvalidCompanyCode) ==
									  (int) LCMValidationResult.InvalidCompanyCode;
			bool incorrectDeviceGroup = (validationDetails & (int) LCMValidationResult.InvalidDeviceRestriction) ==
				(int)LCMValidationResult.InvalidDeviceRestriction;
			bool licensedSoftwareIsNotNonSpecificVersion = (validationDetails & (int)LCMValidationResult.LicensedSoftwareIsNotNonSpecificVersion) ==
										  (int)LCMValidationResult.LicensedSoftwareIsNotNonSpecificVersion;

			// Only positive masks are decoded. Zero, or a negative int with the top bit set, skips
			// every flag message and goes straight to the base-license check.
			if (validationDetails > 0)
			{
				// When validationDetails is exactly the Maintenance flag, the failure header is left out
				// and only the body lines are shown.
				if (validationDetails != (int) LCMValidationResult.Maintenance)
				{
					validationErrors.Add(HeaderMessage(GetLocalizationString("LicenseValidationFailed")));
				}

				if (noLicense)
				{
					// The license's type display string is loaded by object id for the NoLicense
					// message. Rows[0] throws if no license row matches.
					DataTable typeData = FragmentRequestBase.SimpleLoad(
						SPSDataEngineSchemaReader.ClassGetIDFromName(
							"SPSAssetClassLicense"), "Type.DisplayString as Type", string.Format("[Expression-ObjectId]='{0}'", licenseId));
					validationErrors.Add(BodyMessage(string.Format("{0} - {1}", GetLocalizationString("LicenseTypeIsNoLicense"), typeData.Rows[0]["Type"])));
				}

				// The body lines are emitted in this fixed sequence (period, subscription,
				// availability of subscription, software, company code, OEM, device restriction,
				// maintenance, version, evidence, availability, model), not in bit order.
				if (periodFailed)
				{
					validationErrors.Add(BodyMessage(GetLocalizationString("PeriodLicenseFailed")));
				}

				if (subscriptionFailed)
				{
					validationErrors.Add(BodyMessage(GetLocalizationString("SubscriptionExpired")));
				}

				if (subscriptionNotAvailable)
				{
					validationErrors.Add(BodyMessage(GetLocalizationString("SubscriptionNotAvailable")));
				}

				if (softwareFailed)
				{
					validationErrors.Add(BodyMessage(GetLocalizationString("SoftwareFailed")));
				}

				if (invalidCompanyCode)
				{
					validationErrors.Add(BodyMessage(GetLocalizationString("InvalidCompanyCode")));
				}

				if (oemFailed)
				{
					validationErrors.Add(BodyMessage(GetLocalizationString("OEMFailed")));
				}

				if (incorrectDeviceGroup)
				{
					validationErrors.Add(BodyMessage(GetLocalizationString("InvalidDeviceRestriction")));
				}

				if (maintenanceFailed)
				{
					validationErrors.Add(BodyMessage(GetLocalizationString("MaintenanceFailed")));
				}
				if (licensedSoftwareIsNotNonSpecificVersion)
				{
					validationErrors.Add(BodyMessage(GetLocalizationString("SoftwareIsNotNonSpecificVersion")));
				}
				if (eveidenceFailed)
				{
					validationErrors.Add(BodyMessage(GetLocalizationString("EvidenceFailed")));
				}

				if (availabilityFailed)
				{
					validationErrors.Add(BodyMessage(GetLocalizationString("AvailabilityFailed")));
				}

				if (licenseModelFailed)
				{
					validationErrors.Add(BodyMessage(GetLocalizationString("LicenseModelFailed")));
				}
			}

			// This runs independently of validationDetails. A header is added only when the base
			// check returned at least one line, and its lines follow that header in the order they
			// were produced.
			List<string> baseLicenseValidationErrors = DescribeBaseLicenseValidation(licenseId);

			if (baseLicenseValidationErrors.Count > 0)
			{
				validationErrors.Add(HeaderMessage(GetLocalizationString("BaseLicenseFailed")));
				validationErrors.AddRange(baseLicenseValidationErrors);
			}

			// All fragments are concatenated into a single string, so the returned array has
			// exactly one element.
			return new[] {string.Join(" ", validationErrors)};
		}

		/// <summary>
		/// Returns HTML lines describing problems with the base licenses of an upgrade license,
		/// identified by object id. The list is empty when the license row is missing or its type
		/// does not need a base. Otherwise it loads the base relations and derives the unlimited
		/// count, the factor-weighted associated count, invalid and uncalculated states and
		/// upgrade-chain cycles. From these it emits errors and warnings.
		/// </summary>
		private List<string> DescribeBaseLicenseValidation(Guid licenseObjId)
		{
			List<string> validationErrors = new List<string>();

		    DataTable licenseInfo = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSAssetClassLicense"),
		        @"PurchasedCountInfinite, PurchasedCount, [Expression-ObjectId] as objId, Id as FragmentId, Type, Type.NeedsBase as NeedBase,
										T(SPSAssetClassLicenseState).State as State,
										T(SPSAssetClassLicenseState).CountInfinite as CountInfinite, 
										T(SPSAssetClassLicenseState).FreeCount as FreeCount, 
										T(SPSAssetClassLicenseState).[Count] as [Count],
										(Case When T(SPSAssetClassLicenseState).CountInfinite = 1 then 0 When T(SPSAssetClassLicenseState).[State] = 116 then PurchasedCount - ISNULL(Subquery(SPSAssetClassLicenseBaseLicense AS up, SUM(up.[Count]), up.BaseLicense = base.ID), 0) else PurchasedCount - T(SPSAssetClassLicenseState).[Count] end) as Invalid, 
										(Case When T(SPSAssetClassLicenseState).CountInfinite = 1 then Subquery(LCMLicenseDemandClassLicenseAssignment AS lds, ISNULL(SUM(lds.[Count]), 0), lds.AssignedLicense = base.ID) else T(SPSAssetClassLicenseState).AvailableCount - T(SPSAssetClassLicenseState).FreeCount end) as Used,
										(Case When T(SPSAssetClassLicenseState).CountInfinite = 1 then null else T(SPSAssetClassLicenseState).[FreeCount] end) as Unused,
										 UsageValidUntil as Expiration,
										 T(SPSAssetClassLicenseState).AvailableCount as AvailableCount,
										 LicenseModel.Name as LM", string.Format("[Expression-ObjectId]='{0}'", licenseObjId));

			if (licenseInfo.Rows.Count == 0)
			{
				return validationErrors;
			}

			DataRow license = licenseInfo.Rows[0];

			// ParseBool defaults to false, so a null NeedBase is treated as a license type that
			// needs no base, and no base messages are produced.
			if (!Valnonex.Common.ConvertHelper.ParseBool(license["NeedBase"], false))
			{
				return validationErrors;
			}

			if (licenseInfo.Rows.Count == 0)
			{
				validationErrors.Add(BodyMessage(GetLocalizationString("BaseLicenseMissing")));
				return validationErrors;
			}

			int purchasedCount = ConvertHelper.ParseInt(license["PurchasedCount"], 0);
			bool unlimitedPurchase = Valnonex.Common.ConvertHelper.ParseBool(license["PurchasedCountInfinite"]);
			// objId selects this license's base relations. fragmentId, the row ID, is what the
			// cycle lookup is keyed on.
			Guid objId = ConvertHelper.ParseGuid(license["objId"]);
		    Guid fragmentId = ConvertHelper.ParseGuid(license["FragmentId"]);

            DataTable baseLicenses = GetBaseLicenses(objId);


			if (baseLicenses.Rows.Count > 0)
			{
				// The three flags and two counts are computed once from the same relation rows and
				// then combined in the checks below.
				bool existNotCalculatedLicenses = ExistNotCalculatedLicenses(baseLicenses.Rows);
				bool existInvalidLicenses = ExistInvalidLicenses(baseLicenses.Rows);
				bool cycledChain = IsUpgradeChainCycled(fragmentId);

				int unlimitedCount = GetBaseUnlimitedLicenseCount(baseLicenses.Rows);
				int baseAssociated = GetBaseAssociatedLicenseCount(baseLicenses.Rows);

				// Example: purchased 10, factor-weighted associated 6 and no unlimited base gives
				// the "AssociatedIsLessThanPurchased" warning. An associated count of 0 never
				// triggers it.
				if (baseAssociated > 0 && baseAssociated < purchasedCount && unlimitedCount == 0)
				{
					validationErrors.Add(WarningMessage(GetLocalizationString("AssociatedIsLessThanPurchased")));
				}

				// A cycled upgrade chain takes precedence. When it is reported, the "some base
				// invalid" message is suppressed even if invalid bases exist.
				if (cycledChain)
				{
					validationErrors.Add(BodyMessage(GetLocalizationString("IncludedUpgradeInCycledChain")));
				}
				else if (existInvalidLicenses)
				{
					validationErrors.Add(BodyMessage(GetLocalizationString("SomeBaseLicenseInInvalidState")));
				}

				// The uncalculated-base message appears only when no base is Invalid or
				// InvalidFromUpgrade. This holds regardless of the cycle check.
				if (existNotCalculatedLicenses && !existInvalidLicenses)
				{
					validationErrors.Add(BodyMessage(GetLocalizationString("ExistBaseNotCalculatedLicenses")));
				}

				// Two or more bases counted as unlimited produce only a warning, not an error.
				if (unlimitedCount > 1)
				{
					validationErrors.Add(WarningMessage(GetLocalizationString("SeveralUnlimitedBaseLicenseFound")));
				}

				// For an unlimited purchase, any limited associated count is a problem. With no
				// unlimited base it is reported as "UnlimitedWhileLimitedisBase". With an
				// unlimited base present it is reported as over-association.
				if (unlimitedPurchase)
				{
					if (unlimitedCount == 0 && baseAssociated > 0)
					{
						validationErrors.Add(BodyMessage(GetLocalizationString("UnlimitedWhileLimitedisBase")));
					}

					if (unlimitedCount > 0 && baseAssociated > 0)
					{
						validationErrors.Add(BodyMessage(GetLocalizationString("AssociatedIsMoreThanPurchased")));
					}
				}
				else
				{
					// Example: purchased 5 with associated 7 gives
					// "AssociatedIsMoreThanPurchased". So does associated 2 when an unlimited base
					// also exists. Associated equal to purchased passes.
					if ((unlimitedCount > 0 && baseAssociated > 0) || baseAssociated > purchasedCount)
					{
						validationErrors.Add(BodyMessage(GetLocalizationString("AssociatedIsMoreThanPurchased")));
					}
				}
			}
			else
			{
				// No relation rows at all means the license that needs a base has none assigned.
				validationErrors.Add(BodyMessage(GetLocalizationString("BaseLicenseMissing")));
			}

			return validationErrors;
		}

		/// <summary>
		/// Loads every SPSAssetClassLicenseBaseLicense fragment of the given upgrade license
		/// object. Each row carries the relation's own count, factor and upgrade flag, plus the
		/// referenced base license's purchased values, state count and stored ValidationResult.
		/// Security columns are suppressed, so the rows are not filtered by the caller's security
		/// columns.
		/// </summary>
		private static DataTable GetBaseLicenses(Guid updateLicenseObjId)
		{
			FragmentRequestBase licenseRequest = new FragmentRequestBase("SPSAssetClassLicenseBaseLicense",
				ColumnSelectOption.Select,
				@"
							BaseLicense, 
							BaseLicense.PurchasedCount AS PurchasedCount,
							BaseLicense.PurchasedCountInfinite AS PurchasedCountInfinite,
							BaseLicense.T(SPSAssetClassLicenseState).[Count] AS [Count],
							BaseLicense.T(SPSAssetClassLicenseState).CountInfinite AS CountInfinite, 
							[Count] AS AssocCount, 
							Factor,
							AllowUpgradeToUnlimited,
							BaseLicense.ValidationResult AS ValidationResult")
			{
				Where = String.Format("[Expression-ObjectID] = '{0}'", updateLicenseObjId),
				SuppressSecurityColumns = true,
				SuppressTypeIDHelperColumn = true
			};

			licenseRequest.Load();

			// The result is the request's select table, with one row per base relation.
			return licenseRequest.DataSet.Tables[licenseRequest.SelectTableName];
		}

		/// <summary>
		/// Returns true as soon as any base relation's stored ValidationResult is Undefined,
		/// meaning that base has not been evaluated yet. An empty collection yields false.
		/// </summary>
		private bool ExistNotCalculatedLicenses(DataRowCollection licenses)
		{
			foreach (DataRow licenseData in licenses)
			{
				var baseLicenseResult = (LicenseValidationResult) Valnonex.Common.ConvertHelper.ParseInt(licenseData["ValidationResult"]);

				if (baseLicenseResult == LicenseValidationResult.Undefined)
				{
					return true;
				}

			}

			return false;
		}

		/// <summary>
		/// Only Invalid and InvalidFromUpgrade count here. A base that is InvalidDueToAssociated is
		/// not treated as invalid by this check.
		/// </summary>
		private static bool ExistInvalidLicenses(DataRowCollection licenses)
		{
			foreach (DataRow licenseData in licenses)
			{
				var baseLicenseResult = (LicenseValidationResult) Valnonex.Common.ConvertHelper.ParseInt(licenseData["ValidationResult"]);

				if (baseLicenseResult == LicenseValidationResult.Invalid || baseLicenseResult == LicenseValidationResult.InvalidFromUpgrade)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Counts rows in LicenseUpgradeCycledChains whose UpdateID equals the given license row
		/// ID. The result is true when at least one exists. No rows, or a null count, yields false.
		/// </summary>
		private static bool IsUpgradeChainCycled(Guid updateLicenseId)
		{
			bool result = false;
			string query =
				$@"SELECT Count('') as ChainsCount from [LicenseUpgradeCycledChains] WHERE UpdateID = '{updateLicenseId}'";
			DataRowCollection valuesCollection = talnerex.LicenseManager.BizLogic.Components.DataLayerHelper.GetValuesCollection(query);

			if (valuesCollection.Count > 0)
			{
				int chainsCount = ConvertHelper.ParseInt(valuesCollection[0]["ChainsCount"], 0);

				if (chainsCount > 0)
				{
					result = true;
				}
			}

			return result;
		}

		/// <summary>
		/// Counts base relations treated as unlimited. A base counts when its state CountInfinite
		/// is set or the relation allows upgrade to unlimited. For a base whose ValidationResult is
		/// InvalidDueToAssociated, only its PurchasedCountInfinite decides. Example: a base with
		/// CountInfinite true but InvalidDueToAssociated and a limited purchase is not counted.
		/// </summary>
		private static int GetBaseUnlimitedLicenseCount(DataRowCollection licenses)
		{
			int result = 0;

			foreach (DataRow licenseData in licenses)
			{
				var baseLicenseResult = (LicenseValidationResult)Valnonex.Common.ConvertHelper.ParseInt(licenseData["ValidationResult"]);
				bool baseLicenseUnlimited = Valnonex.Common.ConvertHelper.ParseBool(licenseData["CountInfinite"]) ||
											Valnonex.Common.ConvertHelper.ParseBool(licenseData["AllowUpgradeToUnlimited"]);

				if (baseLicenseResult == LicenseValidationResult.InvalidDueToAssociated)
				{
					baseLicenseUnlimited = Valnonex.Common.ConvertHelper.ParseBool(licenseData["PurchasedCountInfinite"]);
				}

				if (baseLicenseUnlimited)
				{
					result++;
				}
			}

			return result;
		}

		/// <summary>
		/// Sums the factor-weighted associated count of limited bases, using the same unlimited
		/// rule as GetBaseUnlimitedLicenseCount. Only Valid and InvalidDueToAssociated bases
		/// contribute. A Valid base's contribution is first capped at its state Count. Example:
		/// Valid, Count 4, AssocCount 6, Factor 0.5 gives min(4,6)×0.5 = 2. InvalidDueToAssociated,
		/// AssocCount 3, Factor 1 gives 3, with no cap. The total is 5.
		/// </summary>
		private static int GetBaseAssociatedLicenseCount(DataRowCollection licenses)
		{
			decimal result = 0;

			foreach (DataRow licenseData in licenses)
			{
				var baseLicenseResult = (LicenseValidationResult) Valnonex.Common.ConvertHelper.ParseInt(licenseData["ValidationResult"], 0);
				bool baseLicenseUnlimited = Valnonex.Common.ConvertHelper.ParseBool(licenseData["CountInfinite"]) ||
											Valnonex.Common.ConvertHelper.ParseBool(licenseData["AllowUpgradeToUnlimited"]);

				// A null factor defaults to 1, so an unweighted relation counts one-to-one.
				decimal factor = Valnonex.Common.ConvertHelper.ParseDecimal(licenseData["Factor"], decimal.One);

				if (baseLicenseResult == LicenseValidationResult.InvalidDueToAssociated)
				{
					baseLicenseUnlimited = Valnonex.Common.ConvertHelper.ParseBool(licenseData["PurchasedCountInfinite"]);
				}

				if (!baseLicenseUnlimited)
				{
					int countToUse = Valnonex.Common.ConvertHelper.ParseInt(licenseData["Count"], 0);
					decimal associatedCountToUse = Valnonex.Common.ConvertHelper.ParseDecimal(licenseData["AssocCount"], decimal.Zero);

					if (baseLicenseResult == LicenseValidationResult.Valid)
					{
						if (countToUse < associatedCountToUse)
						{
							associatedCountToUse = countToUse;
						}
					}

					associatedCountToUse = associatedCountToUse * factor;

					if (baseLicenseResult == LicenseValidationResult.Valid || baseLicenseResult == LicenseValidationResult.InvalidDueToAssociated)
					{
						result += associatedCountToUse;
					}
				}
			}
			// Math.Round on decimal rounds half to even, so a total of 2.5 becomes 2 and 3.5
			// becomes 4.
			return (int)Math.Round(result);
		}

		private void ValidateUpdateLicense(Guid licenseId)
		{
		}

		/// <summary>
		/// Value holder filled by CalculateLicenseStatistic. CurrentAvailableCount uses -1 to mean
		/// unlimited. Upgraded holds -1 when GetUpgradedLicenseCount found an unlimited upgrade.
		/// </summary>
		private class LicenseStatistic
		{
			public int Purchased { get; set; }
			public int Invalid { get; set; }
			public int Upgraded { get; set; }
			public int Available { get; set; }
			public int Used { get; set; }
			public int Free { get; set; }
			public int Count { get; set; }
			public int CurrentAvailableCount { get; set; }
			public bool IsStillAvailable { get; set; }
			public bool PurchasedUnlimited { get; set; }
			public bool Unlimited { get; set; }
			public Guid ExpressionObjectID { get; set; }
		}

		/// <summary>
		/// Builds the usage-right figures for one license, looked up by its row id rather than its
		/// object id. If the query does not return exactly one row, the statistic keeps its default
		/// zeros and false flags. Invalid starts as Purchased minus state Count. The upgraded count
		/// comes from the relation tables for unlimited or Upgraded licenses, and is Count minus
		/// Available otherwise. CurrentAvailableCount is then chosen by state.
		/// </summary>
		private LicenseStatistic CalculateLicenseStatistic(Guid licenseId)
		{
			LicenseStatistic licenseStatistic = new LicenseStatistic();

			DataTable licenseData = FragmentRequestBase.SimpleLoad(DataLayerHelper.SPSAssetClassLicenseId,
				@"PurchasedCountInfinite, PurchasedCount, T(SPSAssetClassLicenseState).CountInfinite as CountInfinite, 
								T(SPSAssetClassLicenseState).FreeCount as FreeCount,
								T(SPSAssetClassLicenseState).[Count] as [Count],
								T(SPSAssetClassLicenseState).State as ObjectState, 
								T(SPSAssetClassLicenseState).AvailableCount as AvailableCount,
								[Expression-ObjectId] as exprObjId", String.Format("id = '{0}'", licenseId));

			if (licenseData != null && licenseData.Rows.Count == 1)
			{
				DataRow license = licenseData.Rows[0];

				licenseStatistic.ExpressionObjectID = ConvertHelper.ParseGuid(license["exprObjId"]);
				licenseStatistic.Unlimited = ConvertHelper.ParseInt(license["CountInfinite"]) == 1;
				licenseStatistic.Count = ConvertHelper.ParseInt(license["Count"], 0);
				licenseStatistic.Free = ConvertHelper.ParseInt(license["FreeCount"], 0);
				licenseStatistic.PurchasedUnlimited = ConvertHelper.ParseInt(license["PurchasedCountInfinite"]) == 1;
				licenseStatistic.Purchased = ConvertHelper.ParseInt(license["PurchasedCount"], 0);
				licenseStatistic.Available = ConvertHelper.ParseInt(license["AvailableCount"], 0);

				// Usage comes from the license service's assignment count, not from the loaded
				// row.
				licenseStatistic.Used = GetLiceseUsageCount(licenseId);
				// Example: Purchased 10, Count 7 gives Invalid 3 before any state-specific
				// adjustment.
				licenseStatistic.Invalid = licenseStatistic.Purchased - licenseStatistic.Count;

				LicenseState state = (LicenseState) ConvertHelper.ParseInt(license["ObjectState"], 0);
				int upgradedCount;

				if (licenseStatistic.Unlimited || state == LicenseState.Upgraded)
				{
					upgradedCount = GetUpgradedLicenseCount(licenseId);
				}
				else
				{
					// Example: Count 7, Available 4 gives upgradedCount 3.
					upgradedCount = licenseStatistic.Count - licenseStatistic.Available;
				}

				// For an Upgraded license, Invalid is recomputed from the relation sum. For
				// example, Purchased 10 with 6 associated gives Invalid 4. When
				// GetUpgradedLicenseCount returns -1 or 0, the earlier Invalid is kept.
				if (state == LicenseState.Upgraded && upgradedCount > 0)
				{
					licenseStatistic.Invalid = licenseStatistic.Purchased - upgradedCount;
				}

				// Superseded licenses report nothing available. Released, New and Upgraded report
				// Invalid, and every other state reports Available. An unlimited purchase gives -1
				// in either non-superseded branch.
				if (state == LicenseState.Superseded)
				{
					licenseStatistic.CurrentAvailableCount = 0;
				}
				else if (state == LicenseState.Released || state == LicenseState.New || state == LicenseState.Upgraded)
				{
					licenseStatistic.CurrentAvailableCount = licenseStatistic.PurchasedUnlimited
						? -1
						: licenseStatistic.Invalid;
				}
				else
				{
					licenseStatistic.CurrentAvailableCount = licenseStatistic.PurchasedUnlimited
						? -1
						: licenseStatistic.Available;
				}

				bool stillAvailable = true;

				// Only an unlimited license is checked. It stays available unless some base
				// relation pointing at it has BaseLicenseAvailable = 0. The scalar result is cast
				// directly to int.
				if (licenseStatistic.Unlimited)
				{
					stillAvailable =
						((int)
						 DataLayerHelper.GetValue("SPSAssetClassLicenseBaseLicense assoc", "COUNT(assoc.ID)",
							 $"assoc.BaseLicense = '{licenseId}' AND assoc.BaseLicenseAvailable = 0")) == 0;
				}

				licenseStatistic.IsStillAvailable = stillAvailable;
				licenseStatistic.Upgraded = upgradedCount;
			}
			return licenseStatistic;
		}

		/// <summary>
		/// Returns six display entries. Purchased, Invalid and Upgraded share the localized
		/// "Purchased" key. Available, Used and Unused share the "Available" key. The grouping
		/// depends on the same resource text being returned for equal ids.
		/// </summary>
		public UsageRightsInfo[] UsageRights(Guid licenseId)
		{
			LicenseStatistic stats = CalculateLicenseStatistic(licenseId);

			List<UsageRightsInfo> rights = new List<UsageRightsInfo>
			{
				new UsageRightsInfo
				{
					DisplayValue = GetLocalizationString("Purchased"),
					Key = GetLocalizationString("Purchased"),
					Value = stats.Purchased
				},
				new UsageRightsInfo
				{
					DisplayValue = GetLocalizationString("Invalid"),
					Key = GetLocalizationString("Purchased"),
					Value = stats.Invalid
				},
				new UsageRightsInfo
				{
					DisplayValue = GetLocalizationString("Upgraded"),
					Key = GetLocalizationString("Purchased"),
					Value = stats.Upgraded
				},


				new UsageRightsInfo
				{
					DisplayValue = GetLocalizationString("Available"),
					Key = GetLocalizationString("Available"),
					Value = stats.Available
				},

				new UsageRightsInfo
				{
					DisplayValue = GetLocalizationString("Used"),
					Key = GetLocalizationString("Available"),
					Value = stats.Used
				},

				new UsageRightsInfo
				{
					DisplayValue = GetLocalizationString("Unused"),
					Key = GetLocalizationString("Available"),
					Value = stats.Free,
				}
			};

			return rights.ToArray();
		}

		/// <summary>
		/// Passes straight through to the license service.
		/// </summary>
		public void SetLicenseModel(Guid[] licenseObjIds, Guid licenseModelId)
		{
			Service.SetLicenseModel(licenseObjIds, licenseModelId);
		}

		/// <summary>
		/// Returns the third output of GetAssignmentsCount and discards the second.
		/// </summary>
		private int GetLiceseUsageCount(Guid licenseId)
		{
			int dummy;
			int usage;

			Service.GetAssignmentsCount(licenseId, out dummy, out usage);

			return usage;
		}

		/// <summary>
		/// When any unlimited upgrade license lists this license as a base, returns -1. Otherwise
		/// returns the summed relation Count of limited upgrade licenses that reference it.
		/// Example: two limited upgrades with relation counts 3 and 2 give 5. No references give 0.
		/// </summary>
		private int GetUpgradedLicenseCount(Guid licenseId)
		{
			DataTable data = FragmentRequestBase.SimpleLoad(DataLayerHelper.SPSAssetClassLicenseId,
				"Count(base.*) as result",
				String.Format(
					"T(SPSAssetClassLicenseState).CountInfinite = 1 AND EXISTS(SUBQUERY(SPSAssetClassLicenseBaseLicense as bl, bl.ID, base.[Expression-ObjectID] = bl.[Expression-ObjectID] AND bl.BaseLicense = '{0}'))",
					licenseId));

			// Rows[0] is read unconditionally, since an aggregate Count query returns a row.
			bool hasUnlimitedBase = Valnonex.Common.ConvertHelper.ParseInt(data.Rows[0]["result"], 0) > 0;

			if (!hasUnlimitedBase)
			{
				int associatedLicenseCount = Valnonex.Common.ConvertHelper.ParseInt(DataLayerHelper.GetValue(
					$@"SPSAssetClassLicense ulbc
					  INNER JOIN SPSAssetClassLicenseState st on ulbc.[Expression-ObjectID] = st.[Expression-ObjectID]  
					  INNER JOIN SPSAssetClassLicenseBaseLicense blc ON ulbc.[Expression-ObjectID] = blc.[Expression-ObjectID] ",
					"ISNULL(SUM(ISNULL(blc.[Count], 0)), 0) as Assoc",
					$"st.CountInfinite = 0 AND blc.BaseLicense = '{licenseId}'"), 0);

				return associatedLicenseCount;
			}
			return -1;
		}

		/// <summary>
		/// Texts are looked up by id against this class's resource set.
		/// </summary>
		private string GetLocalizationString(string id)
		{
			return Valnonex.Resources.GRM.GetString(typeof (LCMLicenseInfoDataService), id);
		}

		/// <summary>
		/// The unlimited flag overrides the count. For example, (5, false) gives "5" and (5, true)
		/// gives the localized "UnlimitedCount" text.
		/// </summary>
		public static string GetCountDisplayString(int count, bool unlimited)
		{
			return unlimited ? Valnonex.Resources.GRM.GetString(typeof(LCMLicenseInfoDataService), "UnlimitedCount") : count.ToString();
		}

		/// <summary>
		/// Merges the selected licenses into one LicenseInfo for a multi-selection. Model,
		/// software, OU, location and cost center keep the first row's value only if every row has
		/// the same value, and otherwise become Guid.Empty. Id is set only when exactly one row
		/// matched. MotherLicenses gets one entry per row from TransferedLicenses. At least one row
		/// must match, or Rows[0] throws.
		/// </summary>
		public LicenseInfo GetLicenseInfo(Guid[] licenseObjIds)
		{
			DataTable data = FragmentRequestBase.SimpleLoad(DataLayerHelper.SPSAssetClassLicenseId,
				"ID, LicenseModel, Software, TransferedLicenses as MotherLicense, " +
				"T(SPSCommonClassBase).OU AS OU, T(SPSCommonClassBase).Location AS Location, T(SPSCommonClassBase).CostCenter AS CostCenter",
				DataLayerHelper.BuildInCondition("[Expression-ObjectID]", licenseObjIds));

			DataRow firstRow = data.Rows[0];

			LicenseInfo info = new LicenseInfo
			{
				Id = (data.Rows.Count == 1 ? Valnonex.Common.ConvertHelper.ParseGuid(firstRow["ID"], Guid.Empty) : Guid.Empty),
				LicenseModel = Valnonex.Common.ConvertHelper.ParseGuid(firstRow["LicenseModel"], Guid.Empty),
				Software = Valnonex.Common.ConvertHelper.ParseGuid(firstRow["Software"], Guid.Empty),
				MotherLicenses = new Guid[data.Rows.Count],
				OU = Valnonex.Common.ConvertHelper.ParseGuid(firstRow["OU"], Guid.Empty),
				Location = Valnonex.Common.ConvertHelper.ParseGuid(firstRow["Location"], Guid.Empty),
				CostCenter = Valnonex.Common.ConvertHelper.ParseGuid(firstRow["CostCenter"], Guid.Empty)
			};

			info.MotherLicenses[0] = Valnonex.Common.ConvertHelper.ParseGuid(firstRow["MotherLicense"], Guid.Empty);
			if (data.Rows.Count > 1)
			{
				for (int i = 1; i < data.Rows.Count; i++)
				{
					DataRow rowInfo = data.Rows[i];
					info.MotherLicenses[i] = Valnonex.Common.ConvertHelper.ParseGuid(rowInfo["MotherLicense"], Guid.Empty);
					// Once a field has been reset to Guid.Empty, it only stays equal in later rows
					// that are also empty, so a single mismatch clears the field for good.
					info.LicenseModel = (Valnonex.Common.ConvertHelper.ParseGuid(rowInfo["LicenseModel"], Guid.Empty) ==
										 info.LicenseModel
						? info.LicenseModel
						: Guid.Empty);
					info.Software = Valnonex.Common.ConvertHelper.ParseGuid(rowInfo["Software"], Guid.Empty) == info.Software
						? info.Software
						: Guid.Empty;
					info.OU = (Valnonex.Common.ConvertHelper.ParseGuid(rowInfo["OU"], Guid.Empty) == info.OU
						? info.OU
						: Guid.Empty);
					info.Location = Valnonex.Common.ConvertHelper.ParseGuid(rowInfo["Location"], Guid.Empty) == info.Location
						? info.Location
						: Guid.Empty;
					info.CostCenter = Valnonex.Common.ConvertHelper.ParseGuid(rowInfo["CostCenter"], Guid.Empty) == info.CostCenter
						? info.CostCenter
						: Guid.Empty;
				}
			}

			return info;
		}

		/// <summary>
		/// Creates a new license asset object under a fresh Guid and fills its base, license,
		/// state, order and common fragments from the DTO. Optional references are written only
		/// when non-empty. Update persists the object first. The license service then receives an
		/// ObjectChanges marked IsObjectNew for an object that has already been written. Returns
		/// the new object id.
		/// </summary>
		public Guid CreateLicenseInventory(DetailedLicenseInfo info)
		{
			SPSObject licenseInventory = ObjectRequest.CreateObject(DataLayerHelper.SPSAssetTypeLicenseId,
				Guid.NewGuid());

			DataRow licenseObject = licenseInventory["SPSAssetClassBase"];

			licenseObject["Name"] = info.Description;

			DataRow licenseEntryObject = licenseInventory["SPSAssetClassLicense"];
			DataRow licenseStateObject = licenseInventory["SPSAssetClassLicenseState"];


			licenseEntryObject["Type"] = (int)info.LicenseType;
			licenseEntryObject["Language"] = info.Language;
			licenseEntryObject["PurchasedCount"] = info.PurchasedCount;
			licenseEntryObject["PurchasedCountInfinite"] = info.PurchasedCountInfinite;
			licenseStateObject["State"] = (int)info.State;

			if (info.Software != Guid.Empty) licenseEntryObject["Software"] = info.Software;
			if (info.LicenseModel != Guid.Empty) licenseEntryObject["LicenseModel"] = info.LicenseModel;
			if (info.Supplier != Guid.Empty) licenseInventory["SPSAssetClassBase"]["Supplier"] = info.Supplier;
			if (info.PurchaseContract != Guid.Empty) licenseInventory["SPSAssetClassBase"]["PurchaseContract"] = info.PurchaseContract;
			// The manufacturer order number is written unconditionally, while order and invoice
			// numbers are skipped when null or empty.
			licenseInventory["SPSAssetClassOrder"]["ManufacturerOrderNumber"] = info.SKU;
			if (!string.IsNullOrEmpty(info.OrderNumber)) licenseInventory["SPSAssetClassOrder"]["OrderNumber"] = info.OrderNumber;
			if (!string.IsNullOrEmpty(info.InvoiceNumber)) licenseInventory["SPSAssetClassOrder"]["InvoiceNumber"] = info.InvoiceNumber;
			if (info.OU != Guid.Empty) licenseInventory["SPSCommonClassBase"]["OU"] = info.OU;
			if (info.Location != Guid.Empty) licenseInventory["SPSCommonClassBase"]["Location"] = info.Location;
			if (info.CostCenter != Guid.Empty) licenseInventory["SPSCommonClassBase"]["CostCenter"] = info.CostCenter;
			if (info.LicensePool != Guid.Empty) licenseEntryObject["LicensePool"] = info.LicensePool;

			licenseInventory.Update();

			ObjectChanges changes = new ObjectChanges
			{
				ObjectID = licenseInventory.ObjectID,
				IsObjectNew = true
			};

			Service.ApplyChanges(changes, false);

			return licenseInventory.ObjectID;
		}

		/// <summary>
		/// Returns pool details only for exactly one selected license. Any other count gives an
		/// empty LicensePoolInfo. The delayed part carries only a copy of the current Availability,
		/// not the delayed pool fields.
		/// </summary>
		public LicensePoolInfo LicensePoolInfo(Guid[] licenseObjIds)
		{
			if (licenseObjIds.Length != 1)
			{
				return new LicensePoolInfo();
			}

			LicenseTargetUsage usage = Service.GetLicenseUsage(licenseObjIds[0]);

			return new LicensePoolInfo
			{
				Availability = (int)usage.Usage.Availability,
				Location = usage.Usage.Location,
				CostCenter = usage.Usage.CostCenter,
				OU = usage.Usage.OrgUnit,
				LocationFullHierarchy = usage.Usage.AllowInheritanceByLocation,
				OUFullHierarchy = usage.Usage.AllowInheritanceByOrgUnit,
				ValidUntil = usage.ToDate,
				ValidFrom = usage.FromDate,
				DelayedPoolInfo = new DelayedLicensePoolInfo
				{
					Availability = (int) usage.Usage.Availability
				}
			};
		}

		public void SetLicensePoolInfo(Guid[] licenseObjIds, LicensePoolInfo info)
		{
		}

		/// <summary>
		/// Returns the state-dependent figure from CalculateLicenseStatistic, where -1 means
		/// unlimited and 0 means superseded or not found.
		/// </summary>
		public int AvailableUsageRights(Guid licenseId)
		{
			return CalculateLicenseStatistic(licenseId).CurrentAvailableCount;
		}

		/// <summary>
		/// Flattens the upgrade tree from the license service into a parent-linked list. Top-level
		/// entries get a null ParentId.
		/// </summary>
		[ExcludeFromCodeCoverage]
		public LicenseUpgradeHierarchyInfo[] GetUpgradeLicenseHierarchy(Guid licenseId)
		{
			List<LicenseUpgradeHierarchyInfo> hierarchicalList = new List<LicenseUpgradeHierarchyInfo>();

			LicenseUpdateInfoCollection collection = Service.GetUpgradeLicenseHierarchy(licenseId, true);

			if (collection.Count > 0)
			{
				ProcessHierarchicalCollection(hierarchicalList, collection, Guid.Empty);
			}

			return hierarchicalList.ToArray();
		}

		/// <summary>
		/// Same flattening as the upgrade hierarchy, but over the base-license tree.
		/// </summary>
		[ExcludeFromCodeCoverage]
		public LicenseUpgradeHierarchyInfo[] GetBaseLicenseHierarchy(Guid licenseId)
		{
			List<LicenseUpgradeHierarchyInfo> hierarchicalList = new List<LicenseUpgradeHierarchyInfo>();

			LicenseUpdateInfoCollection collection = Service.GetBaseLicenseHierarchy(licenseId, true);

			if (collection.Count > 0)
			{
				ProcessHierarchicalCollection(hierarchicalList, collection, Guid.Empty);
			}
			return hierarchicalList.ToArray();
		}

		/// <summary>
		/// Depth-first walk that adds each node before its children, with ParentId set to the
		/// enclosing license id. An AssigmentId that is already in the list is skipped together
		/// with its subtree. A node reachable under several parents therefore appears once, under
		/// the first parent visited.
		/// </summary>
		private void ProcessHierarchicalCollection(List<LicenseUpgradeHierarchyInfo> hierarchicalList, LicenseUpdateInfoCollection collection, Guid parentLicenseId)
		{
			if (collection.Count == 0)
			{
				return;
			}

			foreach (LicenseUpdateInfo info in collection)
			{
				if (!hierarchicalList.Any(item => item.AssigmentId == info.AssigmentId))
				{
					hierarchicalList.Add(new LicenseUpgradeHierarchyInfo
					{
						AssigmentId = info.AssigmentId,
						Id = info.License.Id,
						ParentId = (parentLicenseId != Guid.Empty ? (Guid?)parentLicenseId : null),
						PurchasedUsageRights = GetCountDisplayString(info.License.PurchasedCount,info.License.PurchasedUnlimited),
						AvailableUsageRights = GetCountDisplayString(info.License.AvaiableUsageRights, info.License.AvaiableUnlimited),
						UnderlayUsageRights = GetCountDisplayString(info.License.UnderlayUsageRights, info.License.UnderlayUsageRights == -1),
						ItemId = info.License.ItemID
					});

					ProcessHierarchicalCollection(hierarchicalList, info.Items, info.License.Id);
				}
			}
		}

		/// <summary>
		/// Returns the license Ids in the upgrade hierarchy whose ObjectId differs from the passed
		/// id.
		/// </summary>
		public Guid[] LicensesUpgradedFrom(Guid licenseId)
		{
			return Service.GetUpgradeLicenseHierarchy(licenseId, true).
				Where(license => license.License.ObjectId != licenseId).
				Select(license => license.License.Id).ToArray();
		}

		/// <summary>
		/// Computes how many of this license's purchased rights are not consumed by its base
		/// relations: Purchased minus the sum of round(Count × Factor) per relation, floored at 0.
		/// Example: Purchased 10 with relations (4, 1.0) and (3, 0.5) gives 4 + round(1.5) = 4 + 2
		/// = 6, leaving 4. The result is -1 when Purchased is -1 or any related base has an
		/// unlimited purchase.
		/// </summary>
		public int RequiredUsageRights(Guid licenseId)
		{
			LicenseStatistic stats = CalculateLicenseStatistic(licenseId);

			if (stats.Purchased == -1)
			{
				return -1;
			}

			int requiredCount = 0;

			FragmentRequestBase selectionReceiptObjectRequest = new FragmentRequestBase("SPSAssetClassLicenseBaseLicense",
				ColumnSelectOption.Select,
				@"ID, [Count], Factor,               
                    BaseLicense.ID AS LicenseID,                    
                    BaseLicense.PurchasedCount AS LicensePurchasedCount, 
                    BaseLicense.PurchasedCountInfinite AS LicensePurchasedCountInfinite, 
                    BaseLicense.T(SPSAssetClassLicenseState).[Count] AS LicenseCount, 
                    BaseLicense.T(SPSAssetClassLicenseState).CountInfinite AS LicenseCountInfinite")
			{
				Where = $"[Expression-ObjectId] = '{stats.ExpressionObjectID}'",
				SuppressSecurityColumns = true,
				SuppressTypeIDHelperColumn = true
			};

			selectionReceiptObjectRequest.Load();

			DataTable selectedLicensesTable = selectionReceiptObjectRequest.DataSet.Tables["SPSAssetClassLicenseBaseLicense"];

			foreach (DataRow selectedLicense in selectedLicensesTable.Rows)
			{
				bool licenseIsUnlimited = Valnonex.Common.ConvertHelper.ParseBool(selectedLicense["LicensePurchasedCountInfinite"],false);
				if (licenseIsUnlimited)
				{
					// The first unlimited base ends the loop immediately with -1. Counts already
					// summed are discarded.
					return -1;
				}

				// Rounding happens per relation, half to even, before summing, so several 0.5
				// contributions can each round to 0.
				requiredCount += (int) Math.Round(
					(decimal) Valnonex.Common.ConvertHelper.ParseInt(selectedLicense["Count"], 0) *
					Valnonex.Common.ConvertHelper.ParseDecimal(selectedLicense["Factor"]));
			}

			int resultCount = stats.Purchased - requiredCount;

			return (resultCount < 0 ? 0 : resultCount);
		}

		/// <summary>
		/// Hands a transfer to the license service with the target owner scope, override flags and
		/// quantity. When parent licenses are given, each transferred license's parent object id is
		/// looked up. Only licenses that have a parent end up in the child-to-parent mapping.
		/// </summary>
		public void TransferLicenses(TransferLicenseParameters parameters)
		{
			LicenseTargetOwner target = new LicenseTargetOwner(parameters.OU, parameters.Location, parameters.CostCenter)
			{
				Owner =
				{
					OverrideCostCenter = parameters.OverrideCostCenter,
					OverrideOrgUnit = parameters.OverrideOU,
					OverrideLocation = parameters.OverrideLocation
				},
				Quantity = parameters.Quantity
			};

			Dictionary<Guid, Guid> licensesChildToParentMapping = new Dictionary<Guid, Guid>();
			if (parameters.ParentLicenses.Length > 0)
			{
				foreach (Guid objId in parameters.LicenseObjIds)
				{
					Guid parentObjId = Valnonex.Common.ConvertHelper.ParseGuid(ObjectReader.GetValue(DataLayerHelper.SPSAssetTypeLicenseId, objId, "RelatedSPSAssetClassLicense.Parent.[Expression-ObjectID]"), Guid.Empty);						
					if (parentObjId != Guid.Empty)
					{
						// Dictionary.Add throws ArgumentException if the same object id appears
						// twice in LicenseObjIds.
						licensesChildToParentMapping.Add(objId, parentObjId);
					}
				}			
			}

			TransferLicenseInfo info = new TransferLicenseInfo
			{
				Target = target,
				LicensePool = parameters.LicensePool,
				TransferBaseLicenses = parameters.TransferBaseLicenses,
				TransferLicensesMode = parameters.TransferLicensesMode,
				LicensesChildToParentMapping = licensesChildToParentMapping
			};

			Service.TransferLicenses(parameters.LicenseObjIds, info);
		}

		/// <summary>
		/// Runs ValidateEndofMaintenanceLicense first. A non-empty message is returned as data
		/// carrying only that message. Otherwise the license, software and maintenance columns are
		/// loaded and mapped into the renewal parameters. For a limited license,
		/// BaseLicenseAvailableCount is replaced by purchased minus the rounded factor-weighted
		/// associated sum. Example: purchased 10, associations 4×1 and 3×0.5 give a sum of 5.5,
		/// rounded to 6, so 4 remains.
		/// </summary>
		public EndofMaintenanceLicenseData GetEndofMaintenanceLicenseData(Guid licenseObjId)
		{
			string validationResult = ValidateEndofMaintenanceLicense(licenseObjId);
			if (!string.IsNullOrWhiteSpace(validationResult))
			{
				return new EndofMaintenanceLicenseData(validationResult);
			}

			// The software class's display expression is read from the schema and inserted as an
			// indexed Software[...] column, so the display string follows the configured
			// expression.
			string swField = SPSDataEngineSchemaReader.ClassGetMetaInfo("SPSSoftwareClassBase", "DisplayExpression");

			string columns = string.Format(
				@"[ID], T(SPSAssetClassBase).Name as Description, [Language], Type.DisplayString as Type, 
					PurchasedCountInfinite, PurchasedCount, T(SPSAssetClassLicenseState).AvailableCount AS AvailableCount, LicenseModel,
					T(SPSAssetClassLicenseMaintenance).SendExpirationMail as SendExpirationMail,
					T(SPSAssetClassLicenseMaintenance).ExpirationMailRecipient as ExpirationMailRecipient,
					T(SPSAssetClassLicenseMaintenance).MailNumberOfDaysBeforeExpiration as MailNumberOfDaysBeforeExpiration,
					Software,
					Software.Name as SoftwareName,
                    Software.[Expression-ObjectID] as SoftwareObjId,
					Software.Manufacturer as Publisher,
                    Software[{0}] as SoftwareDisplayString,
					Software.T(SPSCommonClassBase).OU as Tenant,
					T(SPSAssetClassLicenseMaintenance).ValidUntil as MaintenanceUntil,
					T(SPSAssetClassLicenseState).State AS State", swField);

			DataTable licenseData =
				FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSAssetClassLicense"), columns,
					$"[Expression-ObjectID] = '{licenseObjId}'");

			DataRow row = licenseData.Rows[0];

			EndofMaintenanceLicenseData parameters = new EndofMaintenanceLicenseData
			{
				BaseLicense = ConvertHelper.ParseGuid(row["ID"], Guid.Empty),
				IsUnlimited = ConvertHelper.ParseBool(row["PurchasedCountInfinite"], false),
				BaseLicensePurchasedCount = ConvertHelper.ParseInt(row["PurchasedCount"], 0),
				BaseLicenseEntitlementCount = ConvertHelper.ParseInt(row["AvailableCount"], 0),
				BaseLicenseDescription = ConvertHelper.ParseString(row["Description"], string.Empty),
				BaseLicenseType = ConvertHelper.ParseString(row["Type"], string.Empty),
				BaseLicenseSoftwarePablisher = ConvertHelper.ParseGuid(row["Publisher"], Guid.Empty),
				BaseLicenseSoftwareObjId = ConvertHelper.ParseGuid(row["SoftwareObjId"], Guid.Empty),
				BaseLicenseSoftwareDisplayString = ConvertHelper.ParseString(row["SoftwareDisplayString"], string.Empty),
				Language = ConvertHelper.ParseInt(row["Language"], 0),
				Tenant = ConvertHelper.ParseGuid(row["Tenant"], Guid.Empty),
				LicenseModel = ConvertHelper.ParseGuid(row["LicenseModel"], Guid.Empty),
				RenewalSoftware = ConvertHelper.ParseGuid(row["Software"], Guid.Empty),
				RenewalSoftwareName = ConvertHelper.ParseString(row["SoftwareName"], string.Empty),
				Description = ConvertHelper.ParseString(row["Description"], string.Empty),
				SendExpirationReminder = ConvertHelper.ParseBool(row["SendExpirationMail"], false),
				ExpirationReminderTo = ConvertHelper.ParseGuid(row["ExpirationMailRecipient"], Guid.Empty),
				ExpirationDays = ConvertHelper.ParseInt(row["MailNumberOfDaysBeforeExpiration"], 0),
				MaintenanceUntil = ConvertHelper.ParseDateTime(row["MaintenanceUntil"], DateTime.Today).AddDays(1),
				BaseLicenseAvailableCount = ConvertHelper.ParseInt(row["PurchasedCount"], 0)
			};

			if (!parameters.IsUnlimited)
			{
				int associatedLicenseCount = (int) Math.Round(
					ConvertHelper.ParseDecimal(DataLayerHelper.GetValue("SPSAssetClassLicenseBaseLicense", "SUM(ISNULL([Count], 0) * Factor)",
						$"BaseLicense = '{parameters.BaseLicense}'"), decimal.Zero));
				parameters.BaseLicenseAvailableCount = (parameters.BaseLicensePurchasedCount - associatedLicenseCount);
			}

			return parameters;
		}

		/// <summary>
		/// Returns an empty string when the license may go through end of maintenance. Otherwise it
		/// returns the first failing check's localized text. The checks run in order: the type must
		/// be a maintenance type; a limited license must have purchased more than its rounded
		/// associated sum (for example, purchased 5 with associated 5 fails); the state must be
		/// Upgraded, Exhausted or InUse.
		/// </summary>
		private string ValidateEndofMaintenanceLicense(Guid licenseObjId)
		{
			DataTable licenseData =
				FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSAssetClassLicense"),
					"ID, Type, PurchasedCount, PurchasedCountInfinite",
					$"[Expression-ObjectID] = '{licenseObjId}'");

			DataRow row = licenseData.Rows[0];

			LicenseType licenseType = (LicenseType) ConvertHelper.ParseInt(row["Type"]);
			LicenseTypeDetails licenseTypeDetails = talnerex.LicenseManager.BizLogic.Components.License.LicenseManager.Instance.GetLicenseTypeDetails(licenseType);


			if (!licenseTypeDetails.IsMaintenance)
			{
				return GetLocalizationString("IsNotMaintenance");
			}

			Guid licenseId = ConvertHelper.ParseGuid(row["ID"]);
			bool unlimited = ConvertHelper.ParseBool(row["PurchasedCountInfinite"], false);

			if (!unlimited)
			{
				int associatedLicenseCount = (int) Math.Round(
					ConvertHelper.ParseDecimal(DataLayerHelper.GetValue("SPSAssetClassLicenseBaseLicense", "SUM(ISNULL([Count], 0) * Factor)",
						$"BaseLicense = '{licenseId}'"), decimal.Zero));
				int purchasedLicenseCount = ConvertHelper.ParseInt(row["PurchasedCount"], 0);

				if (purchasedLicenseCount <= associatedLicenseCount)
				{
					return GetLocalizationString("IsAlreadyBaseLicense");
				}
			}

			// State is read from a separate query on the state class, and Rows[0] requires that
			// row to exist.
			DataTable stateData = FragmentRequestBase.SimpleLoad(
				SPSDataEngineSchemaReader.ClassGetIDFromName("SPSAssetClassLicenseState"), "State",
				$"[Expression-ObjectID] = '{licenseObjId}'");

			int state = ConvertHelper.ParseInt(stateData.Rows[0]["State"], 0);
			if (state != (int) LicenseState.Upgraded && state != (int) LicenseState.Exhausted && state != (int) LicenseState.InUse)
			{
				return GetLocalizationString("WrongState");
			}

			return string.Empty;
		}

		public void HandleEndofMaintenanceLicenseInfo(EndOfMaintenanceLicenseInfo parameters, Guid licenseObjId)
		{
			Service.EndOfMaintenanceLicense(licenseObjId, parameters);
		}

		public LicenseExtendedInfo GetLicenseEntitlementsInfo(Guid LicenseObjectId)
		{
			LicenseInventoryAnalyzeHelper licenseInventoryHelper = new LicenseInventoryAnalyzeHelper();
			return licenseInventoryHelper.GetLicenseEntitlementsInfo(LicenseObjectId);
		}

		/// <summary>
		/// Takes license object ids and returns the row IDs of other licenses that use any of them
		/// as a base. Licenses that are themselves in the input set are left out by the NOT IN
		/// clause.
		/// </summary>
		public Guid[] IsBaseLicenseFor(Guid[] licenseIds)
		{		
			DataTable licenseBaseLicenseTypes = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSAssetClassLicenseBaseLicense"),
					"T(SPSAssetClassLicense).ID as objId", $"BaseLicense.[Expression-ObjectID] in (" + String.Join(",", licenseIds.Select(c => String.Format("'{0}'", c))) + ") and [Expression-ObjectID] not in(" + String.Join(",", licenseIds.Select(c => String.Format("'{0}'", c))) + ")");

			return licenseBaseLicenseTypes.AsEnumerable().Select(license => license.Field<Guid>("objId")).ToArray();
		}

		/// <summary>
		/// String.Join over a one-element array returns that element unchanged, so the result is
		/// exactly the configured InList() text.
		/// </summary>
		public string RelevantForCompliancestatuses()
		{
			return String.Join(",",
				new[]
					{
						GlobalConfigurationProvider.Instance.AssetManagementConfiguration
							.RelevantForLicenseComplianceStatuses.
							InList()
					});
		}

		/// <summary>
		/// Returns the license pool shared by all selected licenses, or Guid.Empty when they differ
		/// or nothing matched. A null pool parses to Guid.Empty, so a mix of null and set pools
		/// also yields Guid.Empty.
		/// </summary>
		public Guid CheckLicensePoolInfo(Guid[] licenseObjIds)
		{
			DataTable licenseInfo =
				FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSAssetClassLicense"),
					"LicensePool", "[Expression-ObjectID] IN (" + String.Join(",", licenseObjIds.Select(c => String.Format("'{0}'", c))) + ")");

			if (licenseInfo.Rows.Count == 0)
			{
				return Guid.Empty;
			}

		    Guid licensePool = Valnonex.Common.ConvertHelper.ParseGuid(licenseInfo.Rows[0]["LicensePool"], Guid.Empty);
			Guid[] licensePools = licenseInfo.AsEnumerable()
				.Select(license => Valnonex.Common.ConvertHelper.ParseGuid(license["LicensePool"], Guid.Empty)).ToArray();

            return licensePools.All(c => c == licensePool) ? licensePool : Guid.Empty;
		}

		/// <summary>
		/// Reads a license's current and delayed pool assignment, validity dates and availability
		/// into a LicenseTargetUsage. Inheritance flags default to true when the pool or column is
		/// null. Dates are assigned only when the column is not DBNull, so they otherwise keep the
		/// values the constructor gave them.
		/// </summary>
		public LicenseTargetUsage GetLicenseUsage(Guid licenseObjId)
		{
			FragmentRequestBase licenseRequest = new FragmentRequestBase("SPSAssetClassLicense",
				ColumnSelectOption.Select,
				@"
					UsageValidFrom,	UsageValidUntil, 
					LicensePool, DelayedLicensePool,
					LicensePool.FullHierarchyLocation AS AllowInheritanceByLocation, 
					LicensePool.FullHierarchyOU AS AllowInheritanceByOrgUnit, 
					DelayedLicensePool.FullHierarchyLocation AS DelayedAllowInheritanceByLocation, 
					DelayedLicensePool.FullHierarchyOU AS DelayedAllowInheritanceByOrgUnit, 
					DelayedUsageValidFrom, DelayedUsageValidUntil, Availability as ReleaseStatus")
			{
				Where = $"[Expression-ObjectID] = '{licenseObjId}'",
				SuppressSecurityColumns = true,
				SuppressTypeIDHelperColumn = true
			};

			licenseRequest.Load();


			// The select table must contain a row for this object id, or Rows[0] throws.
			DataRow row = licenseRequest.DataSet.Tables[licenseRequest.SelectTableName].Rows[0];
			Guid licensePool = Valnonex.Common.ConvertHelper.ParseGuid(row["LicensePool"], Guid.Empty);
			bool allowInheritanceByLocation = Valnonex.Common.ConvertHelper.ParseBool(row["AllowInheritanceByLocation"], true);
			bool allowInheritanceByOrgUnit = Valnonex.Common.ConvertHelper.ParseBool(row["AllowInheritanceByOrgUnit"], true);

			LicenseTargetUsage data = new LicenseTargetUsage(licensePool);

			if (row["UsageValidFrom"] != DBNull.Value)
			{
				data.FromDate = (DateTime?)row["UsageValidFrom"];
			}

			if (row["UsageValidUntil"] != DBNull.Value)
			{
				data.ToDate = (DateTime?)row["UsageValidUntil"];
			}

			data.Usage.AllowInheritanceByLocation = allowInheritanceByLocation;
			data.Usage.AllowInheritanceByOrgUnit = allowInheritanceByOrgUnit;
			data.Usage.DelayedLicensePool = Valnonex.Common.ConvertHelper.ParseGuid(row["DelayedLicensePool"], Guid.Empty);
			data.Usage.DelayedAllowInheritanceByLocation = Valnonex.Common.ConvertHelper.ParseBool(row["DelayedAllowInheritanceByLocation"], true);
			data.Usage.DelayedAllowInheritanceByOrgUnit = Valnonex.Common.ConvertHelper.ParseBool(row["DelayedAllowInheritanceByOrgUnit"], true);

			if (row["DelayedUsageValidFrom"] != DBNull.Value)
			{
				data.Usage.DelayedUsageValidFrom = (DateTime?)row["DelayedUsageValidFrom"];
			}

			if (row["DelayedUsageValidUntil"] != DBNull.Value)
			{
				data.Usage.DelayedUsageValidUntil = (DateTime?)row["DelayedUsageValidUntil"];
			}

			data.Usage.Availability = (LicenseAvailabilityState)Valnonex.Common.ConvertHelper.ParseInt(row["ReleaseStatus"]);
			return data;
		}

		/// <summary>
		/// Uses the first license's current usage as the template for every listed license. The new
		/// pool and dates go into the delayed fields, and availability is set directly, before the
		/// whole set is leased through the license service. The array must not be empty.
		/// </summary>
		public void SetLicensePoolData(Guid[] licenseObjIds, LicensePoolData data)
		{
			LicenseTargetUsage licenseUsage = GetLicenseUsage(licenseObjIds[0]);

			licenseUsage.Usage.DelayedUsageValidFrom = data.ValidFrom;
			licenseUsage.Usage.DelayedUsageValidUntil = data.ValidUntil;
			licenseUsage.Usage.DelayedLicensePool = data.LicensePool;
			licenseUsage.Usage.Availability = (LicenseAvailabilityState)data.Availability;

			ProvideLicenseInfo provideLicenseInfo = new ProvideLicenseInfo { ProvideComplete = true, Usage = licenseUsage };
			Service.LeaseLicenses(licenseObjIds, provideLicenseInfo);
		}

		/// <summary>
		/// Stops at the first license that fails the tenant check. An empty array returns true.
		/// </summary>
		public bool CheckLicenseTenant(Guid[] licenseObjectIds, Guid orgUnit)
		{
			foreach (Guid id in licenseObjectIds)
			{
				if (!CheckLicenseTenant(id, orgUnit))
				{
					return false;
				}
			}

			return true;
		}

		#endregion
		/// <summary>
		/// Maps the work queue's statistic details onto MonitorStatistics by caption. Unknown
		/// captions are ignored. A null or empty QueueError leaves the default. Convert.ToInt32 and
		/// ToDecimal on a string return 0 for null and throw FormatException for non-numeric text.
		/// A missing queue service returns an all-default object.
		/// </summary>
		public MonitorStatistics GetLCMMonitorStatistics()
		{
			MonitorStatistics statistics = new MonitorStatistics();
			if (QueueStatistics == null)
			{
				return statistics;
			}

			// The property is evaluated again here, which asks the queue service for statistics a
			// second time.
			foreach (ProcessItem detailsItem in QueueStatistics.Details)
			{
				switch (detailsItem.Caption)
				{
					case "RunningItemsCount":
						statistics.RunningItemsCount = Convert.ToInt32(detailsItem.Value);
						break;
					case "CompletedItemsCount":
						statistics.CompletedItemsCount = Convert.ToInt32(detailsItem.Value);
						break;
					case "QueuedItemsCount":
						statistics.QueuedItemsCount = Convert.ToInt32(detailsItem.Value);
						break;
					case "ProcessingSpeed":
						statistics.ProcessingSpeed = Convert.ToDecimal(detailsItem.Value);
						break;
					case "QueueError":
						if (string.IsNullOrEmpty(detailsItem.Value)) break;
						statistics.QueueError = detailsItem.Value;
						break;
				}
			}
			return statistics;
		}

		/// <summary>
		/// Distributes requiredCount over the given base licenses in the order the rows are
		/// returned, where -1 means unlimited is required. A license's available rights are its
		/// purchase minus upgraded count in Released, New or Upgraded state, or in Superseded state
		/// for Update licenses, and its state AvailableCount otherwise. Example: required 5 with
		/// licenses offering 3 and 4 gives relations of 3 and 2 and an AvailableLicenseCount of 7.
		/// </summary>
		public BaseLicenseInfo GetAvailableLicenses(Guid[] licenseIds, int requiredCount, decimal factor, bool baseStillAvailable)
		{
			int availableCount = 0;
		    bool unlimited = (requiredCount == -1);
			List<BaseLicenseRelationInfo> baseLicenseRelationInfos = new List<BaseLicenseRelationInfo>();

            FragmentRequestBase licenseRequest = new FragmentRequestBase("SPSAssetClassLicense",
                ColumnSelectOption.Select,
                @"ID, 
                    PurchasedCount, 
                    PurchasedCountInfinite, 
                    Type,
					T(SPSAssetClassLicenseState).[Count] as [Count],
                    T(SPSAssetClassLicenseState).AvailableCount AS AvailableCount, 
                    T(SPSAssetClassLicenseState).CountInfinite AS CountInfinite, 
                    T(SPSAssetClassLicenseState).State AS State")
            {
                Where = DataLayerHelper.BuildInCondition("ID", licenseIds),
                SuppressSecurityColumns = true,
                SuppressTypeIDHelperColumn = true
            };

            licenseRequest.Load();
            DataTable licenseTable = licenseRequest.DataSet.Tables["SPSAssetClassLicense"]; 

			foreach (DataRow row in licenseTable.Rows)
			{
				Guid id = Valnonex.Common.ConvertHelper.ParseGuid(row["ID"]);
				LicenseState state = (LicenseState) Valnonex.Common.ConvertHelper.ParseInt(row["State"], (int) LicenseState.Released);
				LicenseType licenseType = (LicenseType) Valnonex.Common.ConvertHelper.ParseInt(row["Type"], (int) LicenseType.NoLicense);
				int availableUsageRights = 0;
				// && binds tighter than ||, so Superseded uses the purchased count only for Update
				// licenses. The other three states use it for any type.
				bool usePurchasedCount = state == LicenseState.Released || state == LicenseState.New || state == LicenseState.Upgraded || state == LicenseState.Superseded && licenseType == LicenseType.Update;
                bool unlimitedUsageRights;

				if (usePurchasedCount)
				{
					unlimitedUsageRights = Valnonex.Common.ConvertHelper.ParseBool(row["PurchasedCountInfinite"], false);
					int purchasedCount = Valnonex.Common.ConvertHelper.ParseInt(row["PurchasedCount"], 0);
					int upgradedCount = GetUpgradedLicenseCount(id);
					availableUsageRights = unlimitedUsageRights ? -1 : purchasedCount - upgradedCount;
				}
				else
				{
					unlimitedUsageRights = Valnonex.Common.ConvertHelper.ParseBool(row["CountInfinite"], false);
					availableUsageRights = unlimitedUsageRights
						? -1
						: Valnonex.Common.ConvertHelper.ParseInt(row["AvailableCount"], 0);
				}

				if (availableUsageRights != 0)
				{				
					// The first unlimited base replaces every relation gathered so far with one
					// relation carrying the full requiredCount. It sets the total to -1 and stops
					// scanning.
					if (availableUsageRights == -1)
					{
						BaseLicenseRelationInfo baseLicenseRelationInfo = new BaseLicenseRelationInfo
						{
							Id = Guid.NewGuid(),
							BaseLicenseId = Valnonex.Common.ConvertHelper.ParseGuid(row["ID"]),
							Count = requiredCount,
							BaseStillAvailable = baseStillAvailable
						};

						availableCount = -1;
						baseLicenseRelationInfos = new List<BaseLicenseRelationInfo>{ baseLicenseRelationInfo };
						break;
					}

					// The total keeps growing after requiredCount reaches 0. Only relation
					// creation stops, because of the requiredCount > 0 test.
					availableCount += availableUsageRights;

					if (unlimited || requiredCount > 0)
					{
						int countToUse;

						// For an unlimited requirement, each limited base contributes everything
						// it has. Otherwise the remaining requirement is reduced greedily.
						// Example: remaining 5 against 3 uses 3 and leaves 2.
						if (unlimited)
						{
							countToUse = availableUsageRights;
						}
						else if (requiredCount > availableUsageRights)
						{
							countToUse = availableUsageRights;
							requiredCount = requiredCount - availableUsageRights;
						}
						else
						{
							countToUse = requiredCount;
							requiredCount = 0;
						}

						BaseLicenseRelationInfo baseLicenseRelationInfo = new BaseLicenseRelationInfo
						{
							Id = Guid.NewGuid(),
							BaseLicenseId = Valnonex.Common.ConvertHelper.ParseGuid(row["ID"]),
							Count = countToUse,
							Factor = factor
						};

						baseLicenseRelationInfos.Add(baseLicenseRelationInfo);
					}
				}
			}

			return new BaseLicenseInfo
			{
				AvailableLicenseCount = availableCount,
				BaseLicenseRelations = baseLicenseRelationInfos.ToArray(),
				LicenseAssociations = CheckLicenseAssociations(licenseIds)
			};
		}

		/// <summary>
		/// Adds one base relation fragment per entry to the license object. OrderedCount starts
		/// equal to Count. Changes are captured right after the fragments are added and before the
		/// optional copy of restrictions. Update then writes the object, and ApplyChanges receives
		/// the captured set. The method returns true unless an exception is thrown.
		/// </summary>
		public bool AddBaseLicenses(BaseLicenseRelationInfo[] licenseInfo, Guid licenseObjId,bool copyRestrictionsAndReservations,bool allowUpgradeToUnlimited)
		{
			SPSObject licenseObject =
				ObjectRequest.GetSPSObject(DataLayerHelper.SPSAssetTypeLicenseId, licenseObjId);

			foreach (BaseLicenseRelationInfo info in licenseInfo)
			{
				DataRow licenseRelation = licenseObject.CreateFragment("SPSAssetClassLicenseBaseLicense");

				licenseRelation["BaseLicense"] = info.BaseLicenseId;
				licenseRelation["Count"] = info.Count;
				licenseRelation["Factor"] = info.Factor;				
				licenseRelation["BaseLicenseAvailable"] = info.BaseStillAvailable;
			    licenseRelation["AllowUpgradeToUnlimited"] = allowUpgradeToUnlimited;
                licenseRelation["OrderedCount"] = info.Count;
				licenseObject.AddFragment("SPSAssetClassLicenseBaseLicense", licenseRelation);
			}

			ObjectChanges changes = DataLayerHelper.DetectSPSObjectChanges(licenseObject);
			changes.ObjectID = licenseObjId;

			if (copyRestrictionsAndReservations)
			{
				CopyBaseLicenseAssociations(licenseObject, licenseInfo);
			}

			licenseObject.Update();
			Service.ApplyChanges(changes, true);

			return true;
		}
		//Information über die Queue
		private ProcessStatistics QueueStatistics
		{
			// Returns null when no queue service is available. Any failure while resolving or
			// querying is rethrown wrapped in PandoraException.
			get
			{
				try
				{
					if (QueueService != null)
						return QueueService.GetStatistics();
				}
				catch (Exception e)
				{
					throw new PandoraException(e);
				}
				return null;
			}
		}

		/// <summary>
		/// Resolution failures from the container are wrapped in PandoraException as well.
		/// </summary>
		private static IObjectStateWorkQueueService QueueService
		{
			get
			{
				try
				{
					return ContainerFactory.Resolver.Get<IObjectStateWorkQueueService>();
				}
				catch (Exception e)
				{
					throw new PandoraException(e);
				}
			}
		}

		/// <summary>
		/// Chooses the aggregate from countColumnName. "1" counts demand rows. Any other integer
		/// returns 0 without querying. A non-numeric name sums that column. Examples: "1" gives
		/// Count(base.*), "3" gives 0, and "Quantity" gives SUM(Quantity). The StringBuilder
		/// supplies the WHERE clause.
		/// </summary>
		private int GetDemandCount(System.Text.StringBuilder sb, string countColumnName)
		{
			int demandCount = 0;
			string demandCountQueryPattern = "";

			int userCount;
			bool ucInt = int.TryParse(countColumnName, out userCount);
			if (ucInt)
			{
				bool uc1 = userCount == 1;
				if (uc1)
				{
					demandCountQueryPattern = "Count(base.*) as sumCount";
				}
				else
				{
					// insert default value 0
					demandCount = 0;
				}
			}
			else
			{
				demandCountQueryPattern = "SUM({0}) AS sumCount";
			}

			bool hasQueryPattern = !string.IsNullOrEmpty(demandCountQueryPattern);
			if (hasQueryPattern)
			{
				FragmentRequestBase licenseDemandsCountRequest = new FragmentRequestBase(SPSDataEngineSchemaReader.ClassGetIDFromName("LCMLicenseDemandClassBase"),
								ColumnSelectOption.Select, string.Format(demandCountQueryPattern, countColumnName));
				licenseDemandsCountRequest.AllowDistinct = true;
				licenseDemandsCountRequest.SuppressSecurityColumns = true;
				licenseDemandsCountRequest.SuppressTypeIDHelperColumn = true;
				licenseDemandsCountRequest.Where = sb.ToString();
				licenseDemandsCountRequest.Load();
				// A null aggregate result parses to 0.
				demandCount = ConvertHelper.ParseInt(licenseDemandsCountRequest.DataSet.Tables[0].Rows[0]["sumCount"], 0);
			}

			return demandCount;
		}

		/// <summary>
		/// Builds the demand filter for one license and one demand state. It combines the device
		/// restriction check, a software match (directly or through LicensesValidFrom), an equal
		/// license model and the state. It adds location, OU and cost center scope conditions when
		/// they are set. With inheritance enabled, location and OU match the whole recursive
		/// subtree instead of the exact value.
		/// </summary>
		private System.Text.StringBuilder GetDemandsExpressionByState(LicenseInfo info, LicenseDemandState state)
		{
			System.Text.StringBuilder fs = new System.Text.StringBuilder();
			// A demand passes when the license has no device restrictions at all, or when the
			// demand's Target is one of the devices the license is restricted to.
			fs.AppendFormat(@"(NOT EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r1, r1.id, r1.RestrictedOnDevices = '{0}')) 
                OR EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r, r.id, r.RestrictedOnDevices = '{0}' 
                AND r.Licenses = base.Target)) ) AND ", info.Id);
			fs.AppendFormat("(Software = '{0}' OR Software.LicensesValidFrom.ID = '{0}')", info.Software);
			fs.AppendFormat(" AND LicenseModel = '{0}'", info.LicenseModel);
			fs.AppendFormat(" AND T(LCMLicenseDemandClassState).State = {0}", (int) state);

			bool locationValid = info.Location != Guid.Empty;
			if (locationValid)
			{
				bool allowInheritanceByLocation = info.AllowInheritanceByLocation;
				if (allowInheritanceByLocation)
				{
					fs.AppendFormat(
						" AND T(SPSCommonClassBase).Location IN SUBQUERY(SPSLocationClassBase AS baseLoc, baseLoc.ID, baseLoc.=T(SPSCommonClassBase)[=Recursive(Location).=ID = '{0}' AND [TypeID] = '5d8bc342-8e64-485f-b066-d4885b38fd15'])",info.Location);
				}
				else
				{
					fs.AppendFormat(" AND T(SPSCommonClassBase).Location = '{0}'", info.Location);
				}
			}

			bool ouValid = info.OU != Guid.Empty;
			if (ouValid)
			{
				// Starting with "1 = 0" lets every alternative be appended with OR. A demand
				// matches if its target is the OU itself or its assigned OU is in scope.
				fs.Append(" AND ( 1 = 0");
				fs.AppendFormat(" OR (Target.UsedInTypeSPSOrgUnitType IS NOT NULL AND Target.T(SPSOrgUnitClassBase).ID = '{0}')", info.OU);

				bool allowInheritanceByOU = info.AllowInheritanceByOu;
				if (allowInheritanceByOU)
				{
					fs.AppendFormat(
						" OR T(SPSCommonClassBase).OU IN SUBQUERY(SPSOrgUnitClassBase AS baseOU, baseOU.ID,  baseOU.=T(SPSCommonClassBase)[=Recursive(OU).=ID = '{0}' AND [TypeID] = '616bc344-e2b4-408a-bf24-c2f7bda72745'])", info.OU);
				}
				else
				{
					fs.AppendFormat(" OR T(SPSCommonClassBase).OU = '{0}'", info.OU);
				}

				fs.Append(")");
			}

			// No cost center condition is added when the license has the global cost center. For
			// that reason, an empty cost center still produces an equality condition on
			// Guid.Empty.
			bool costCenterValid = info.CostCenter != GlobalCostCenterID;
			if (costCenterValid)
			{
				fs.AppendFormat(" AND T(SPSCommonClassBase).CostCenter = '{0}'", info.CostCenter);
			}

			return fs;
		}

		/// <summary>
		/// Mirror of the matching filter for New demands with the same software and model. The
		/// scope part is an OR of negated location, OU and cost center conditions. When no scope
		/// value is set, the group stays "( 1 = 0 )" and matches nothing.
		/// </summary>
		private System.Text.StringBuilder GetDemandsWithMismatchingScopeExpression(LicenseInfo info)
		{
			System.Text.StringBuilder fs = new System.Text.StringBuilder();

			fs.AppendFormat(@"(NOT EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r1, r1.id, r1.RestrictedOnDevices = '{0}')) 
								OR EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r, r.id,
									r.RestrictedOnDevices = '{0}' AND r.Licenses = base.Target)) ) AND ", info.Id);
			fs.AppendFormat("(Software = '{0}' OR Software.LicensesValidFrom.ID = '{0}')", info.Software);
			fs.AppendFormat(" AND LicenseModel = '{0}'", info.LicenseModel);
			fs.AppendFormat(" AND T(LCMLicenseDemandClassState).State = {0}", (int) LicenseDemandState.New);
			fs.Append(" AND ( 1 = 0 ");

			bool locationValid = info.Location != Guid.Empty;
			if (locationValid)
			{
				bool allowInheritanceByLocation = info.AllowInheritanceByLocation;
				if (allowInheritanceByLocation)
				{
					fs.AppendFormat(
						" OR  T(SPSCommonClassBase).Location NOT IN SUBQUERY(SPSLocationClassBase AS baseLoc, baseLoc.ID, baseLoc.=T(SPSCommonClassBase)[=Recursive(Location).=ID = '{0}' AND [TypeID] = '5d8bc342-8e64-485f-b066-d4885b38fd15'])",
						info.Location);
				}
				else
				{
					fs.AppendFormat(" OR T(SPSCommonClassBase).Location <> '{0}'", info.Location);
				}
			}

			bool ouValid = info.OU != Guid.Empty;
			if (ouValid)
			{
				fs.Append(" OR ( 1 = 0");
				fs.AppendFormat(" OR (Target.UsedInTypeSPSOrgUnitType IS NOT NULL AND Target.T(SPSOrgUnitClassBase).ID <> '{0}')", info.OU);

				bool allowInheritanceByOU = info.AllowInheritanceByOu;
				if (allowInheritanceByOU)
				{
					fs.AppendFormat(
						" OR T(SPSCommonClassBase).OU NOT IN SUBQUERY(SPSOrgUnitClassBase AS baseOU, baseOU.ID,  baseOU.=T(SPSCommonClassBase)[=Recursive(OU).=ID = '{0}' AND [TypeID] = '616bc344-e2b4-408a-bf24-c2f7bda72745'])", info.OU);
				}
				else
				{
					fs.AppendFormat(" OR T(SPSCommonClassBase).OU <> '{0}'", info.OU);
				}

				fs.Append(")");
			}

			bool costCenterValid = info.CostCenter != GlobalCostCenterID;
			if (costCenterValid)
			{
				fs.AppendFormat(" OR T(SPSCommonClassBase).CostCenter <> '{0}'", info.CostCenter);
			}

			fs.Append(")");

			return fs;
		}

		/// <summary>
		/// Same scope filter as GetDemandsExpressionByState for New demands, but it selects demands
		/// whose license model differs from the license's model.
		/// </summary>
		private System.Text.StringBuilder GetDemandsWithMismatchingLicenseModelExpression(LicenseInfo info)
		{
			System.Text.StringBuilder fs = new System.Text.StringBuilder();

			fs.AppendFormat(@"(NOT EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r1, r1.id, r1.RestrictedOnDevices = '{0}')) 
								OR EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r, r.id,
									r.RestrictedOnDevices = '{0}' AND r.Licenses = base.Target)) ) AND ", info.Id);
			fs.AppendFormat("(Software = '{0}' OR Software.LicensesValidFrom.ID = '{0}')", info.Software);
			fs.AppendFormat(" AND LicenseModel <> '{0}'", info.LicenseModel);
			fs.AppendFormat(" AND T(LCMLicenseDemandClassState).State = {0}", (int) LicenseDemandState.New);

			bool locationValid = info.Location != Guid.Empty;
			if (locationValid)
			{
				bool allowInheritanceByLocation = info.AllowInheritanceByLocation;
				if (allowInheritanceByLocation)
				{
					fs.AppendFormat(
						" AND T(SPSCommonClassBase).Location IN SUBQUERY(SPSLocationClassBase AS baseLoc, baseLoc.ID, baseLoc.=T(SPSCommonClassBase)[=Recursive(Location).=ID = '{0}' AND [TypeID] = '5d8bc342-8e64-485f-b066-d4885b38fd15'])",info.Location);
				}
				else
				{
					fs.AppendFormat(" AND T(SPSCommonClassBase).Location = '{0}'", info.Location);
				}
			}

			bool ouValid = info.OU != Guid.Empty;
			if (ouValid)
			{
				fs.Append(" AND ( 1 = 0");
				fs.AppendFormat(" OR (Target.UsedInTypeSPSOrgUnitType IS NOT NULL AND Target.T(SPSOrgUnitClassBase).ID = '{0}')", info.OU);

				bool allowInheritanceByOU = info.AllowInheritanceByOu;
				if (allowInheritanceByOU)
				{
					fs.AppendFormat(
						" OR T(SPSCommonClassBase).OU IN SUBQUERY(SPSOrgUnitClassBase AS baseOU, baseOU.ID,  baseOU.=T(SPSCommonClassBase)[=Recursive(OU).=ID = '{0}' AND [TypeID] = '616bc344-e2b4-408a-bf24-c2f7bda72745'])", info.OU);
				}
				else
				{
					fs.AppendFormat(" OR T(SPSCommonClassBase).OU = '{0}'", info.OU);
				}

				fs.Append(")");
			}

			bool costCenterValid = info.CostCenter != GlobalCostCenterID;

			if (costCenterValid)
			{
				fs.AppendFormat(" AND T(SPSCommonClassBase).CostCenter = '{0}'", info.CostCenter);
			}

			return fs;
		}

		/// <summary>
		/// Loads the license's usage scope into a LicenseInfo. It uses the UsageLocation,
		/// UsageCostCenter and UsageOrgUnit columns, not the common-class OU, Location and
		/// CostCenter that GetLicenseInfo reads. Inheritance flags default to false here, while
		/// GetLicenseUsage defaults them to true. The license must exist.
		/// </summary>
		private LicenseInfo GetSelectedLicenseInfo(Guid licenseObjectID)
		{
			DataTable licenseData = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSAssetClassLicense"),
					@"ID, Type, Software, LicenseModel, UsageLocation, UsageCostCenter, UsageOrgUnit,
                            AllowInheritanceByLocation, AllowInheritanceByOrgUnit, 
				            Software.Manufacturer as  SoftwareManufacturer, Software.Name as SoftwareName, Software.Version as SoftwareVersion,  
							Software.T(SPSCommonClassBase).OU as TenantId,
                            T(SPSAssetClassLicenseState).CountInfinite as CountInfinite, T(SPSAssetClassLicenseState).[Count] as [Count], T(SPSAssetClassLicenseState).FreeCount as FreeCount, PurchasedCountInfinite, PurchasedCount, Availability,
							case when EXISTS(SUBQUERY(SPSAssetClassLicenseExclusiveUsage as r, r.id, r.[Expression-ObjectID] = base.[Expression-ObjectID])) then 1 else 0 end as ExclusiveUsage,
							case when EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r1, r1.id, r1.RestrictedOnDevices = base.id)) then 1 else 0 end as RestrictedOnDevices",
					$"[Expression-ObjectID] = '{licenseObjectID}'");

			DataRow row = licenseData.Rows[0];
			LicenseInfo currentInfo = new LicenseInfo
			{
				Id = Valnonex.Common.ConvertHelper.ParseGuid(row["Id"]),
				ObjectId = licenseObjectID,
				Software = Valnonex.Common.ConvertHelper.ParseGuid(row["Software"], Guid.Empty),
				LicenseModel = Valnonex.Common.ConvertHelper.ParseGuid(row["LicenseModel"], Guid.Empty),
				Location = Valnonex.Common.ConvertHelper.ParseGuid(row["UsageLocation"], Guid.Empty),
				CostCenter = Valnonex.Common.ConvertHelper.ParseGuid(row["UsageCostCenter"], Guid.Empty),
				OU = Valnonex.Common.ConvertHelper.ParseGuid(row["UsageOrgUnit"], Guid.Empty),
				AllowInheritanceByLocation = Valnonex.Common.ConvertHelper.ParseBool(row["AllowInheritanceByLocation"], false),
				AllowInheritanceByOu = Valnonex.Common.ConvertHelper.ParseBool(row["AllowInheritanceByOrgUnit"], false)
			};

			return currentInfo;
		}

		/// <summary>
		/// A license with no software passes. Otherwise a non-global orgUnit is first mapped to its
		/// tenant OU. The license's software must then equal the tenant-specific software derived
		/// from its global software. Example: if the tenant's copy resolves to a different software
		/// object than the license's, the check fails.
		/// </summary>
		private bool CheckLicenseTenant(Guid licenseObjectId, Guid orgUnit)
		{
			Guid softwareObjectId;
			// Only the software lookup runs inside the SpsBizLogicSecurityContext scope. The
			// service calls below run after it is disposed.
			using (new SpsBizLogicSecurityContext())
			{
				softwareObjectId = Valnonex.Common.ConvertHelper.ParseGuid(ObjectReader.GetValue("SPSAssetTypeLicense", licenseObjectId, "RelatedSPSAssetClassLicense.Software"),Guid.Empty);
			}
			if (softwareObjectId != Guid.Empty)
			{
				if (orgUnit != DataLayerHelper.GlobalOrgUnitID)
				{
					orgUnit = Service.GetTenantOrganizationalUnit(orgUnit);
				}


				Guid globalSoftware = SoftwareService.GetGlobalSoftware(softwareObjectId);
				Guid tenantSoftware = SoftwareService.GetTenantSoftware(globalSoftware, orgUnit);

				return softwareObjectId == tenantSoftware;
			}
			return true;
		}

		/// <summary>
		/// Merges the selected base licenses' exclusive usages and device restrictions into the
		/// upgrade license object. For each target, the higher count wins. For example, an existing
		/// target at 2 with a base at 5 is raised to 5. Targets only the bases have are added with
		/// AssignedCount 0. Restricted devices not already referenced are added. The object itself
		/// is not saved here.
		/// </summary>
		private void CopyBaseLicenseAssociations(SPSObject licenseObject, BaseLicenseRelationInfo[] licenseInfo)
		{
			List<Guid> baseLicenses = licenseInfo.Select(li => li.BaseLicenseId).ToList();

			// The exclusive usage table is loaded first if needed, so the existing targets read
			// below are complete.
			if (!licenseObject.IsClassTableLoaded("SPSAssetClassLicenseExclusiveUsage"))
			{
				new ObjectRequest(licenseObject, new[] { "SPSAssetClassLicenseExclusiveUsage" }).Load();
			}

			Dictionary<Guid, int> targets = new Dictionary<Guid, int>();
			ArrayList existingLicenceRestrictions = licenseObject.Related["SPSAssetClassLicense", "RestrictedOnDevices"].GetRef();

			foreach (DataRow eu in licenseObject.ClassTable["SPSAssetClassLicenseExclusiveUsage"].Rows)
			{
				Guid target = Valnonex.Common.ConvertHelper.ParseGuid(eu["ValidForTarget"], Guid.Empty);

				// Deleted rows are ignored. If a target appears more than once, the first row's
				// count is used.
				if (eu.RowState != DataRowState.Deleted && !targets.ContainsKey(target))
				{
					targets.Add(target, Valnonex.Common.ConvertHelper.ParseInt(eu["Count"], 0));
				}
			}

			string exclusiveUsageQuery = $@"SELECT    eu.ValidForTarget AS ValidForTarget, 
                                eu.Count AS [Count] 
                        FROM    SPSAssetClassLicenseExclusiveUsage eu 
                        JOIN    SPSAssetClassLicense l ON eu.[Expression-ObjectID] = l.[Expression-ObjectID] 
                       WHERE    {DataLayerHelper.BuildInCondition("l.[ID]", baseLicenses)}";

			DataTable exclusiveUsageData = DataLayerHelper.ExecuteComand(exclusiveUsageQuery);

			string restrictionsQuery =$@"SELECT    Licenses AS LicenseID
                        FROM    [SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] 
                       WHERE    {DataLayerHelper.BuildInCondition("RestrictedOnDevices", baseLicenses)}";

			DataTable restrictionsData = DataLayerHelper.ExecuteComand(restrictionsQuery);

			foreach (DataRow row in exclusiveUsageData.Rows)
			{
				Guid target = Valnonex.Common.ConvertHelper.ParseGuid(row["ValidForTarget"], Guid.Empty);

				// Rows without a target are skipped.
				if (target == Guid.Empty)
				{
					continue;
				}

				int currentBaseCount = Valnonex.Common.ConvertHelper.ParseInt(row["Count"], 0);

				if (targets.ContainsKey(target))
				{
					if (currentBaseCount > targets[target])
					{
						targets[target] = currentBaseCount;
						// The matching local row is found with a DataTable filter on
						// ValidForTarget. If none is found, only the dictionary value changes.
						DataRow targetRow =
							(licenseObject.ClassTable["SPSAssetClassLicenseExclusiveUsage"].Select(
								$"ValidForTarget = '{target}'").FirstOrDefault());
						if (targetRow != null)
						{
							targetRow["Count"] = currentBaseCount;
						}
					}
				}
				else
				{
					DataRow exclusiveUsage =
						licenseObject.CreateFragment("SPSAssetClassLicenseExclusiveUsage");

					exclusiveUsage["ValidForTarget"] = target;
					exclusiveUsage["Count"] = currentBaseCount;
					exclusiveUsage["AssignedCount"] = 0;
					licenseObject.AddFragment("SPSAssetClassLicenseExclusiveUsage", exclusiveUsage);

					// Recording the new target ensures that a later base row for the same target
					// updates this new row instead of adding a second one.
					targets.Add(target, currentBaseCount);
				}
			}

			foreach (DataRow row in restrictionsData.Rows)
			{
				Guid license = Valnonex.Common.ConvertHelper.ParseGuid(row["LicenseID"], Guid.Empty);

				if (license == Guid.Empty)
				{
					continue;
				}

				if (!existingLicenceRestrictions.Contains(license))
				{
					licenseObject.Related["SPSAssetClassLicense", "RestrictedOnDevices"].AddRef(license);
					// The local list is kept in step with the added reference, so a device listed
					// by two bases is added only once.
					existingLicenceRestrictions.Add(license);
				}
			}
		}

		/// <summary>
		/// Returns true when any of the given licenses has an exclusive usage row or a device
		/// restriction. GetAvailableLicenses reports this as LicenseAssociations.
		/// </summary>
		private bool CheckLicenseAssociations(Guid[] licenseIDs)
		{
			string exclusiveUsageQuery = $@"SELECT    eu.Count AS [Count] 
                        FROM    SPSAssetClassLicenseExclusiveUsage eu 
                        JOIN    SPSAssetClassLicense l ON eu.[Expression-ObjectID] = l.[Expression-ObjectID] 
                       WHERE    {DataLayerHelper.BuildInCondition("l.[ID]", licenseIDs)}";

			string restrictionsQuery = $@"SELECT    Licenses AS LicenseID
                        FROM    [SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] 
                       WHERE    {DataLayerHelper.BuildInCondition("RestrictedOnDevices", licenseIDs)}";

			DataTable exclusiveUsageData = DataLayerHelper.ExecuteComand(exclusiveUsageQuery);
			DataTable restrictionsData = DataLayerHelper.ExecuteComand(restrictionsQuery);

			return exclusiveUsageData.Rows.Count > 0 || restrictionsData.Rows.Count > 0;
		}
	}
}
