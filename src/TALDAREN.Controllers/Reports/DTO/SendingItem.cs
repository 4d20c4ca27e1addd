using System.Collections.Generic;

namespace TALDAREN.Controllers.Reports.DTO
{
    /// <summary>
    /// Class for a sending list
    /// </summary>
    public class SendingItem
    {
        /// <summary>
        /// Class for a sending list
        /// </summary>
        public SendingItem() { }

        /// <summary>
        /// Drawings
        /// </summary>
        public List<SendingDrawing> Drawings { get; } = new List<SendingDrawing>();

        /// <summary>
        /// Medium
        /// </summary>
        public string Medium { get; set; }
        /// <summary>
        /// ResponseNeeded
        /// </summary>
        public System.DateTime? ResponseNeeded { get; set; }
        /// <summary>
        /// SendingNumber
        /// </summary>
        public string SendingNumber { get; set; }
        /// <summary>
        /// SentBy
        /// </summary>
        public string SentBy { get; set; }
        /// <summary>
        /// SentOn
        /// </summary>
        public System.DateTime? SentOn { get; set; }
        /// <summary>
        /// SentTo
        /// </summary>
        public string SentTo { get; set; }
        /// <summary>
        /// Text
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// IsOutgoing
        /// </summary>
        public bool IsOutgoing { get; set; }

        /// <summary>
        /// ResponseReceived
        /// </summary>
        public System.DateTime? ResponseReceived { get; set; }
        /// <summary>
        /// ResponseReceivedBy
        /// </summary>
        public string ResponseReceivedBy { get; set; }
    }

    /// <summary>
    /// Class for a sending drawing
    /// </summary>
    public class SendingDrawing
    {
        /// <summary>
        /// Class for a sending drawing
        /// </summary>
        public SendingDrawing() { }

        /// <summary>
        /// Name
        /// </summary>
        public string DrawingName { get; set; }
        /// <summary>
        /// Number
        /// </summary>
        public string DrawingNumber { get; set; }
        /// <summary>
        /// Index
        /// </summary>
        public string DrawingIndex { get; set; }
        /// <summary>
        /// Client Number
        /// </summary>
        public string ClientNumber { get; set; }

        /// <summary>
        /// Amount
        /// </summary>
        public int Amount { get; set; }

        /// <summary>
        /// Comment
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// Format
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// Date Designed
        /// </summary>
        public System.DateTime? DateDesigned { get; set; }
        /// <summary>
        /// Date Drawn
        /// </summary>
        public System.DateTime? DateDrawn { get; set; }
        /// <summary>
        /// Date Approved
        /// </summary>
        public System.DateTime? DateApproved { get; set; }
        /// <summary>
        /// DateReceived
        /// </summary>
        public System.DateTime? DateReceived { get; set; }

        /// <summary>
        /// Drawn By
        /// </summary>
        public string DrawnBy { get; set; }
        /// <summary>
        /// Approved By
        /// </summary>
        public string ApprovedBy { get; set; }

        /// <summary>
        /// Designer
        /// </summary>
        public Designer Designer { get; set; }

        /// <summary>
        /// Scale
        /// </summary>
        public string Scale { get; set; }
        /// <summary>
        /// Size
        /// </summary>
        public string Size { get; set; }

        /// <summary>
        /// Design phase
        /// </summary>
        public DesignPhase DesignPhase { get; set; }
        /// <summary>
        /// Design state
        /// </summary>
        public DesignState DesignState { get; set; }
        /// <summary>
        /// Drawing kind
        /// </summary>
        public DrawingKind DrawingKind { get; set; }
        /// <summary>
        /// Drawing type
        /// </summary>
        public DrawingType DrawingType { get; set; }
        /// <summary>
        /// Custom attribute
        /// </summary>
        public DrawingCustomAttribute CustomAttribute { get; set; }
    }
}
