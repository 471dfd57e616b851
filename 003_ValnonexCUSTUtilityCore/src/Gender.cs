/*
 * Models a gender choice with a numeric value, captions keyed by an int, an optional display
 * position and a hidden flag. Defaults loads the choices once from the SPSUserPickupGender class,
 * falls back to three built-in entries when no rows come back, fills in missing positions and
 * caches the result keyed by value. The nested Comparer orders entries by position, then by value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using talnerex.SPS.DataLayer;

namespace Valnonex.CUSTUtility.Core
{
    public class Gender
    {
        public int Value;
        public SortedList<int, string> Caption = new SortedList<int, string>();

        public int? Position;
        public bool Hidden;

        public Gender()
        {
        }


        public Gender(int value,string caption,bool hidden=false,int? position=null)
        {
            Value = value;
            Caption[9] = caption;
            Hidden = hidden;
            Position = position;
        }

        /// <summary>
        /// Cache behind Defaults, keyed and sorted by Value; it stays null until the first read and
        /// is then reused on every later read.
        /// </summary>
        private static List _defaults;

        public static Gender[] Defaults
        {
            get
            {
                if (_defaults == null)
                {
                    var data = FragmentRequestBase.SimpleLoad(
                        SPSDataEngineSchemaReader.ClassGetIDFromName("SPSUserPickupGender"), 
                        "Value,DisplayString,Position,Hidden","");
                    var gender = new List<Gender>();
                    foreach (DataRow row in data.Rows)
                    {
                        var entry = new Gender
                        {
                            Caption = {[9] = row.GetString("DisplayString", "[not set]")},
                            Hidden = row.GetBool("Hidden"),
                            Position = row.GetNInteger("Position"),
                            Value = row.GetInteger("Value"),
                        };
                        gender.Add(entry);
                    }

                    // With no stored rows, three entries are used: a hidden value 0 with no
                    // caption, 1 Male and 2 Female, added through the List<Gender> Add extension.
                    if (gender.Count==0)
                    {
                        gender = new List<Gender>
                        {
                            {0,null,true},
                            {1,"Male"},
                            {2,"Female"},
                        };
                    }

                    // When no entry has a position, each takes its Value, so values 0, 1, 2 get
                    // positions 0, 1, 2.
                    if (gender.All(a=>!a.Position.HasValue))
                    {
                        foreach (var entry in gender) entry.Position = entry.Value;
                    }

                    // Otherwise entries without a position are numbered after the highest given
                    // one, in list order: positions 5, null, 2, null become 5, 6, 2, 7.
                    if (gender.Any(a=>!a.Position.HasValue))
                    {
                        var n = 0;
                        foreach (var entry in gender)
                            if (entry.Position.HasValue && entry.Position > n)
                                n = entry.Position.Value;
                        foreach (var entry in gender)
                            if (!entry.Position.HasValue)
                                entry.Position = ++n;
                    }

                    // ToDictionary throws if two entries share a Value.
                    _defaults = new List(gender.ToDictionary(a => a.Value, b => b));
                }

                // The array is ordered by Value, not Position, so callers sort with
                // Comparer.Instance for display order; the Gender objects in it are the cached
                // ones.
                return _defaults.Values.ToArray();
            }
        }

        public class List:SortedList<int,Gender>
        {
            public List()
            {}

            public List(IDictionary<int,Gender> values):base(values){}

            public void Add(int value, string caption,bool hidden=false, int? position = null)
            {
                this[value] = new Gender(value,caption,hidden,position);
            }
        }

        public class Comparer : IComparer<Gender>
        {
            public static Comparer Instance { get; } = new Comparer();

            /// <summary>
            /// Nullable.Compare puts a null Position first and equal positions fall back to Value,
            /// so positions null, 3, 3 with values 4, 2, 1 order as 4, 1, 2.
            /// </summary>
            public int Compare(Gender x, Gender y)
            {
                var p = Nullable.Compare(x.Position, y.Position);
                if (p == 0) p = x.Value.CompareTo(y.Value);

                return p;
            }
        }
    }
}
