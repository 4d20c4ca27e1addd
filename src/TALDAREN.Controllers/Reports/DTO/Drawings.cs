/*
 * Describes a drawing for reporting. A Drawing holds its header data, a CurrentVersion plus the
 * full Versions list, and HistoryItems; each DrawingVersion carries its own Changes. Designer,
 * DesignPhase, DesignState, DrawingKind, DrawingType and DrawingCustomAttribute are small lookup
 * records that drawings and versions point to, and DrawingsData gathers the complete list of each
 * kind together with a caption string per list. Every collection is a get-only property created
 * empty, so it is never null and callers add items rather than assign a new list. Each lookup
 * record's ToString returns its Name, so a field bound to the object prints that name.
 */
using System.Collections.Generic;

namespace TALDAREN.Controllers.Reports.DTO
{
    /// <summary>
    /// class for a drawing
    /// </summary>
    public class Drawing
    {
        ///<summary>
        ///comment
        ///</summary>
        public string Comment { get; set; }
        ///<summary>
        ///currentversion
        ///</summary>
        public DrawingVersion CurrentVersion { get; set; }
        ///<summary>
        ///date designed
        ///</summary>
        public System.DateTime? DateDesigned { get; set; }
        ///<summary>
        ///dscription
        ///</summary>
        public string Description { get; set; }
        ///<summary>
        ///designed by
        ///</summary>
        public string DesignedBy { get; set; }
        ///<summary>
        ///designer
        ///</summary>
        public Designer Designer { get; set; }
        ///<summary>
        ///design state
        ///</summary>
        public DesignState DesignState { get; set; }

        ///<summary>
        ///design phase
        ///</summary>
        public DesignPhase DesignPhase { get; set; }
        ///<summary>
        ///Drawing Kind
        ///</summary>
        public DrawingKind DrawingKind { get; set; }
        ///<summary>
        ///Drawing Type
        ///</summary>
        public DrawingType DrawingType { get; set; }
        ///<summary>
        ///Drawing Custom Attribute
        ///</summary>
        public DrawingCustomAttribute CustomAttribute { get; set; }
        ///<summary>
        ///wbs item
        ///</summary>
        public string WBSItem { get; set; }
        ///<summary>
        ///number
        ///</summary>
        public string Number { get; set; }
        ///<summary>
        ///project
        ///</summary>
        public string Project { get; set; }
        ///<summary>
        ///date received
        ///</summary>
        public System.DateTime? Received { get; set; }
        ///<summary>
        ///scale
        ///</summary>
        public string Scale { get; set; }
        ///<summary>
        ///size
        ///</summary>
        public string Size { get; set; }
        ///<summary>
        ///client number
        ///</summary>
        public string ClientNumber { get; set; }

        ///<summary>
        ///versions
        ///</summary>
        public List<DrawingVersion> Versions { get; } = new List<DrawingVersion>();

        ///<summary>
        ///history items
        ///</summary>
        public List<DrawingHistoryItem> HistoryItems { get; } = new List<DrawingHistoryItem>();
    }

    /// <summary>
    /// class for drawing version
    /// </summary>
    public class DrawingVersion
    {
        /// <summary>
        /// Drawing version constructor
        /// </summary>
        public DrawingVersion() { }

        ///<summary>
        ///approved by
        ///</summary>
        public string ApprovedBy { get; set; }
        ///<summary>
        ///comment
        ///</summary>
        public string CheckComment { get; set; }
        ///<summary>
        ///checked by
        ///</summary>
        public string CheckedBy { get; set; }
        ///<summary>
        ///date approved
        ///</summary>
        public System.DateTime? DateApproved { get; set; }
        ///<summary>
        ///date checked
        ///</summary>
        public System.DateTime? DateChecked { get; set; }
        ///<summary>
        ///date drawn
        ///</summary>
        public System.DateTime? DateDrawn { get; set; }
        ///<summary>
        ///description
        ///</summary>
        public string Description { get; set; }

        ///<summary>
        ///current design phase
        ///</summary>
        public DesignPhase DesignPhase { get; set; }
        ///<summary>
        ///current design state
        ///</summary>
        public DesignState DesignState { get; set; }
        ///<summary>
        /// Name of person drawn drawing
        ///</summary>
        public string DrawnBy { get; set; }
        ///<summary>
        ///file date
        ///</summary>
        public System.DateTime? FileDate { get; set; }
        ///<summary>
        ///filename
        ///</summary>
        public string FileName { get; set; }
        ///<summary>
        ///filesize
        ///</summary>
        public int? FileSize { get; set; }
        ///<summary>
        ///index
        ///</summary>
        public string Index { get; set; }
        ///<summary>
        ///locked
        ///</summary>
        public bool Locked { get; set; }
        ///<summary>
        ///name
        ///</summary>
        public string Name { get; set; }
        ///<summary>
        ///received date
        ///</summary>
        public System.DateTime? Received { get; set; }

        ///<summary>
        ///changes
        ///</summary>
        public List<DrawingChange> Changes { get; } = new List<DrawingChange>();
    }

    /// <summary>
    /// class for a drawing change
    /// </summary>
    public class DrawingChange
    {
        ///<summary>
        ///change date
        ///</summary>
        public System.DateTime? ChangedOn { get; set; }
        ///<summary>
        ///description
        ///</summary>
        public string Description { get; set; }
        ///<summary>
        ///effort
        ///</summary>
        public double? Effort { get; set; }
        ///<summary>
        ///employee name
        ///</summary>
        public string Employee { get; set; }
    }
    /// <summary>
    /// class for a drawing historyitem
    /// </summary>
    public class DrawingHistoryItem
    {
        ///<summary>
        ///employee
        ///</summary>
        public string Employee { get; set; }
        ///<summary>
        ///date
        ///</summary>
        public System.DateTime? Date { get; set; }
        ///<summary>
        ///action
        ///</summary>
        public string Action { get; set; }
    }

    /// <summary>
    /// Class for a Designer
    /// </summary>
    public class Designer
    {
        ///<summary>
        ///Gets a string that represents this instance
        ///</summary>
        /// <returns> 
        ///Name
        ///</returns>
        public override string ToString()
        {
            // Returns Name unchanged, and Symbol is left out. If Name is null, this returns null.
            // String.Concat and String.Format treat that result as empty text, so a drawing whose
            // designer has no name prints a blank. Unlike the other lookup records, Designer has
            // no Order property, so designer lists keep whatever order the items were added in.
            return Name;
        }

        ///<summary>
        ///name
        ///</summary>
        public string Name { get; set; }
        ///<summary>
        ///symbol
        ///</summary>
        public string Symbol { get; set; }
    }

    /// <summary>
    /// Design phase
    /// </summary>
    public class DesignPhase
    {
        ///<summary>
        ///Gets a string that represents this instance
        ///</summary>
        /// <returns> 
        ///name
        ///</returns>
        public override string ToString()
        {
            // Gives the phase's Name, so a report that prints Drawing.DesignPhase,
            // DrawingVersion.DesignPhase or SendingDrawing.DesignPhase shows the same text for the
            // same record. Order plays no part here, and nothing in these classes sorts by it.
            // DrawingsData.DesignPhases therefore keeps the order in which phases were added, and
            // any sorting by Order must be done by the code that uses the list.
            return Name;
        }

        ///<summary>
        ///name
        ///</summary>
        public string Name { get; set; }

        ///<summary>
        ///symbol
        ///</summary>
        public string Symbol { get; set; }

        ///<summary>
        ///sort order
        ///</summary>
        public int Order { get; set; }
    }

    /// <summary>
    /// Design state
    /// </summary>
    public class DesignState
    {
        /// <summary>
        /// Gets a string that represents this instance
        /// </summary>
        /// <returns> 
        /// Name
        /// </returns>
        public override string ToString()
        {
            // Returns only Name. DesignState does not override Equals, so two state objects with
            // the same Name print alike but still compare unequal. Matching a drawing's
            // DesignState against an entry in DrawingsData.DesignStates therefore works only when
            // both refer to the very same instance, or when the comparison is done on Name or
            // Symbol.
            return Name;
        }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Symbol
        /// </summary>
        public string Symbol { get; set; }
        /// <summary>
        /// Order
        /// </summary>
        public int Order { get; set; }
    }

    /// <summary>
    /// Drawing kind
    /// </summary>
    public class DrawingKind
    {
        /// <summary>
        /// Gets a string that represents this instance
        /// </summary>
        /// <returns> 
        /// Name
        /// </returns>
        public override string ToString()
        {
            // For Name "Plan", Symbol "P" and Order 2, this returns "Plan". The Symbol and the
            // Order never appear in this text, so a report that needs the short symbol has to read
            // the Symbol property directly instead of relying on the object's string form.
            return Name;
        }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Symbol
        /// </summary>
        public string Symbol { get; set; }
        /// <summary>
        /// Order
        /// </summary>
        public int Order { get; set; }
    }

    /// <summary>
    /// class for a drawing type
    /// </summary>
    public class DrawingType
    {
        ///<summary>
        ///Gets a string that represents this instance
        ///</summary>
        /// <returns> 
        ///Name
        ///</returns>
        public override string ToString()
        {
            // Provides the text for one drawing type. The heading for the whole list comes
            // separately, from DrawingsData.DrawingTypesName, so a listing prints that caption
            // once and then this Name for each item.
            return Name;
        }

        ///<summary>
        ///name
        ///</summary>
        public string Name { get; set; }
        ///<summary>
        ///symbol
        ///</summary>
        public string Symbol { get; set; }
        ///<summary>
        ///order
        ///</summary>
        public int Order { get; set; }
    }

    /// <summary>
    /// class for a drawing custom attribute
    /// </summary>
    public class DrawingCustomAttribute
    {
        ///<summary>
        ///Gets a string that represents this instance
        ///</summary>
        /// <returns> 
        ///Name
        ///</returns>
        public override string ToString()
        {
            // Returns Name for one custom attribute value. The caption for the attribute itself
            // comes separately, from DrawingsData.CustomAttributesName. Drawing.CustomAttribute
            // and SendingDrawing.CustomAttribute are nullable references. Concatenating a null
            // reference yields empty text, while calling ToString on it directly throws a
            // NullReferenceException.
            return Name;
        }

        ///<summary>
        ///name
        ///</summary>
        public string Name { get; set; }
        ///<summary>
        ///symbol
        ///</summary>
        public string Symbol { get; set; }
        ///<summary>
        ///order
        ///</summary>
        public int Order { get; set; }
    }

    /// <summary>
    /// Class for a drawings data
    /// </summary>
    public class DrawingsData
    {
        /// <summary>
        /// Design Phases
        /// </summary>
        public List<DesignPhase> DesignPhases { get; } = new List<DesignPhase>();

        /// <summary>
        /// Design States
        /// </summary>
        public List<DesignState> DesignStates { get; } = new List<DesignState>();

        /// <summary>
        /// Drawing Kinds
        /// </summary>
        public List<DrawingKind> DrawingKinds { get; } = new List<DrawingKind>();

        /// <summary>
        /// Drawing Types
        /// </summary>
        public List<DrawingType> DrawingTypes { get; } = new List<DrawingType>();

        /// <summary>
        /// Custom Attributes
        /// </summary>
        public List<DrawingCustomAttribute> CustomAttributes { get; } = new List<DrawingCustomAttribute>();

        /// <summary>
        /// Designers
        /// </summary>
        public List<Designer> Designers { get; } = new List<Designer>();

        /// <summary>
        /// DesignPhasesname
        /// </summary>
        public string DesignPhasesName { get; set; }

        /// <summary>
        /// DesignStatesname
        /// </summary>
        public string DesignStatesName { get; set; }

        /// <summary>
        /// DrawingKindsname
        /// </summary>
        public string DrawingKindsName { get; set; }

        /// <summary>
        /// DrawingTypesname
        /// </summary>
        public string DrawingTypesName { get; set; }

        /// <summary>
        /// CustomAttributesname
        /// </summary>
        public string CustomAttributesName { get; set; }
    }
}
