namespace Valnonex.Pandora.BizLogic.Search
{
  using System;
  using System.Collections.Generic;

  using Valnonex.Pandora.Contracts;
  using Valnonex.Pandora.Contracts.Search;
  using Valnonex.Resources;

  /// <summary>
  /// Substitutes ODataWeb operations the user should be able to execute.
  /// </summary>
  public class ODataWebOperationSubstitution : IODataWebOperationSubstitution
  {
    #region Constants

    /// <summary>
    /// Mapping from operation ids to substitution methods.
    /// </summary>
    private static readonly Dictionary<Guid, Func<string, SubstituteData>> SupportedOperationIds =
      new Dictionary<Guid, Func<string, SubstituteData>>
      {
        { new Guid("5978f211-d596-e611-0d9c-8c89a56499ca"), SubstituteGetCatalogServicesOperation },
        { new Guid("d758398f-dbe6-c01c-cbe6-08d62dd35316"), SubstituteGetKbOperation },
        { new Guid("05303503-8535-e711-2f9c-8c89a56499ca"), SubstituteGetSspOrdersOperation },
        { new Guid("bbc68af2-383a-e711-309c-8c89a56499ca"), SubstituteGetServiceBookingsOperation }
      };

    #endregion

    #region Public members

    /// <inheritdoc />
    public SubstituteData Get(Guid operationId, string typeName)
    {
      // Unknown operation ids yield null, which leaves the operation without a substitution.
      if (!SupportedOperationIds.TryGetValue(operationId, out var substitution))
      {
        return null;
      }

      return substitution(typeName);
    }

    /// <inheritdoc />
    public bool WasConstructedBy(SubstituteData instance)
    {
      // Every substitution built here sets ObjectIdColumn through CreateBaseSubstitution, so a
      // non-empty value marks an instance from this class; null is treated as not constructed.
      return !string.IsNullOrEmpty(instance?.ObjectIdColumn);
    }

    #endregion

    #region Non-public members

    /// <summary>
    /// Shared columns for all substitutions; each method adds its own title, table, search columns
    /// and filter on a fresh instance.
    /// </summary>
    private static SubstituteData CreateBaseSubstitution()
    {
      return new SubstituteData
      {
        ObjectIdColumn = "[Expression-ObjectId]",
        StatusColumn = "T(SPSCommonClassBase).State",
        TimeStampColumn = "TimeStamp",
        DateSortColumn = "TimeStamp",
        TitleSortColumn = "Title"
      };
    }

    /// <summary>
    /// Creates a substitution for SSP services and service bundles.
    /// </summary>
    private static SubstituteData SubstituteGetCatalogServicesOperation(string typeName)
    {
      // Only the listed catalog types get a substitution; any other type name returns null.
      switch (typeName)
      {
        case "SPSArticleTypeGroup":
        case "SPSArticleTypeService":
        case "SVCServiceTypeBundle":
        case "SVCServiceTypeConfigGroup":

          var substitution = CreateBaseSubstitution();
          // SearchColumns reuses this expression, so changing the title also changes what is
          // searched.
          substitution.TitleColumn = "ArticleId + ' - ' + IsNull(SSPName, Name)";
          substitution.DescriptionColumn = "IsNull(SspDescription, Description)";
          substitution.ImageColumn = "SspImagePath";
          substitution.Table = "SPSArticleClassBase";
          substitution.SearchColumns = new[] { "Name", substitution.TitleColumn, "SspDescription", "Description", "Tags" };

          // The type name is embedded in the column name, so it must match a UsedInType column;
          // only the four cases above can reach here.
          substitution.FilterExpression = $"(UsedInType{typeName} is not null) and " +

            // catalogitem status 'active (not superseded) or decommissioned'
            "(T(SPSCommonClassBase).State in (1011, 1012) and "+

            // the catalogitem is visible on SSP, visible = 1, no parent item
            // the catalogitem is in one of the user portfolios
            "RelatedCatalogItems[Visible = 1 and Parent is null " +
            "and T(SPSPortfolioClassBase)[" +
            // filtering portfolios if the current user is authorized to access these
            "ID in (SubQuery(SPSPortfolioClassBase as portfolio, portfolio.ID, portfolio.T(SPSCommonClassBase).State = 1001 " +
            //check state "Active"
            "and(portfolio.ID in SubQuery(SPSPortfolioClassBase as p, p.ID, p.IsUnrestricted = 1) " +
            // check IsUnrestricted
            "or portfolio.ID in SubQuery(SPSPortfolioClassBase as p, p.ID, p.AuthorizedLocations[Manager = CurrentUserId() or SubManager = CurrentUserId() or ID in SubQuery(SPSUserClassBase as u, u.T(SPSCommonClassBase).Location, u.ID = CurrentUserId())]) " +
            //check location, current user belongs to the authorized location
            "or portfolio.ID in SubQuery(SPSPortfolioClassBase as p, p.ID, p.AuthorizedRoles[T(SPSSecurityClassRole).Members.ID = CurrentUserId()]) " +
            //check roles, current user or his roleat least belongs to one of the authorized roles
            "or portfolio.ID in SubQuery(SPSPortfolioClassBase as p, p.ID, p.AuthorizedUsers.ID = CurrentUserId()) " +
            //check the users, current user belongs to the authorized users
            "or portfolio.ID in SubQuery(SPSPortfolioClassBase as p, p.ID, p.AuthorizedOrgUnits[Manager = CurrentUserId() or SubManager = CurrentUserId() or ID in SubQuery(SPSUserClassBase as u, u.T(SPSCommonClassBase).OU, u.ID = CurrentUserId())]))" +
            //check org unit, current user belongs to the authorized org unit
            " and(portfolio.T(SpsPortfolioClassBase).Currency IS NOT NULL and portfolio.T(SpsPortfolioClassBase).Currency.IsActive = 1)" +
            // portfolio must have an active currency
            "))]])";//closing brackets
          // The filter's brackets close over several lines and end in the final literal; adding a
          // clause means keeping that nesting balanced.
          return substitution;
      }

      return null;
    }

    /// <summary>
    /// Creates a substitution for KB articles.
    /// </summary>
    private static SubstituteData SubstituteGetKbOperation(string typeName)
    {
      switch (typeName)
      {
        case "SVMKBArticleType":

          var substitution = CreateBaseSubstitution();
          // IsNull keeps the title non-null when either the article id or the subject is missing;
          // the ': ' separator drops out with a null subject.
          substitution.TitleColumn = "IsNull(ArticleID, '') + IsNull(': ' + Subject, '')";
          substitution.RatingColumn = "T(SPSRatingSummaryClassBase).Average";

          substitution.Table = "SVMKbArticleClassBase";
          substitution.SearchColumns = new[] { substitution.TitleColumn, "SolutionText" };

          // The last clause keeps only articles that no other article names as Parent, so
          // superseded versions are left out.
          substitution.FilterExpression = $"(UsedInType{typeName} is not null) and " +
                                          // article status active, visible in the ssp, public readable for relevant users
                                          // only the latest version of an article spreads in the search results
                                          "(T(SPSCommonClassBase).State = 144 and VisibleInSSP = 1 and " +
                                          "(Restricted is null or Restricted = 0 or Users.ID = CurrentUserId() or " +
                                          "exists(SubQuery(SPSUserClassBase As U, U.ID, U.ID = CurrentUserId() and (U.T(SPSCommonClassBase).OU.ID = base.OrgUnits.ID or U.MemberOf.ID = base.Roles.ID)))) "+
                                          "and not exists(SubQuery(SvmKbArticleClassBase as oldVersion, oldVersion.ID, base.ID = oldVersion.Parent)))";
          return substitution;
      }

      return null;
    }

    /// <summary>
    /// Creates a substitution for SSP orders.
    /// </summary>
    private static SubstituteData SubstituteGetSspOrdersOperation(string typeName)
    {
      switch (typeName)
      {
        case "SPSSelfServiceOrderItemType":

          var substitution = CreateBaseSubstitution();
          substitution.TitleColumn = "TicketNumber + ' - ' + Type.DisplayString";
          substitution.Description1Column = "SubmittedDate";
          substitution.Description2Column = "IsNull(RequestFor.FirstName + ' ', '') + RequestFor.LastName";
          // Orders and bookings share the same description template resource.
          substitution.DescriptionTemplate = GRM.GetString(typeof(SearchService), "OrderDescriptionTemplate");

          substitution.Table = "SPSSelfServiceOrderItemClassBase";
          substitution.SearchColumns = new[] { substitution.TitleColumn };

          // Only orders where the current user is requestor or request-for are returned.
          substitution.FilterExpression = $"(UsedInType{typeName} is not null) and " +

                                          // show orders for which the user is requestor or requestFor
                                          "(Requestor = CurrentUserId() OR RequestFor = CurrentUserId())";
          return substitution;
      }

      return null;
    }

    /// <summary>
    /// Creates a substitution for service bookings.
    /// </summary>
    private static SubstituteData SubstituteGetServiceBookingsOperation(string typeName)
    {
      switch (typeName)
      {
        case "SVCServiceBookingType":

          var substitution = CreateBaseSubstitution();
          substitution.TitleColumn = "BookingID + ' - ' + OrderType.DisplayString + ' - ' + ServiceName";
          substitution.Description1Column = "CreatedDate";
          substitution.Description2Column = "IsNull(Consumer.FirstName + ' ', '') + Consumer.LastName";
          substitution.DescriptionTemplate = GRM.GetString(typeof(SearchService), "OrderDescriptionTemplate");

          substitution.Table = "SVCServiceBookingClassBase";
          substitution.SearchColumns = new[] { substitution.TitleColumn };

          // Only top-level bookings of type 10 consumed by the current user, not provisioned
          // beyond status 1 and not uninstalled, are returned.
          substitution.FilterExpression = $"(UsedInType{typeName} is not null) and " +

                                          // show service bookings for which the service is active, visible for the reequestor
                                          // booking is not the child of another booking
                                          // requestor is the currentuser without any action has been done on the order
                                          "(ParentBooking is null and Consumer = CurrentUserId() " +
                                          "and OrderType = 10 and (ProvisioningStatus is null or ProvisioningStatus = 1) "+
                                          "and (Uninstalled is null or Uninstalled = 0) "+
                                          #region hidden services check for Bookings
                                          // hidden will no be shown in the search result in spite of catalogitems' visibility settings
                                          //hidden services check for the root services

                                          "and not exists(SubQuery(SPSArticleGroupClassArticle as articleGroup, articleGroup.id, "+
                                          "articleGroup.Article = base.Service.ID and base.ParentBooking.Service = articleGroup.T(SPSArticleClassBase).ID "+
                                          "and articleGroup.Hidden = 1)) " +

                                          //[AssignedIsVisibleToUser], nested child bookings will be shown regarding of visibility settings.
                                          "and (Service.AssignedIsVisible = 1 or Consumer<> CurrentUserId()) "+

                                          //hide root child services

                                          "and not exists(SubQuery(SPSArticleGroupClassArticle as articleGroup, articleGroup.id, " +
                                          "articleGroup.Article = base.Service.ID and articleGroup.Hidden = 1 and base.ParentBooking.Service = articleGroup.T(SPSArticleClassBase).ID)))" ;

                                          #endregion
          return substitution;
      }

      return null;
    }

    #endregion
  }
}
