/*
 * Concrete reports: the concretes of the suppliers.
 */
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<Concrete> Concretes { get; set; }
    }

    public partial class Concrete
    {
        public int ID { get; set; }
        public string Number { get; set; }
        /// <summary>The name of a ConcreteSpecification value.</summary>
        public string ConcreteSpecification { get; set; }
        public virtual Company Company { get; set; }
    }
}
