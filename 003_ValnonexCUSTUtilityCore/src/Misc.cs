/*
 * Supplies helper types for a settings editor and for schema handling. The theme classes carry
 * border, logo and font settings and are shown with PropertySorter, which orders their properties
 * by PropertyOrderAttribute. SchemaFileKindSorting gives each schema file kind a rank, and
 * SchemaNamePrefixExtensions groups name prefixes and keeps a lazily built, case-insensitive table
 * of prefix descriptions. SignificantVersions hands out fixed Version values. SortedListList and
 * SortedListHash are sorted lists whose Add appends several values under one key.
 */
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace Valnonex.CUSTUtility.Core
{
    [Serializable]
    [TypeConverter(typeof(PropertySorter))]
    [DefaultProperty("Color")]
    public class PortalThemeBorderBox : PortalThemeBorder, ICopyable<PortalThemeBorderBox>
    {
        /// <summary>
        /// Each side starts null and is built on first read by its getter, so the sides stay
        /// independent of the base Width.
        /// </summary>
        private PortalThemeBorder _leftBorder, _topBorder, _rightBorder, _bottomBorder;

        public PortalThemeBorderBox()
        {
        }

        public PortalThemeBorderBox(int width, Color color)
            : base(width, color)
        {
        }

        /// <summary>
        /// Defaults to true; the setter below only acts when true is assigned.
        /// </summary>
        private bool _common = true;

        [Browsable(true)]
        [DisplayName("Common")]
        [PropertyOrder(25)]
        public bool Common
        {
            get { return _common; }
            set
            {
                _common = value;
                // Assigning true replaces all four sides with zero-width borders in the current
                // Color; assigning false leaves the sides as they are.
                if (value)
                {
                    Left = new PortalThemeBorder(0, Color);
                    Top = new PortalThemeBorder(0, Color);
                    Right = new PortalThemeBorder(0, Color);
                    Bottom = new PortalThemeBorder(0, Color);
                }
            }
        }

        [Browsable(true)]
        [DisplayName("Left Border")]
        [PropertyOrder(30)]
        public PortalThemeBorder Left
        {
            // A missing side is created on first read with width 0 and the Color of that moment;
            // later Color changes do not reach it, and assigning null makes the next read create a
            // fresh one.
            get { return _leftBorder ?? (_leftBorder = new PortalThemeBorder(0, Color)); }
            set { _leftBorder = value; }
        }

        [Browsable(true)]
        [DisplayName("Top Border")]
        [PropertyOrder(40)]
        public PortalThemeBorder Top
        {
            get { return _topBorder ?? (_topBorder = new PortalThemeBorder(0, Color)); }
            set { _topBorder = value; }
        }

        [Browsable(true)]
        [DisplayName("Right Border")]
        [PropertyOrder(50)]
        public PortalThemeBorder Right
        {
            get { return _rightBorder ?? (_rightBorder = new PortalThemeBorder(0, Color)); }
            set { _rightBorder = value; }
        }

        [Browsable(true)]
        [DisplayName("Bottom Border")]
        [PropertyOrder(60)]
        public PortalThemeBorder Bottom
        {
            get { return _bottomBorder ?? (_bottomBorder = new PortalThemeBorder(0, Color)); }
            set { _bottomBorder = value; }
        }

        public PortalThemeBorderBox Copy()
        {
            // Each side is copied through its getter, so missing sides are created first. Common
            // is assigned last, and when it is true its setter rebuilds all four sides, so the
            // copied sides are kept only when Common is false.
            return new PortalThemeBorderBox(Width, Color)
            {
                Left = Left.Copy(),
                Top = Top.Copy(),
                Right = Right.Copy(),
                Bottom = Bottom.Copy(),
                Common = Common
            };
        }

        public object Clone()
        {
            // Delegates to Copy and returns the result as object.
            return Copy();
        }

        /// <summary>
        /// A width of 2 gives "2px " followed by the color text; a width of zero or less gives
        /// "---".
        /// </summary>
        public override string ToString() => Width > 0 ? Width + "px " + Color.ToNum(true) : "---";
    }

    [Serializable]
    [TypeConverter(typeof(PropertySorter))]
    [DefaultProperty("UseLogo")]
    public class PortalThemeLogo
    {
        [PropertyOrder(1900)]
        [DisplayName("Use Custom Logo")]
        public bool UseLogo { get; set; }

        [PropertyOrder(1910)]
        [DisplayName("Custom Logo")]
        public string Logo => Path.GetFileName(LogoPath);


        [PropertyOrder(1920)]
        [DisplayName("Custom Logo needs alignment")]
        public bool AlignLogo { get; set; }


        [PropertyOrder(1930)]
        [DisplayName("Custom Logo Path")]
        [Browsable(false)]
        public string LogoPath { get; set; }

        /// <summary>
        /// With UseLogo and AlignLogo set and LogoPath "C:\img\a.png" this yields "aligned a.png";
        /// when UseLogo is false it yields "---".
        /// </summary>
        public override string ToString() => UseLogo ? (AlignLogo ? "aligned " : "") + Logo : "---";
    }

    [Serializable]
    [TypeConverter(typeof(PropertySorter))]
    [DefaultProperty("CustomFont")]
    public class PortalThemeCustomFont
    {
        [PropertyOrder(2000)]
        [DisplayName("Use Custom Font")]
        public bool UseCustomFont { get; set; }

        /// <summary>
        /// The default font is Segoe UI at 12 in pixel units.
        /// </summary>
        private Font _font = new Font("Segoe UI", 12, GraphicsUnit.Pixel);

        [PropertyOrder(2010)]
        [DisplayName("Custom Font")]
        public Font CustomFont { get { return _font; } set { _font = value; } }

        /// <summary>
        /// For the default font this yields "Segoe UI 12Pixel", because no space is put between the
        /// size and the unit name.
        /// </summary>
        public override string ToString() => UseCustomFont ? CustomFont.Name + " " + CustomFont.Size + CustomFont.Unit : "---";
    }

    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Context is fixed at construction, while Max and Current may be updated on the same
        /// instance.
        /// </summary>
        public string Context { get; private set; }
        public int Max { get; set; }
        public int Current { get; set; }
        public ProgressEventArgs(string context, int max, int current)
        {
            Context = context;
            Max = max;
            Current = current;
        }
    }

    /// <summary>
    /// Common Class supporting Property Sorting
    /// </summary>
    public class PropertySorter : ExpandableObjectConverter
    {
        #region Overriden Methods
        /// <summary>
        /// Method Overrided from Type Descriptor
        /// </summary>
        /// <param name="context">object</param>
        /// <returns>Boolean Value</returns>
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            // Returning true lets the grid expand the object and ask GetProperties for its child
            // properties.
            return true;
        }
        /// <summary>
        /// Method Overrided from Type Descriptor
        /// </summary>
        /// <param name="context">object</param>
        /// <param name="value">object</param>
        /// <param name="attributes">Attribute Array</param>
        /// <returns>Proerty Descriptor</returns>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(value, attributes);
            ArrayList orderedProperties = new ArrayList();
            foreach (PropertyDescriptor pd in pdc)
            {
                // Properties without a PropertyOrderAttribute get order 0 below.
                Attribute attribute = pd.Attributes[typeof(PropertyOrderAttribute)];
                if (attribute != null)
                {
                    PropertyOrderAttribute poa = (PropertyOrderAttribute)attribute;
                    orderedProperties.Add(new PropertyOrderPair(pd.Name, poa.Order));
                }
                else
                {
                    orderedProperties.Add(new PropertyOrderPair(pd.Name, 0));
                }
            }
            // Sorting relies on the comparison implemented by PropertyOrderPair.
            orderedProperties.Sort();
            ArrayList propertyNames = new ArrayList();
            foreach (PropertyOrderPair pop in orderedProperties)
            {
                propertyNames.Add(pop.Name);
            }
            // PropertyDescriptorCollection.Sort puts the named properties first in the order
            // given; since every property name is in the array, the result follows the sorted
            // list.
            return pdc.Sort((string[])propertyNames.ToArray(typeof(string)));
        }
        #endregion
    }

    /// <summary>
    /// Attribute for order property
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyOrderAttribute : Attribute
    {
        private int _order;
        /// <summary>
        /// Constructor For Property Order Attribute
        /// </summary>
        /// <param name="order">order</param>
        public PropertyOrderAttribute(int order)
        {
            _order = order;
        }
        /// <summary>
        /// Order Property
        /// </summary>
        public int Order
        {
            get { return _order; }
        }
    }

    public class SchemaFileKindSorting
    {
        /// <summary>
        /// The list is ordered by the enum keys themselves, while each stored int is the rank. The
        /// field is public and static, so a change made anywhere affects every caller. Reading a
        /// kind that is not listed through the indexer throws KeyNotFoundException.
        /// </summary>
        public static SortedList<SchemaFileKind, int> Value = new SortedList<SchemaFileKind, int>()
        {
            {SchemaFileKind.None, 0},
            {SchemaFileKind.Pre, 1},
            {SchemaFileKind.Tab, 2},
            {SchemaFileKind.Sql, 3},
            {SchemaFileKind.Group, 4},
            {SchemaFileKind.Pickup, 5},
            {SchemaFileKind.Class, 6},
            {SchemaFileKind.Relation, 7},
            {SchemaFileKind.Type, 8},
            {SchemaFileKind.Dat, 9},
            {SchemaFileKind.Cid, 10},
            {SchemaFileKind.Cis, 11},
            {SchemaFileKind.Localization, 12},
            {SchemaFileKind.Del, 13},
            {SchemaFileKind.Bin, 14},
            {SchemaFileKind.Update, 15},
            {SchemaFileKind.Post, 16},
            {SchemaFileKind.Merge, 17}
        };
    }


    public static class SchemaNamePrefixExtensions
    {
        /// <summary>
        /// This is a singleton dictionary which is used as cache
        /// </summary>
        private static SortedList<string, string> _prefixes;

        public static bool Marketplace(this SchemaNamePrefix prefix)
        {
            return prefix.In(
                SchemaNamePrefix.CustMpl,
                SchemaNamePrefix.CustRENVILIO,
                SchemaNamePrefix.Cust
                );
        }

        public static bool Mpl2Sasm(this SchemaNamePrefix prefix)
        {
            return prefix.In(
                SchemaNamePrefix.PlTo,
                SchemaNamePrefix.PlCv
                );
        }

        /// <summary>
        /// Always returns false, whatever prefix is passed.
        /// </summary>
        public static bool Uncertain(this SchemaNamePrefix prefix)
        {
            return false;
        }

        public static SortedList<string, string> Prefixes
        {
            get
            {
                if (_prefixes == null)
                {
                    // Keys compare with OrdinalIgnoreCase, so "cust" and "CUST" are the same key,
                    // and sorting puts "CUST" before "CUSTM42".
                    _prefixes = new SortedList<string, string>(StringComparer.OrdinalIgnoreCase)
                    {
                        {"ASM", "Asset Management"},
                        {"CR", "Compliance Rule"},
                        {"CTM", "Contract Management"},
                        {"EMP", "Empirum"},
                        {"GDIE", "Data Import"},
                        {"LCM", "License Management"},
                        {"LIS", "License Intelligence Service"},
                        {"PLBE", "Platform Business Engine"},
                        {"PLBA", "PlBa"},
                        {"PLRE", "PlRe"},
                        {"PLSC", "PlSc"},
                        {"PLWE", "Platform Workflow Engine"},
                        {"PLSL", "Platform Service Layer"},
                        {"PLST", "PlSt"},
                        {"PLTO", "Platform Transport Operations"},
                        {"PLCV", "Platform Convenience"},
                        {"SCCM", "Microsoft SCCM Integration"},
                        {"SLM", "Software License Management"},
                        {"SPS", "Software Provisioning System"},
                        {"SVC", "Svc"},
                        {"SVM", "Service Management"},
                        {"GDI", "Data Import"},
                        {"CUSTM42PSO", "Valnonex Professional Services"},
                        {"CUSTM42", "Valnonex General Infrastructure"},
                        {"CUST", "Marketplace General Infrastructure"},
                        {"UD_", "Customer-specific Integrations"},
                        {"MPL", "Marketplace"},
                        {"PDR", "Valnonex UUX Infrastructure"},
                        {"U4UQA", "Valnonex internal Quality Assessment"},
                        {"BasicSchema", "Valnonex Internal Schema Infrastructure"},
                        {"ACA", "SkyTap Integration"},
                        {"CHC", "Valnonex Channel Support"},
                        {"CLIFF_", "Valnonex Professional Services"},
                        {"DWP", "Valnonex Workspace Platform"},
                        {"ITSM", "Valnonex ITSM Platform"},
                        {"PSO", "Valnonex Professional Services"},
                        {"SAL", "Sales Administration"},
                        {"U4U", "Valnonex Internal Infrastructure"}
                    };
                }

                // Runs on every read. Each enum member whose upper-cased name is not yet a key is
                // added with its description, while entries already present keep their text.
                foreach (SchemaNamePrefix prefix in Enum.GetValues(typeof(SchemaNamePrefix)))
                {
                    string key = prefix.ToString().ToUpperInvariant();
                    if (!_prefixes.ContainsKey(key))
                        _prefixes[key] = prefix.ToString(EnumStringChoice.Description);
                }

                return _prefixes;
            }
        }
    }

    public static class SignificantVersions
    {
        public static Version Version40
        {
            // Each property builds a new Version on every read, so callers cannot change a shared
            // value.
            get { return new Version(4, 0); }
        }
        public static Version Version51
        {
            get { return new Version(5, 1); }
        }
        public static Version Version53
        {
            get { return new Version(5, 3); }
        }
        public static Version Version60
        {
            get { return new Version(6, 0); }
        }
        public static Version Version70
        {
            get { return new Version(7, 0); }
        }
        public static Version Version72
        {
            get { return new Version(7, 2); }
        }
        public static Version Version80
        {
            get { return new Version(8, 0); }
        }
        public static Version Version81
        {
            get { return new Version(8, 1); }
        }
        public static Version Version812
        {
            // Version81 has no build part, and Version treats that as lower than any set build, so
            // Version81 compares below Version812.
            get { return new Version(8, 1, 2); }
        }
        public static Version Version815
        {
            get { return new Version(8, 1, 5); }
        }
        public static Version Version816
        {
            get { return new Version(8, 1, 6); }
        }
        public static Version Version817
        {
            get { return new Version(8, 1, 7); }
        }
        public static Version Version90
        {
            get { return new Version(9, 0); }
        }
    }

    /// <summary>
    /// A SortedList where the values area lists
    /// </summary>
    /// <typeparam name="T1">Your index type</typeparam>
    /// <typeparam name="T2">The type your lists should contain</typeparam>
    public class SortedListList<T1, T2> : SortedList<T1, List<T2>>
    {
        public SortedListList()
        {
        }
        public SortedListList(IComparer<T1> comparer) : base(comparer)
        {
        }
        public void Add(T1 index, params T2[] values)
        {
            List<T2> list;
            // A key whose stored list is null is handled like a missing key and gets a new list.
            if (TryGetValue(index, out list) && list != null)
                list.AddRange(values);
            else
                base[index] = values.ToList();
        }
    }

    /// <summary>
    /// A SortedList where the values are HashSets
    /// </summary>
    /// <typeparam name="T1">Your index type</typeparam>
    /// <typeparam name="T2">The type your lists should contain</typeparam>
    public class SortedListHash<T1, T2> : SortedList<T1, HashSet<T2>>
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, so new sets then use the default
        /// equality comparer for T2.
        /// </summary>
        private IEqualityComparer<T2> _hashComparer;

        public SortedListHash()
        {
        }
        public SortedListHash(IComparer<T1> indexComparer, IEqualityComparer<T2> hashComparer) : base(indexComparer)
        {
            _hashComparer = hashComparer;
        }
        public void Add(T1 index, params T2[] values)
        {
            HashSet<T2> hashSet;
            // As in SortedListList, a key holding a null set is treated as missing.
            if (TryGetValue(index, out hashSet) && hashSet != null)
                hashSet.AddRange(values);
            else
            {
                // Only sets created here get _hashComparer. Duplicates collapse, so adding 1, 1
                // and 2 under a new key stores {1, 2}.
                hashSet = new HashSet<T2>(_hashComparer);
                hashSet.AddRange(values);
                base[index] = hashSet;
            }
        }
    }

}
