/*
 * Describes a trade with an optional icon, sorted by name rather than by Order.
 */
using System;

namespace TALDAREN.Controllers.DTO
{
    public class QCTradeDTO : DTOBase, IComparable<QCTradeDTO>
    {
        public string Name { get; set;  }
        
        public int Order { get; set;  }

        public byte[] Icon { get; set;  }

        public string IconFileName { get; set;  }

        /// <summary>
        /// A null other sorts first, a null Name sorts before any name and two null names compare
        /// equal.
        /// </summary>
        public int CompareTo(QCTradeDTO other)
        {
            if (other == null)
                return 1;
            if (other.Name == null)
                return Name == null ? 0 : 1;
            if (Name == null)
                return -1;
            return Name.CompareTo(other.Name);
        }
    }
}
