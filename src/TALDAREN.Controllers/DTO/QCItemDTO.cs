/*
 * Describes one quality check with its trade, phase and category, and sorts checks by their text.
 */
using System;

namespace TALDAREN.Controllers.DTO
{
    public class QCItemDTO : DTOBase, IComparable<QCItemDTO>
    {
        public string Check { get; set; }
        
        public string AcceptanceCriteria { get; set; }

        public int Order { get; set; }

        public string Trade { get; set; }

        public Guid TradeID { get; set; }

        public string Phase { get; set; }

        public Guid PhaseID { get; set; }

        public string Category { get; set; }

        /// <summary>
        /// A null other sorts first, a null Check sorts before any text and two nulls are equal;
        /// Order is ignored, and text uses culture-sensitive string comparison.
        /// </summary>
        public int CompareTo(QCItemDTO other)
        {
            if (other == null)
                return 1;
            if (other.Check == null)
                return Check == null ? 0 : 1;
            if (Check == null)
                return -1;
            return Check.CompareTo(other.Check);
        }
    }
}
