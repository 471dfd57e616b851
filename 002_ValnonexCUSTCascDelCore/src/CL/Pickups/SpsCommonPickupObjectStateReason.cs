namespace Valnonex.CUSTCascDel.Core.CL.Pickups
{
  /// <summary>
  /// Each member's value is the numeric reason code the platform stores, so a stored value is cast
  /// to this enum as it stands. Changing a number breaks the match with existing records, so
  /// members must never be renumbered.
  /// </summary>
  public enum SpsCommonPickupObjectStateReason
  {
    /// <summary>
    /// Zero is the default for the enum, so an uninitialised field or a missing value reads as
    /// NotSet_0.
    /// </summary>
    NotSet_0 = 0,
    /// <summary>
    /// Codes fall in blocks by hundreds (100s, 200s, 300s, 400s, 10000s). The same word can appear
    /// in several blocks, as in Assigned_103, Assigned_215 and Assigned_304, so the numeric suffix,
    /// not the word, tells members apart.
    /// </summary>
    ConsolidatedDuplicate_100 = 100, // 0x00000064
    Ignored_101 = 101, // 0x00000065
    ToDisregardInactiveConsumer_102 = 102, // 0x00000066
    Assigned_103 = 103, // 0x00000067
    Denied_104 = 104, // 0x00000068
    Approved_105 = 105, // 0x00000069
    QualificationReset_106 = 106, // 0x0000006A
    LicenseDeleted_107 = 107, // 0x0000006B
    New_108 = 108, // 0x0000006C
    Consolidated_109 = 109, // 0x0000006D
    AutomaticallyApproved_110 = 110, // 0x0000006E
    Validated_111 = 111, // 0x0000006F
    IgnoredLicenseRequirementHasBeenReset_112 = 112, // 0x00000070
    ReconsolidationRequired_113 = 113, // 0x00000071
    Unassigned_114 = 114, // 0x00000072
    ToDisregardSuite_115 = 115, // 0x00000073
    Deleted_116 = 116, // 0x00000074
    NotValid_117 = 117, // 0x00000075
    NotQualified_118 = 118, // 0x00000076
    PartlyAssigned_119 = 119, // 0x00000077
    NotAssigned_120 = 120, // 0x00000078
    ConsolidatedSecondCopy_121 = 121, // 0x00000079
    ConsolidatedVirtualInstance_122 = 122, // 0x0000007A
    ConsolidatedNotRelevant_123 = 123, // 0x0000007B
    ConsolidatedHostingOnly_124 = 124, // 0x0000007C
    /// <summary>
    /// No members are defined for 202 to 205. A stored code with no member still casts without
    /// error but shows as a bare number, and Enum.IsDefined returns false for it.
    /// </summary>
    New_201 = 201, // 0x000000C9
    EntitlementofLicenseRequirementsWithdrawn_206 = 206, // 0x000000CE
    CheckedOut_207 = 207, // 0x000000CF
    CheckedIn_208 = 208, // 0x000000D0
    Leased_209 = 209, // 0x000000D1
    Transferred_210 = 210, // 0x000000D2
    Deleted_211 = 211, // 0x000000D3
    Validated_212 = 212, // 0x000000D4
    BaseLicensesRemoved_213 = 213, // 0x000000D5
    NotValid_214 = 214, // 0x000000D6
    Assigned_215 = 215, // 0x000000D7
    BaseLicenseRevalidated_216 = 216, // 0x000000D8
    NotAssigned_217 = 217, // 0x000000D9
    NotReleased_218 = 218, // 0x000000DA
    Expired_219 = 219, // 0x000000DB
    Unknown_301 = 301, // 0x0000012D
    Unwanted_302 = 302, // 0x0000012E
    Irrelevant_303 = 303, // 0x0000012F
    Assigned_304 = 304, // 0x00000130
    New_305 = 305, // 0x00000131
    Reset_306 = 306, // 0x00000132
    NoAutoAssignment_307 = 307, // 0x00000133
    ExpirationDateReached_401 = 401, // 0x00000191
    Solved_402 = 402, // 0x00000192
    Workaround_403 = 403, // 0x00000193
    Rejected_404 = 404, // 0x00000194
    NotReproducible_405 = 405, // 0x00000195
    Duplicate_406 = 406, // 0x00000196
    Other_407 = 407, // 0x00000197
    DirectlySolved_408 = 408, // 0x00000198
    Obsolete_409 = 409, // 0x00000199
    RFCCreated_410 = 410, // 0x0000019A
    Retracted_411 = 411, // 0x0000019B
    Aborted_412 = 412, // 0x0000019C
    /// <summary>
    /// This block jumps from 412 to 420; values in between have no member.
    /// </summary>
    KnownError_420 = 420, // 0x000001A4
    WaitingforCustomer_421 = 421, // 0x000001A5
    WaitingForSupplier_422 = 422, // 0x000001A6
    Other_423 = 423, // 0x000001A7
    WaitingforParentTicket_424 = 424, // 0x000001A8
    /// <summary>
    /// The approval reasons start at 10000, far from the other blocks. The enum is int-based, so
    /// these values fit without overflow.
    /// </summary>
    Approved_10000 = 10000, // 0x00002710
    Canceled_10001 = 10001, // 0x00002711
    Rejected_10002 = 10002, // 0x00002712
    Obsolete_10003 = 10003, // 0x00002713
    PartiallyApproved_10004 = 10004, // 0x00002714
  }
}
