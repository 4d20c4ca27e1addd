/*
 * Holds a license's holder details, an integer per licensable module and an optional expiration
 * date, plus two computed properties that Newtonsoft.Json leaves out when serializing.
 */
using Newtonsoft.Json;
using System;

namespace TALDAREN.Controllers.License
{
    public class License
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Company { get; set; }
        public string EmailAddress { get; set; }
        public int Addresses { get; set; }
        public int Acquisition { get; set; }
        public int Projects { get; set; }
        public int ProjectPerformance { get; set; }
        public int Links { get; set; }
        public int DailyReports { get; set; }
        public int ConcreteReports { get; set; }
        public int Deficiencies { get; set; }
        public int Photos { get; set; }
        public int Meetings { get; set; }
        public int Drawings { get; set; }
        public int Time { get; set; }
        public int Todo { get; set; }
        public int Schedules { get; set; }
        public int QC { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public bool IsActive { get; set; }
        public string UpgradesLimitedToVersion { get; set; }
        /// <summary>
        /// A null expiration date is what makes a license unlimited.
        /// </summary>
        [JsonIgnore]
        public bool IsUnlimited { get { return ExpirationDate == null; } }
        /// <summary>
        /// With an expiration date set, IsUnlimited is false, so the result depends only on that
        /// date being later than the current local time, whatever IsActive says; without one, the
        /// license must also be active.
        /// </summary>
        [JsonIgnore]
        public bool IsValid { get { return (IsActive && IsUnlimited) || ExpirationDate.Value > DateTime.Now; } }
    }
}
