/*
 * Provides a fixed, in-memory periodic table of 120 element records, each holding identity, table
 * position and optional physical data. The static KnownElements property builds the table the
 * first time it is read. A collection initializer feeds each brace row to the nested List's
 * twelve-argument Add, which wraps the values in a ChemicalElement and appends it to the
 * underlying generic list. The finished list is copied into an array and cached in a static field,
 * so later reads skip construction and return that same array. Instances cannot be created outside
 * this assembly, and all their properties are get-only once the constructor sets them.
 */
namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Record for one element whose properties are all get-only. A null in any nullable property
    /// means the table supplies no value for that element, as with fermium (100), whose row gives
    /// only period and electronegativity.
    /// </summary>
    public class ChemicalElement
    {
        /// <summary>
        /// Cache for the built table. It stays null until the first read of KnownElements assigns
        /// it; later reads find it non-null and reuse it instead of rebuilding the rows.
        /// </summary>
        static ChemicalElement[] _knownElements;

        #region Public static properties

        /// <summary>
        /// Rows appear in ascending atomic number from 1 to 120 with no gaps, so an element's index
        /// is its Number minus one: KnownElements[0] is hydrogen and KnownElements[25] is iron
        /// (26). Every read after the first returns the same array instance, so a change a caller
        /// makes to one of its slots is seen by every other caller.
        /// </summary>
        public static ChemicalElement[] KnownElements
        {
            get
            {
                // Lazy initialization: the rows are constructed only when the cache is still
                // empty.
                if (_knownElements == null)
                {
                    // The nested List type is used instead of a plain generic list because C#
                    // turns each brace row in a collection initializer into a call to Add with
                    // that row's values as arguments, and only the twelve-value Add overload
                    // accepts these rows. Values must follow that overload's parameter order.
                    // Integer literals such as 1560 convert implicitly to double?, and null marks
                    // a missing value.
                    var periodicTable = new List
                    {
                        // Number, Symbol, Name, Group, Period, Weight, Density, Melting point, Boiling point, Heat capacity, Electronegativity, Abundance on earth
                        { 1, "H", "Hydrogen", 1, 1, 1.008, 0.00008988, 14.01, 20.28, 14.304, 2.20, 1400 },
                        { 2, "He", "Helium", 18, 1, 4.002602, 0.0001785, null, 4.22, 5.193, null, 0.008 },
                        { 3, "Li", "Lithium", 1, 2, 6.94, 0.534, 453.69, 1560, 3.582, 0.98, 20 },
                        { 4, "Be", "Beryllium", 2, 2, 9.0121831, 1.85, 1560, 2742, 1.825, 1.57, 2.8 },
                        { 5, "B", "Boron", 13, 2, 10.81, 2.34, 2349, 4200, 1.026, 2.04, 10 },
                        { 6, "C", "Carbon", 14, 2, 12.011, 2.267, 3800, 4300, 0.709, 2.55, 200 },
                        { 7, "N", "Nitrogen", 15, 2, 14.007, 0.0012506, 63.15, 77.36, 1.04, 3.04, 19 },
                        { 8, "O", "Oxygen", 16, 2, 15.999, 0.001429, 54.36, 90.2, 0.918, 3.44, 461000 },
                        { 9, "F", "Fluorine", 17, 2, 18.998403163, 0.001696, 53.53, 85.03, 0.824, 3.98, 585 },
                        { 10, "Ne", "Neon", 18, 2, 20.1797, 0.0008999, 24.56, 27.07, 1.03, null, 0.005 },
                        { 11, "Na", "Sodium", 1, 3, 22.98976928, 0.971, 370.87, 1156, 1.228, 0.93, 23600 },
                        { 12, "Mg", "Magnesium", 2, 3, 24.305, 1.738, 923, 1363, 1.023, 1.31, 23300 },
                        { 13, "Al", "Aluminium", 13, 3, 26.9815384, 2.698, 933.47, 2792, 0.897, 1.61, 82300 },
                        { 14, "Si", "Silicon", 14, 3, 28.085, 2.3296, 1687, 3538, 0.705, 1.9, 282000 },
                        { 15, "P", "Phosphorus", 15, 3, 30.973761998, 1.82, 317.3, 550, 0.769, 2.19, 1050 },
                        { 16, "S", "Sulfur", 16, 3, 32.06, 2.067, 388.36, 717.87, 0.71, 2.58, 350 },
                        { 17, "Cl", "Chlorine", 17, 3, 35.45, 0.003214, 171.6, 239.11, 0.479, 3.16, 145 },
                        { 18, "Ar", "Argon", 18, 3, 39.948, 0.0017837, 83.8, 87.3, 0.52, null, 3.5 },
                        { 19, "K", "Potassium", 1, 4, 39.0983, 0.862, 336.53, 1032, 0.757, 0.82, 20900 },
                        { 20, "Ca", "Calcium", 2, 4, 40.078, 1.54, 1115, 1757, 0.647, 1, 41500 },
                        { 21, "Sc", "Scandium", 3, 4, 44.955908, 2.989, 1814, 3109, 0.568, 1.36, 22 },
                        { 22, "Ti", "Titanium", 4, 4, 47.867, 4.54, 1941, 3560, 0.523, 1.54, 5650 },
                        { 23, "V", "Vanadium", 5, 4, 50.9415, 6.11, 2183, 3680, 0.489, 1.63, 120 },
                        { 24, "Cr", "Chromium", 6, 4, 51.9961, 7.15, 2180, 2944, 0.449, 1.66, 102 },
                        { 25, "Mn", "Manganese", 7, 4, 54.938043, 7.44, 1519, 2334, 0.479, 1.55, 950 },
                        { 26, "Fe", "Iron", 8, 4, 55.845, 7.874, 1811, 3134, 0.449, 1.83, 56300 },
                        { 27, "Co", "Cobalt", 9, 4, 58.933194, 8.86, 1768, 3200, 0.421, 1.88, 25 },
                        { 28, "Ni", "Nickel", 10, 4, 58.6934, 8.912, 1728, 3186, 0.444, 1.91, 84 },
                        { 29, "Cu", "Copper", 11, 4, 63.546, 8.96, 1357.77, 2835, 0.385, 1.9, 60 },
                        { 30, "Zn", "Zinc", 12, 4, 65.38, 7.134, 692.88, 1180, 0.388, 1.65, 70 },
                        { 31, "Ga", "Gallium", 13, 4, 69.723, 5.907, 302.9146, 2673, 0.371, 1.81, 19 },
                        { 32, "Ge", "Germanium", 14, 4, 72.63, 5.323, 1211.4, 3106, 0.32, 2.01, 1.5 },
                        { 33, "As", "Arsenic", 15, 4, 74.921595, 5.776, 1090, 887, 0.329, 2.18, 1.8 },
                        { 34, "Se", "Selenium", 16, 4, 78.971, 4.809, 453, 958, 0.321, 2.55, 0.05 },
                        { 35, "Br", "Bromine", 17, 4, 79.904, 3.122, 265.8, 332, 0.474, 2.96, 2.4 },
                        { 36, "Kr", "Krypton", 18, 4, 83.798, 0.003733, 115.79, 119.93, 0.248, 3, 0.0001 },
                        { 37, "Rb", "Rubidium", 1, 5, 85.4678, 1.532, 312.46, 961, 0.363, 0.82, 90 },
                        { 38, "Sr", "Strontium", 2, 5, 87.62, 2.64, 1050, 1655, 0.301, 0.95, 370 },
                        { 39, "Y", "Yttrium", 3, 5, 88.90584, 4.469, 1799, 3609, 0.298, 1.22, 33 },
                        { 40, "Zr", "Zirconium", 4, 5, 91.224, 6.506, 2128, 4682, 0.278, 1.33, 165 },
                        { 41, "Nb", "Niobium", 5, 5, 92.90637, 8.57, 2750, 5017, 0.265, 1.6, 20 },
                        { 42, "Mo", "Molybdenum", 6, 5, 95.95, 10.22, 2896, 4912, 0.251, 2.16, 1.2 },
                        { 43, "Tc", "Technetium", 7, 5, null, 11.5, 2430, 4538, null, 1.9, 3e-9 },
                        { 44, "Ru", "Ruthenium", 8, 5, 101.07, 12.37, 2607, 4423, 0.238, 2.2, 0.001 },
                        { 45, "Rh", "Rhodium", 9, 5, 102.90549, 12.41, 2237, 3968, 0.243, 2.28, 0.001 },
                        { 46, "Pd", "Palladium", 10, 5, 106.42, 12.02, 1828.05, 3236, 0.244, 2.2, 0.015 },
                        { 47, "Ag", "Silver", 11, 5, 107.8682, 10.501, 1234.93, 2435, 0.235, 1.93, 0.075 },
                        { 48, "Cd", "Cadmium", 12, 5, 112.414, 8.69, 594.22, 1040, 0.232, 1.69, 0.159 },
                        { 49, "In", "Indium", 13, 5, 114.818, 7.31, 429.75, 2345, 0.233, 1.78, 0.25 },
                        { 50, "Sn", "Tin", 14, 5, 118.71, 7.287, 505.08, 2875, 0.228, 1.96, 2.3 },
                        { 51, "Sb", "Antimony", 15, 5, 121.76, 6.685, 903.78, 1860, 0.207, 2.05, 0.2 },
                        { 52, "Te", "Tellurium", 16, 5, 127.6, 6.232, 722.66, 1261, 0.202, 2.1, 0.001 },
                        { 53, "I", "Iodine", 17, 5, 126.90447, 4.93, 386.85, 457.4, 0.214, 2.66, 0.45 },
                        { 54, "Xe", "Xenon", 18, 5, 131.293, 0.005887, 161.4, 165.03, 0.158, 2.6, 3e-5 },
                        { 55, "Cs", "Caesium", 1, 6, 132.90545196, 1.873, 301.59, 944, 0.242, 0.79, 3 },
                        { 56, "Ba", "Barium", 2, 6, 137.327, 3.594, 1000, 2170, 0.204, 0.89, 425 },
                        { 57, "La", "Lanthanum", 3, 6, 138.90547, 6.145, 1193, 3737, 0.195, 1.1, 39 },
                        { 58, "Ce", "Cerium", null, 6, 140.116, 6.77, 1068, 3716, 0.192, 1.12, 66.5 },
                        { 59, "Pr", "Praseodymium", null, 6, 140.90766, 6.773, 1208, 3793, 0.193, 1.13, 9.2 },
                        { 60, "Nd", "Neodymium", null, 6, 144.242, 7.007, 1297, 3347, 0.19, 1.14, 41.5 },
                        { 61, "Pm", "Promethium", null, 6, null, 7.26, 1315, 3273, null, 1.13, 2e-19 },
                        { 62, "Sm", "Samarium", null, 6, 150.36, 7.52, 1345, 2067, 0.197, 1.17, 7.05 },
                        { 63, "Eu", "Europium", null, 6, 151.964, 5.243, 1099, 1802, 0.182, 1.2, 2 },
                        { 64, "Gd", "Gadolinium", null, 6, 157.25, 7.895, 1585, 3546, 0.236, 1.2, 6.2 },
                        { 65, "Tb", "Terbium", null, 6, 158.925354, 8.229, 1629, 3503, 0.182, 1.2, 1.2 },
                        { 66, "Dy", "Dysprosium", null, 6, 162.5, 8.55, 1680, 2840, 0.17, 1.22, 5.2 },
                        { 67, "Ho", "Holmium", null, 6, 164.930328, 8.795, 1734, 2993, 0.165, 1.23, 1.3 },
                        { 68, "Er", "Erbium", null, 6, 167.259, 9.066, 1802, 3141, 0.168, 1.24, 3.5 },
                        { 69, "Tm", "Thulium", null, 6, 168.934218, 9.321, 1818, 2223, 0.16, 1.25, 0.52 },
                        { 70, "Yb", "Ytterbium", null, 6, 173.045, 6.965, 1097, 1469, 0.155, 1.1, 3.2 },
                        { 71, "Lu", "Lutetium", null, 6, 174.9668, 9.84, 1925, 3675, 0.154, 1.27, 0.8 },
                        { 72, "Hf", "Hafnium", 4, 6, 178.49, 13.31, 2506, 4876, 0.144, 1.3, 3 },
                        { 73, "Ta", "Tantalum", 5, 6, 180.94788, 16.654, 3290, 5731, 0.14, 1.5, 2 },
                        { 74, "W", "Tungsten", 6, 6, 183.84, 19.25, 3695, 5828, 0.132, 2.36, 1.3 },
                        { 75, "Re", "Rhenium", 7, 6, 186.207, 21.02, 3459, 5869, 0.137, 1.9, 0.0007 },
                        { 76, "Os", "Osmium", 8, 6, 190.23, 22.61, 3306, 5285, 0.13, 2.2, 0.002 },
                        { 77, "Ir", "Iridium", 9, 6, 192.217, 22.56, 2719, 4701, 0.131, 2.2, 0.001 },
                        { 78, "Pt", "Platinum", 10, 6, 195.084, 21.46, 2041.4, 4098, 0.133, 2.28, 0.005 },
                        { 79, "Au", "Gold", 11, 6, 196.96657, 19.282, 1337.33, 3129, 0.129, 2.54, 0.004 },
                        { 80, "Hg", "Mercury", 12, 6, 200.592, 13.5336, 234.43, 629.88, 0.14, 2, 0.085 },
                        { 81, "Tl", "Thallium", 13, 6, 204.38, 11.85, 577, 1746, 0.129, 1.62, 0.85 },
                        { 82, "Pb", "Lead", 14, 6, 207.2, 11.342, 600.61, 2022, 0.129, 1.87, 14 },
                        { 83, "Bi", "Bismuth", 15, 6, 208.9804, 9.807, 544.7, 1837, 0.122, 2.02, 0.009 },
                        { 84, "Po", "Polonium", 16, 6, null, 9.32, 527, 1235, null, 2, 2e-10 },
                        { 85, "At", "Astatine", 17, 6, null, 7, 575, 610, null, 2.2, 3e-20 },
                        { 86, "Rn", "Radon", 18, 6, null, 0.00973, 202, 211.3, 0.094, 2.2, 4e-13 },
                        { 87, "Fr", "Francium", 1, 7, null, 1.87, 300, 950, null, 0.7, 1e-18 },
                        { 88, "Ra", "Radium", 2, 7, null, 5.5, 973, 2010, 0.094, 0.9, 9e-7 },
                        { 89, "Ac", "Actinium", 3, 7, null, 10.07, 1323, 3471, 0.12, 1.1, 5.5e-10 },
                        { 90, "Th", "Thorium", null, 7, 232.0377, 11.72, 2115, 5061, 0.113, 1.3, 9.6 },
                        { 91, "Pa", "Protactinium", null, 7, 231.03588, 15.37, 1841, 4300, null, 1.5, 1.4e-6 },
                        { 92, "U", "Uranium", null, 7, 238.02891, 18.95, 1405.3, 4404, 0.116, 1.38, 2.7 },
                        { 93, "Np", "Neptunium", null, 7, null, 20.45, 917, 4273, null, 1.36, 3e-12 },
                        { 94, "Pu", "Plutonium", null, 7, null, 19.84, 912.5, 3501, null, 1.28, 3e-11 },
                        { 95, "Am", "Americium", null, 7, null, 13.69, 1449, 2880, null, 1.13, null },
                        { 96, "Cm", "Curium", null, 7, null, 13.51, 1613, 3383, null, 1.28, null },
                        { 97, "Bk", "Berkelium", null, 7, null, 14.79, 1259, 2900, null, 1.3, null },
                        { 98, "Cf", "Californium", null, 7, null, 15.1, 1173, null, null, 1.3, null },
                        { 99, "Es", "Einsteinium", null, 7, null, 8.84, 1133, null, null, 1.3, null },
                        { 100, "Fm", "Fermium", null, 7, null, null, null, null, null, 1.3, null },
                        { 101, "Md", "Mendelevium", null, 7, null, null, null, null, null, 1.3, null },
                        { 102, "No", "Nobelium", null, 7, null, null, null, null, null, 1.3, null },
                        { 103, "Lr", "Lawrencium", null, 7, null, null, null, null, null, 1.3, null },
                        { 104, "Rf", "Rutherfordium", 4, 7, null, null, null, null, null, null, null },
                        { 105, "Db", "Dubnium", 5, 7, null, null, null, null, null, null, null },
                        { 106, "Sg", "Seaborgium", 6, 7, null, null, null, null, null, null, null },
                        { 107, "Bh", "Bohrium", 7, 7, null, null, null, null, null, null, null },
                        { 108, "Hs", "Hassium", 8, 7, null, null, null, null, null, null, null },
                        { 109, "Mt", "Meitnerium", 9, 7, null, null, null, null, null, null, null },
                        { 110, "Ds", "Darmstadtium", 10, 7, null, null, null, null, null, null, null },
                        { 111, "Rg", "Roentgenium", 11, 7, null, null, null, null, null, null, null },
                        { 112, "Cn", "Copernicium", 12, 7, null, null, null, 357, null, null, null },
                        { 113, "Nh", "Nihonium", 13, 7, null, null, null, null, null, null, null },
                        { 114, "Fl", "Flerovium", 14, 7, null, null, null, 210, null, null, null },
                        { 115, "Mc", "Moscovium", 15, 7, null, null, null, null, null, null, null },
                        { 116, "Lv", "Livermorium", 16, 7, null, null, null, null, null, null, null },
                        { 117, "Ts", "Tennessine", 17, 7, null, null, null, null, null, null, null },
                        { 118, "Og", "Oganesson", 18, 7, null, null, null, null, null, null, null },
                        { 119, "Uue", "Ununennium", 1, 8, null, null, null, null, null, null, null },
                        { 120, "Ubn", "Unbinilium", 2, 8, null, null, null, null, null, null, null },
                    };
                    // ToArray copies the rows into a new array in the same order, and that array,
                    // not the List, is what gets cached and handed out.
                    _knownElements = periodicTable.ToArray();
                }
                // On the first call this is the array just built; on later calls it is the cached
                // one.
                return _knownElements;
            }
        }

        #endregion

        /// <summary>
        /// Helper collection whose only addition to the base generic list is the twelve-argument
        /// Add used by the table's collection initializer. Because it is internal, code outside the
        /// assembly cannot see it.
        /// </summary>
        internal class List : System.Collections.Generic.List<ChemicalElement>
        {
            /// <summary>
            /// Parameters mirror the ChemicalElement constructor one for one and in the same order,
            /// so the brace rows, this method and the constructor must all change together if a
            /// column is added, removed or reordered. For example, the hydrogen row binds 1 to
            /// number, "H" to symbol, 1 to group, 1 to period and 1400 to abundance.
            /// </summary>
            public void Add(
                int number,
                string symbol,
                string name,
                int? group,
                int? period,
                double? atomicWeight,
                double? density,
                double? melt,
                double? boil,
                double? heatCapacity,
                double? electronegativity,
                double? abundance)
            {
                // This call binds to the inherited single-argument Add because its only argument
                // is a ChemicalElement, not twelve values. The base Add does not check for
                // duplicate numbers or symbols, so a repeated row would simply appear twice in the
                // table.
                this.Add(new ChemicalElement(
                    number,
                    symbol,
                    name,
                    group,
                    period,
                    atomicWeight,
                    density,
                    melt,
                    boil,
                    heatCapacity,
                    electronegativity,
                    abundance));
            }
        }

        #region Instance properties

        /// <summary>
        /// The atomic number (Z) of the element.
        /// </summary>
        public int Number { get; }
        /// <summary>
        /// The symbol of the element.
        /// </summary>
        public string Symbol { get; }
        /// <summary>
        /// The name of the element.
        /// </summary>
        public string Name { get; }
        /// <summary>
        /// The 18 columns of the periodic table.
        /// </summary>
        public int? Group { get; }
        /// <summary>
        /// The rows of the periodic table.
        /// </summary>
        public int? Period { get; }
        /// <summary>
        /// The average relative atomic mass of atoms of the element.
        /// </summary>
        public double? AtomicWeight { get; }
        /// <summary>
        /// The Mass per unit volume of the element.
        /// </summary>
        public double? Density { get; }
        /// <summary>
        /// The temperature at which the element goes from solid to liquid.
        /// </summary>
        public double? Melt { get; }
        /// <summary>
        /// The temperature at which the element's vapor pressure equals atmospheric pressure.
        /// </summary>
        public double? Boil { get; }
        /// <summary>
        /// The measure of heat energy required to raise the temperature of a unit quantity of a substance by one degree.
        /// </summary>
        public double? HeatCapacity { get; }
        /// <summary>
        /// Electronegativity is a chemical property that describes the tendency of an atom to attract a shared pair of electrons (or electron density) towards itself.
        /// </summary>
        public double? Electronegativity { get; }
        /// <summary>
        /// Abundance in Earth's crust.
        /// </summary>
        public double? AbundanceOnEarth { get; }

        #endregion

        /// <summary>
        /// Because the constructor is internal, code outside this assembly can only get
        /// ChemicalElement objects through KnownElements. Each argument is stored unchanged, with
        /// no range or null checks, so a null symbol or name would be kept as given.
        /// </summary>
        internal ChemicalElement(
            int number,
            string symbol,
            string name,
            int? group,
            int? period,
            double? atomicWeight,
            double? density,
            double? melt,
            double? boil,
            double? heatCapacity,
            double? electronegativity,
            double? abundance)
        {
            // Nothing here ties Number to the element's position in KnownElements; that
            // correspondence holds only because the table rows are written in order.
            Number = number;
            Symbol = symbol;
            Name = name;
            // Group is null for the rows from cerium (58) to lutetium (71) and from thorium (90)
            // to lawrencium (103), while lanthanum (57) and actinium (89) carry group 3.
            Group = group;
            // Period runs from 1 to 7 for elements 1 through 118 and is 8 for the last two rows,
            // 119 and 120.
            Period = period;
            // AtomicWeight is null for several rows, for example technetium (43) and promethium
            // (61). It is also null for every row from polonium (84) to actinium (89) and from
            // neptunium (93) to the end.
            AtomicWeight = atomicWeight;
            Density = density;
            Melt = melt;
            // Boil can be set while Melt is null, as in the helium (2), copernicium (112) and
            // flerovium (114) rows, so code reading one temperature must not assume the other is
            // present.
            Boil = boil;
            HeatCapacity = heatCapacity;
            Electronegativity = electronegativity;
            // The parameter named abundance lands in AbundanceOnEarth. Its values range widely,
            // from 461000 for oxygen down to 3e-20 for astatine, and are null from americium (95)
            // onward.
            AbundanceOnEarth = abundance;
        }
    }
}
