/*
 * Holds lookup values loaded from database rows. GetValues loads a table by name, creates a
 * derived instance for each row with its parameterless constructor, and fills it through
 * AssignData. Identity rests on the Guid ID, which drives equality, hashing and the operators,
 * while Sorting drives ordering.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Valnonex.CUSTUtility.Core
{
  public abstract class DbEnumeration : IEnumerationBase, IComparable
  {
    #region Properties
    public bool Obsolete { get; protected set; }

    public Guid ID { get; protected set; }

    public int Sorting { get; protected set; }

    public string Name => Strings.CoalesceW(_name, ID.ToString());

    public string DisplayName => Strings.CoalesceW(_displayName, _name, ID.ToString());

    /// <summary>
    /// For a stored name of "Over Due-Date", spaces become underscores and hyphens are dropped,
    /// giving "Over_DueDate".
    /// </summary>
    public string CodeName => Strings.CoalesceW(_name, ID.ToString()).Replace(' ', '_').Replace("-", "");
    #endregion

    #region Opertors 
    public static bool operator ==(DbEnumeration enum1, DbEnumeration enum2)
    {
      // Only IDs are compared, not runtime types, so two derived types sharing an ID are == even
      // though Equals returns false. Two nulls are equal; one null is not.
      return object.Equals(enum1?.ID, enum2?.ID);
    }

    public static bool operator !=(DbEnumeration enum1, DbEnumeration enum2)
    {
      return !object.Equals(enum1?.ID, enum2?.ID);
    }
    #endregion

    #region Overrides
    public override string ToString()
    {
      return Name;
    }
    #endregion

    #region Constructors
    protected DbEnumeration() { }
    #endregion

    #region Methods
    /// <summary>
    /// Overrides that read extra columns should call this so the shared columns are still set.
    /// </summary>
    protected virtual void AssignData(DataRow dataRow)
    {
      ID = dataRow.GetGuid("ID");
      Sorting = dataRow.GetInteger("Sorting");
      _name = dataRow.GetString("Name");
      _displayName = dataRow.GetString("DisplayName");
      Obsolete = dataRow.GetBool("Obsolete");
    }


    protected static List<T> GetValues<T>(string className, bool reload = false) where T : DbEnumeration, new()
    {
      List<T> list = new List<T>();

      var DataTable = DataLayerUtils.LoadTable(className, null, 30);
      // When Ok is false, the returned list is empty.
      if (DataTable.Ok)
      {
        foreach (DataRow row in DataTable.Data.Rows)
        {
          T enumValue = new T();
          enumValue.AssignData(row);
          list.Add(enumValue);
        }
      }
      return list;
    }

    public int CompareTo(object obj)
    {
      // Any other argument, null included, compares as 0.
      if (obj is DbEnumeration enumeration) return Sorting.CompareTo(enumeration.Sorting); else return 0;
    }

    public override bool Equals(object obj)
    {
      if (obj is DbEnumeration enumeration)
      {
        bool bTypeEqual = GetType() == obj.GetType();
        bool bIdEqual = this.ID.Equals(enumeration.ID);

        return bTypeEqual && bIdEqual;

      }
      return false;
    }

    public override int GetHashCode()
    {
      // Only ID is hashed, which stays consistent with Equals because equal objects share an ID.
      return ID.GetHashCode();
    }
    #endregion

    #region Data
    protected string _name;
    protected string _displayName;
    #endregion
  }

}
