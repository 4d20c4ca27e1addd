/*
 * Holds defects for reports, with who caused them, their status trail and their photos, plus a
 * company record that lists the defects assigned to that company. Deficiency carries its current
 * status directly, each DeficiencyCauser carries a status for one company, and History keeps dated
 * entries. Nothing here keeps these three in step.
 */
using System;
using System.Collections.Generic;

namespace TALDAREN.Controllers.Reports.DTO
{
    public class Deficiency
    {
        public string Comments { get; set; }
        public string DeficiencyType { get; set; }
        public string Description { get; set; }
		/// <summary>
		/// EnteredByClient and IsSafetyIssue are plain flags that read false when unset.
		/// EstimatedCosts is nullable, so an unknown cost stays null.
		/// </summary>
		public bool EnteredByClient { get; set; }
		public decimal? EstimatedCosts { get; set; }
		public bool IsSafetyIssue { get; set; }
		public string WBSItem { get; set; }
        public string Location { get; set; }
        public int? Number { get; set; }
        public string Occasion { get; set; }
        public string Status { get; set; }
        public DateTime? StatusDate { get; set; }
		public DateTime? Deadline { get; set; }
        public string StatusEnteredBy { get; set; }
		public DateTime? DateEntered { get; set; }
		public string EnteredBy { get; set; }
		public string StatusComment { get; set; }
		public List<DeficiencyCauser> Causers { get; } = new List<DeficiencyCauser>();
		public List<DeficiencyHistoryItem> History { get; } = new List<DeficiencyHistoryItem>();
		public List<Photo> Photos { get; } = new List<Photo>();
    }

    public class DeficiencyHistoryItem
    {
		/// <summary>
		/// History entries have a non-nullable Date, which reads DateTime.MinValue if never set,
		/// while their Deadline is nullable.
		/// </summary>
		public DateTime Date { get; set; }
		public string Employee { get; set; }
		public string Comment { get; set; }
		public string Status { get; set; }
		public string Company { get; set; }
		public DateTime? Deadline { get; set; }
	}

	public class DeficiencyCauser
    {
        public string Company { get; set; }
        public string Status { get; set; }
		public string StatusEnteredBy { get; set; }
		public DateTime? StatusDate { get; set; }
		public DateTime? StatusDeadline { get; set; }
		public string StatusComment { get; set; }
	}

	public class DeficiencyCompany
	{
		public string Name { get; set; }
		public string Address1 { get; set; }
		public string Address2 { get; set; }
		public string Address3 { get; set; }
		public string Street { get; set; }
		public string Zip { get; set; }
		public string Town { get; set; }
		public List<Deficiency> Deficiencies { get; } = new List<Deficiency>();
	}
}
