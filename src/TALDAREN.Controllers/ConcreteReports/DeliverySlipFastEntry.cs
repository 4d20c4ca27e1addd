/*
 * Plain data holder for one quick-entry delivery slip: its date, optional time window, slip
 * number, quantity, temperature, and concrete type name and ID.
 */
using TALDAREN.Model;
using System;

namespace TALDAREN.Controllers.ConcreteReports
{
    public class DeliverySlipFastEntry
    {
        public DateTime Date { get; set; }
        public DateTime? From { get; set; }
        public DateTime? To { get; set; }
        public string SlipNumber { get; set; }
        public double Quantity { get; set; }
        public double ConcreteTemperature { get; set; }
        public string ConcreteType { get; set; }
        /// <summary>
        /// Starts at -1, not 0, until a type ID is assigned.
        /// </summary>
        public int ConcreteTypeID { get; set; } = -1;
    }
}
