namespace Valnonex.CUSTCascDel.Core.CL.Pickups
{
  /// <summary>
  /// Each member's value is the numeric status code the platform stores. Names repeat across
  /// ranges, such as Active_10, Active_502 and Active_2001, so any comparison must use the exact
  /// member, or its number, for the object type in question.
  /// </summary>
  public enum SpsCommonPickupObjectStatus
  {
    /// <summary>
    /// Zero is the enum default, so an unset status reads as NotDefined_0. NotDefined_624,
    /// NotDefined_1010 and NotDefined_2020 are separate codes and are not equal to it.
    /// </summary>
    NotDefined_0 = 0,
    Active_10 = 10, // 0x0000000A
    Inactive_20 = 20, // 0x00000014
    New_100 = 100, // 0x00000064
    Valid_101 = 101, // 0x00000065
    Confirmationmissing_102 = 102, // 0x00000066
    LicenseRequired_103 = 103, // 0x00000067
    Licensed_104 = 104, // 0x00000068
    Rejected_105 = 105, // 0x00000069
    Consolidated_106 = 106, // 0x0000006A
    New_110 = 110, // 0x0000006E
    Unused_111 = 111, // 0x0000006F
    Used_112 = 112, // 0x00000070
    Canceled_113 = 113, // 0x00000071
    Invalid_114 = 114, // 0x00000072
    NotReleased_115 = 115, // 0x00000073
    Expired_116 = 116, // 0x00000074
    Unclassified_130 = 130, // 0x00000082
    Assigned_131 = 131, // 0x00000083
    Ignored_132 = 132, // 0x00000084
    New_140 = 140, // 0x0000008C
    Rough_141 = 141, // 0x0000008D
    Draft_142 = 142, // 0x0000008E
    InReview_143 = 143, // 0x0000008F
    Final_144 = 144, // 0x00000090
    Expired_145 = 145, // 0x00000091
    Evaluation_161 = 161, // 0x000000A1
    PilotPhase_162 = 162, // 0x000000A2
    Operation_163 = 163, // 0x000000A3
    Standard_164 = 164, // 0x000000A4
    Undesirable_165 = 165, // 0x000000A5
    Displacement_166 = 166, // 0x000000A6
    New_200 = 200, // 0x000000C8
    Assigned_201 = 201, // 0x000000C9
    InProgress_202 = 202, // 0x000000CA
    OnHold_203 = 203, // 0x000000CB
    Closed_204 = 204, // 0x000000CC
    Approved_210 = 210, // 0x000000D2
    Denied_211 = 211, // 0x000000D3
    Implemented_212 = 212, // 0x000000D4
    New_213 = 213, // 0x000000D5
    Planned_214 = 214, // 0x000000D6
    Validated_215 = 215, // 0x000000D7
    Unknown_500 = 500, // 0x000001F4
    InPreparation_501 = 501, // 0x000001F5
    Active_502 = 502, // 0x000001F6
    Inactive_503 = 503, // 0x000001F7
    Pending_600 = 600, // 0x00000258
    Closed_601 = 601, // 0x00000259
    Approved_610 = 610, // 0x00000262
    Draft_611 = 611, // 0x00000263
    Declined_612 = 612, // 0x00000264
    Final_613 = 613, // 0x00000265
    Active_620 = 620, // 0x0000026C
    Announced_621 = 621, // 0x0000026D
    Blocked_622 = 622, // 0x0000026E
    Discontinued_623 = 623, // 0x0000026F
    NotDefined_624 = 624, // 0x00000270
    /// <summary>
    /// No member has the value 631, so a stored 631 does not match any name.
    /// </summary>
    Active_630 = 630, // 0x00000276
    Inactive_632 = 632, // 0x00000278
    Active_640 = 640, // 0x00000280
    Inactive_641 = 641, // 0x00000281
    Draft_650 = 650, // 0x0000028A
    ContentReviewed_651 = 651, // 0x0000028B
    Submitted_652 = 652, // 0x0000028C
    Approved_653 = 653, // 0x0000028D
    LegallyReviewed_654 = 654, // 0x0000028E
    Signed_655 = 655, // 0x0000028F
    Rejected_656 = 656, // 0x00000290
    Postponed_657 = 657, // 0x00000291
    Canceled_658 = 658, // 0x00000292
    Litigated_659 = 659, // 0x00000293
    Reversed_660 = 660, // 0x00000294
    Pending_665 = 665, // 0x00000299
    Active_666 = 666, // 0x0000029A
    Expired_667 = 667, // 0x0000029B
    Inactive_670 = 670, // 0x0000029E
    Pending_671 = 671, // 0x0000029F
    Active_672 = 672, // 0x000002A0
    Expired_673 = 673, // 0x000002A1
    Canceled_674 = 674, // 0x000002A2
    Litigated_675 = 675, // 0x000002A3
    Reversed_676 = 676, // 0x000002A4
    Active_680 = 680, // 0x000002A8
    Inactive_681 = 681, // 0x000002A9
    Active_690 = 690, // 0x000002B2
    Inactive_691 = 691, // 0x000002B3
    /// <summary>
    /// In this block the codes step by two, from 700 to 722; odd values in between have no member.
    /// </summary>
    Unknown_700 = 700, // 0x000002BC
    Available_702 = 702, // 0x000002BE
    Reserved_704 = 704, // 0x000002C0
    Enroute_706 = 706, // 0x000002C2
    Defective_708 = 708, // 0x000002C4
    Active_710 = 710, // 0x000002C6
    Discharged_712 = 712, // 0x000002C8
    Outbound_714 = 714, // 0x000002CA
    Inbound_716 = 716, // 0x000002CC
    Disposed_718 = 718, // 0x000002CE
    Scrapped_720 = 720, // 0x000002D0
    Missing_722 = 722, // 0x000002D2
    /// <summary>
    /// Codes from 1000 up form their own ranges, and the gaps between them, such as 1025 to 1029,
    /// have no members.
    /// </summary>
    InPreparation_1000 = 1000, // 0x000003E8
    Released_1001 = 1001, // 0x000003E9
    Blocked_1002 = 1002, // 0x000003EA
    Quitted_1003 = 1003, // 0x000003EB
    NotDefined_1010 = 1010, // 0x000003F2
    Announced_1011 = 1011, // 0x000003F3
    Active_1012 = 1012, // 0x000003F4
    Discontinued_1013 = 1013, // 0x000003F5
    Blocked_1014 = 1014, // 0x000003F6
    Requested_1020 = 1020, // 0x000003FC
    Allocated_1021 = 1021, // 0x000003FD
    RemovalRequested_1022 = 1022, // 0x000003FE
    ErrorDuringAllocation_1023 = 1023, // 0x000003FF
    ErrorDuringRemoval_1024 = 1024, // 0x00000400
    Active_1030 = 1030, // 0x00000406
    Inactive_1031 = 1031, // 0x00000407
    Pending_1040 = 1040, // 0x00000410
    Approved_1042 = 1042, // 0x00000412
    Declined_1043 = 1043, // 0x00000413
    Provisioned_1045 = 1045, // 0x00000415
    ProvisioningFailed_1046 = 1046, // 0x00000416
    Withdrawn_1048 = 1048, // 0x00000418
    Fulfilled_1049 = 1049, // 0x00000419
    AcceptanceDenied_1051 = 1051, // 0x0000041B
    Canceled_1052 = 1052, // 0x0000041C
    UninstallationRequested_1060 = 1060, // 0x00000424
    UninstallationApproved_1061 = 1061, // 0x00000425
    Active_1100 = 1100, // 0x0000044C
    Inactive_1101 = 1101, // 0x0000044D
    Active_1150 = 1150, // 0x0000047E
    InPreparation_1151 = 1151, // 0x0000047F
    Expired_1152 = 1152, // 0x00000480
    /// <summary>
    /// In this range, Deleted_2004, Deleted_2013, Deleted_2026 and Deleted_2081 are separate codes.
    /// A check for a deleted status has to list each one that applies, because one of them does not
    /// imply the others.
    /// </summary>
    Requested_2000 = 2000, // 0x000007D0
    Active_2001 = 2001, // 0x000007D1
    Inactive_2002 = 2002, // 0x000007D2
    Locked_2003 = 2003, // 0x000007D3
    Deleted_2004 = 2004, // 0x000007D4
    Created_2010 = 2010, // 0x000007DA
    Inactive_2011 = 2011, // 0x000007DB
    Active_2012 = 2012, // 0x000007DC
    Deleted_2013 = 2013, // 0x000007DD
    NotDefined_2020 = 2020, // 0x000007E4
    InPreparation_2021 = 2021, // 0x000007E5
    ReadyForActivation_2022 = 2022, // 0x000007E6
    Active_2023 = 2023, // 0x000007E7
    Inactive_2024 = 2024, // 0x000007E8
    ToBeDeleted_2025 = 2025, // 0x000007E9
    Deleted_2026 = 2026, // 0x000007EA
    /// <summary>
    /// Codes 2030 to 2041 split into predefined, derived, enabled and disabled variants. Each is
    /// its own value, not a combination of bit flags.
    /// </summary>
    Predefined_2030 = 2030, // 0x000007EE
    Derived_2031 = 2031, // 0x000007EF
    EnabledCustom_2035 = 2035, // 0x000007F3
    DisabledCustom_2036 = 2036, // 0x000007F4
    DisabledSystem_2037 = 2037, // 0x000007F5
    EnabledSystem_2038 = 2038, // 0x000007F6
    DisabledSystemByCustom_2039 = 2039, // 0x000007F7
    EnabledDerivedCustom_2040 = 2040, // 0x000007F8
    DisabledDerivedCustom_2041 = 2041, // 0x000007F9
    Active_2050 = 2050, // 0x00000802
    Inactive_2051 = 2051, // 0x00000803
    Inactive_2071 = 2071, // 0x00000817
    Evaluated_2072 = 2072, // 0x00000818
    Active_2073 = 2073, // 0x00000819
    Displaced_2074 = 2074, // 0x0000081A
    Active_2080 = 2080, // 0x00000820
    Deleted_2081 = 2081, // 0x00000821
    NotLicensed_2090 = 2090, // 0x0000082A
    /// <summary>
    /// Success_3001 and Failure_3002 are ordinary values, not a numeric result code where 0 means
    /// success.
    /// </summary>
    Success_3001 = 3001, // 0x00000BB9
    Failure_3002 = 3002, // 0x00000BBA
    /// <summary>
    /// The highest code is 8201; every value stays well inside the int range used by the enum.
    /// </summary>
    Active_8201 = 8201, // 0x00002009
    Inactive_8202 = 8202, // 0x0000200A
  }
}
