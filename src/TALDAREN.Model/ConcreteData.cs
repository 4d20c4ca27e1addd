/*
 * The classes a concrete is described by (EN 206 / DIN 1045-2), as lists for choosing and for the concrete reports,
 * which register them as data sources. Minimum and Maximum hold the limits a class stands for, where it has them:
 * chloride content in % by mass of cement, slump or flow diameter in mm, compaction degree, characteristic
 * cylinder strength in N/mm², oven-dry density in kg/m³, strength ratio r = fcm,2 / fcm,28, carbonation depth in mm.
 */
using System.Collections.Generic;

namespace TALDAREN.Model
{
    /// <summary>
    /// A named class with an optional range. Both limits are nullable: null means the class has no
    /// bound on that side, and a class with both null carries no numeric meaning. All four
    /// properties are get-only and set once in the constructor, so an instance never changes after
    /// it is built.
    /// </summary>
    public class ConcreteClass
    {
        /// <summary>
        /// Minimum and maximum default to null, so the exposition and moisture classes are built
        /// from name and description alone, and the strength classes pass only a minimum: C25/30
        /// gets Minimum 25 and Maximum null.
        /// </summary>
        public ConcreteClass(string name, string description, double? minimum = null, double? maximum = null)
        {
            Name = name;
            Description = description;
            Minimum = minimum;
            Maximum = maximum;
        }

        public string Name { get; }
        public string Description { get; }
        public double? Minimum { get; }
        public double? Maximum { get; }

        /// <summary>
        /// Returning Name lets a list of classes be shown or printed as "S3" or "XC2" without
        /// naming a display member.
        /// </summary>
        public override string ToString() => Name;
    }

    /// <summary>
    /// Holds one fixed list per kind of class; only Instance can create it, because the constructor
    /// is private.
    /// </summary>
    public class ConcreteData
    {
        private static ConcreteData instance;

        /// <summary>
        /// Creates the object, and with it every list, on the first read and hands out that same
        /// object afterwards. The lists are ordinary mutable List objects, so an item added or
        /// removed by one caller is seen by all later callers.
        /// </summary>
        public static ConcreteData Instance => instance ?? (instance = new ConcreteData());

        private ConcreteData()
        {
        }

        /// <summary>
        /// Only Maximum is set, ordered from loosest to strictest limit: a chloride content of 0.30
        /// lies within Cl 1,0 and Cl 0,40 but above the 0.20 of Cl 0,20.
        /// </summary>
        public List<ConcreteClass> ChlorideClasses { get; } = new List<ConcreteClass>
        {
            new ConcreteClass("Cl 1,0", "Concrete without reinforcement or embedded metal", null, 1.0),
            new ConcreteClass("Cl 0,40", "Concrete with reinforcement or embedded metal", null, 0.40),
            new ConcreteClass("Cl 0,20", "Concrete with prestressing steel", null, 0.20),
        };

        /// <summary>
        /// Three families share this list, told apart by the first letter: S by slump in mm, C by
        /// compaction degree without unit, F by flow diameter in mm, so limits may be compared only
        /// within one family. The ranges leave gaps, a slump of 45 mm lies between S1's 40 and S2's
        /// 50 and matches no class, and S5, C0, F1 and F6 are open on one side. Compaction degree
        /// falls as the concrete gets softer: C0 starts at 1.46, C3 ends at 1.10.
        /// </summary>
        public List<ConcreteClass> ConsistencyClasses { get; } = new List<ConcreteClass>
        {
            new ConcreteClass("S1", "Slump", 10, 40),
            new ConcreteClass("S2", "Slump", 50, 90),
            new ConcreteClass("S3", "Slump", 100, 150),
            new ConcreteClass("S4", "Slump", 160, 210),
            new ConcreteClass("S5", "Slump", 220, null),
            new ConcreteClass("C0", "Degree of compactability, very stiff", 1.46, null),
            new ConcreteClass("C1", "Degree of compactability, stiff", 1.26, 1.45),
            new ConcreteClass("C2", "Degree of compactability, plastic", 1.11, 1.25),
            new ConcreteClass("C3", "Degree of compactability, soft", 1.04, 1.10),
            new ConcreteClass("F1", "Flow diameter, stiff", null, 340),
            new ConcreteClass("F2", "Flow diameter, plastic", 350, 410),
            new ConcreteClass("F3", "Flow diameter, soft", 420, 480),
            new ConcreteClass("F4", "Flow diameter, very soft", 490, 550),
            new ConcreteClass("F5", "Flow diameter, flowable", 560, 620),
            new ConcreteClass("F6", "Flow diameter, very flowable", 630, null),
        };

        /// <summary>
        /// The group codes only, with no limits; each except X0 is the prefix of its detailed
        /// classes in ExpositionClasses, such as XC for XC1 to XC4, and X0 appears in both lists.
        /// </summary>
        public List<ConcreteClass> ExpositionCategories { get; } = new List<ConcreteClass>
        {
            new ConcreteClass("X0", "No risk of corrosion or attack"),
            new ConcreteClass("XC", "Corrosion induced by carbonation"),
            new ConcreteClass("XD", "Corrosion induced by chlorides other than from sea water"),
            new ConcreteClass("XS", "Corrosion induced by chlorides from sea water"),
            new ConcreteClass("XF", "Freeze/thaw attack"),
            new ConcreteClass("XA", "Chemical attack"),
            new ConcreteClass("XM", "Wear"),
        };

        /// <summary>
        /// Ordered by group, then by number within the group; no entry has limits.
        /// </summary>
        public List<ConcreteClass> ExpositionClasses { get; } = new List<ConcreteClass>
        {
            new ConcreteClass("X0", "No risk of corrosion or attack"),
            new ConcreteClass("XC1", "Carbonation: dry or permanently wet"),
            new ConcreteClass("XC2", "Carbonation: wet, rarely dry"),
            new ConcreteClass("XC3", "Carbonation: moderate humidity"),
            new ConcreteClass("XC4", "Carbonation: cyclic wet and dry"),
            new ConcreteClass("XD1", "Chlorides: moderate humidity"),
            new ConcreteClass("XD2", "Chlorides: wet, rarely dry"),
            new ConcreteClass("XD3", "Chlorides: cyclic wet and dry"),
            new ConcreteClass("XS1", "Sea water: airborne salt"),
            new ConcreteClass("XS2", "Sea water: permanently submerged"),
            new ConcreteClass("XS3", "Sea water: tidal, splash and spray zones"),
            new ConcreteClass("XF1", "Frost: moderate water saturation, without de-icing agent"),
            new ConcreteClass("XF2", "Frost: moderate water saturation, with de-icing agent"),
            new ConcreteClass("XF3", "Frost: high water saturation, without de-icing agent"),
            new ConcreteClass("XF4", "Frost: high water saturation, with de-icing agent or sea water"),
            new ConcreteClass("XA1", "Chemical attack: slightly aggressive"),
            new ConcreteClass("XA2", "Chemical attack: moderately aggressive"),
            new ConcreteClass("XA3", "Chemical attack: highly aggressive"),
            new ConcreteClass("XM1", "Wear: moderate"),
            new ConcreteClass("XM2", "Wear: heavy"),
            new ConcreteClass("XM3", "Wear: very heavy"),
        };

        /// <summary>
        /// No entry has limits; WA and WS are described as WF with further conditions.
        /// </summary>
        public List<ConcreteClass> MoistureClasses { get; } = new List<ConcreteClass>
        {
            new ConcreteClass("WO", "Dry after normal curing"),
            new ConcreteClass("WF", "Often or long wet"),
            new ConcreteClass("WA", "WF with alkali supply from outside"),
            new ConcreteClass("WS", "WF with high dynamic load and alkali supply"),
        };

        /// <summary>
        /// Minimum is null and Maximum equals the number in the name, XRC 0,5 having 0.5. The names
        /// use a decimal comma, so the limit is better read from Maximum than parsed from the name.
        /// </summary>
        public List<ConcreteClass> PerformanceClasses { get; } = new List<ConcreteClass>
        {
            new ConcreteClass("XRC 0,5", "Carbonation resistance", null, 0.5),
            new ConcreteClass("XRC 1", "Carbonation resistance", null, 1),
            new ConcreteClass("XRC 2", "Carbonation resistance", null, 2),
            new ConcreteClass("XRC 3", "Carbonation resistance", null, 3),
            new ConcreteClass("XRC 4", "Carbonation resistance", null, 4),
            new ConcreteClass("XRC 5", "Carbonation resistance", null, 5),
            new ConcreteClass("XRC 6", "Carbonation resistance", null, 6),
            new ConcreteClass("XRC 7", "Carbonation resistance", null, 7),
        };

        /// <summary>
        /// The number in each D name times 1000 is its Maximum, D1,4 covering 1200 to 1400.
        /// Neighbouring ranges share their boundary, so a density of exactly 1000 lies within both
        /// D1,0 and D1,2 when limits are taken as inclusive; HC is open above 2600.
        /// </summary>
        public List<ConcreteClass> RawDensityClasses { get; } = new List<ConcreteClass>
        {
            new ConcreteClass("D1,0", "Lightweight concrete", 800, 1000),
            new ConcreteClass("D1,2", "Lightweight concrete", 1000, 1200),
            new ConcreteClass("D1,4", "Lightweight concrete", 1200, 1400),
            new ConcreteClass("D1,6", "Lightweight concrete", 1400, 1600),
            new ConcreteClass("D1,8", "Lightweight concrete", 1600, 1800),
            new ConcreteClass("D2,0", "Lightweight concrete", 1800, 2000),
            new ConcreteClass("NC", "Normal-weight concrete", 2000, 2600),
            new ConcreteClass("HC", "Heavy-weight concrete", 2600, null),
        };

        /// <summary>
        /// Minimum is the first number of the name, C30/37 having 30, and Maximum is always null.
        /// Normal-weight and lightweight classes repeat the same minimums, C20/25 and LC20/22 both
        /// having 20, so Minimum alone does not identify a class; Name and Description do.
        /// </summary>
        public List<ConcreteClass> StrengthClasses { get; } = new List<ConcreteClass>
        {
            new ConcreteClass("C8/10", "Normal-weight concrete", 8), new ConcreteClass("C12/15", "Normal-weight concrete", 12),
            new ConcreteClass("C16/20", "Normal-weight concrete", 16), new ConcreteClass("C20/25", "Normal-weight concrete", 20),
            new ConcreteClass("C25/30", "Normal-weight concrete", 25), new ConcreteClass("C30/37", "Normal-weight concrete", 30),
            new ConcreteClass("C35/45", "Normal-weight concrete", 35), new ConcreteClass("C40/50", "Normal-weight concrete", 40),
            new ConcreteClass("C45/55", "Normal-weight concrete", 45), new ConcreteClass("C50/60", "Normal-weight concrete", 50),
            new ConcreteClass("C55/67", "High-strength concrete", 55), new ConcreteClass("C60/75", "High-strength concrete", 60),
            new ConcreteClass("C70/85", "High-strength concrete", 70), new ConcreteClass("C80/95", "High-strength concrete", 80),
            new ConcreteClass("C90/105", "High-strength concrete", 90), new ConcreteClass("C100/115", "High-strength concrete", 100),
            new ConcreteClass("LC8/9", "Lightweight concrete", 8), new ConcreteClass("LC12/13", "Lightweight concrete", 12),
            new ConcreteClass("LC16/18", "Lightweight concrete", 16), new ConcreteClass("LC20/22", "Lightweight concrete", 20),
            new ConcreteClass("LC25/28", "Lightweight concrete", 25), new ConcreteClass("LC30/33", "Lightweight concrete", 30),
            new ConcreteClass("LC35/38", "Lightweight concrete", 35), new ConcreteClass("LC40/44", "Lightweight concrete", 40),
            new ConcreteClass("LC45/50", "Lightweight concrete", 45), new ConcreteClass("LC50/55", "Lightweight concrete", 50),
        };

        /// <summary>
        /// Ordered from fastest to slowest, with ranges touching at 0.5, 0.3 and 0.15. Example: 20
        /// N/mm² after 2 days and 50 after 28 days give r = 0.4, which lies in medium (0.3 to 0.5).
        /// </summary>
        public List<ConcreteClass> StrengthDevelopments { get; } = new List<ConcreteClass>
        {
            new ConcreteClass("rapid", "Rapid strength development", 0.5, null),
            new ConcreteClass("medium", "Medium strength development", 0.3, 0.5),
            new ConcreteClass("slow", "Slow strength development", 0.15, 0.3),
            new ConcreteClass("very slow", "Very slow strength development", null, 0.15),
        };
    }
}
