/*
 * Holds one day's site report: the day, the weather, the working hours, the worker total,
 * comments, and lists of machines, deliveries, disruptions, instructions, deficiencies, meetings,
 * photos, workers and work items. Each detail row carries its own Day and company, so
 * DailyReportCompany can group the same row types per company across several days. All lists are
 * created empty with each object and have no setters.
 */
using System;
using System.Collections.Generic;

namespace TALDAREN.Controllers.Reports.DTO
{
    public class DailyReport : IDailyReportFilterable
    {
        public string Comments { get; set; }
        public string CommentsByClient { get; set; }
        /// <summary>
        /// Day is a non-nullable DateTime and reads DateTime.MinValue if never set. Number and the
        /// weather figures are nullable and stay null when not recorded.
        /// </summary>
        public DateTime Day { get; set; }
        public int? Number { get; set; }
        public int? Precipitation { get; set; }
        public int? TemperatureMax { get; set; }
        public int? TemperatureMin { get; set; }
        public int TotalWorkers { get; set; }
        public string Weather { get; set; }
        public bool WeatherCausedDelay { get; set; }
        public int? WindSpeed { get; set; }
        /// <summary>
        /// Work times are nullable TimeSpan values, so a report without recorded hours leaves them
        /// null rather than zero.
        /// </summary>
        public TimeSpan? WorkTimeEnd { get; set; }
        public TimeSpan? WorkTimeStart { get; set; }
		
		public List<MachineOperation> MachineOperations { get; } = new List<MachineOperation>();

		public List<MaterialDelivery> MaterialDeliveries { get; } = new List<MaterialDelivery>();
		
		public List<DailyReportDistortion> Distortions { get; } = new List<DailyReportDistortion>();
		public List<Instruction> Instructions { get; } = new List<Instruction>();
		public List<Deficiency> Deficiencies { get; } = new List<Deficiency>();
		
		public List<Meeting> Meetings { get; } = new List<Meeting>();
		
		public List<Photo> Photos { get; } = new List<Photo>();
		public List<Worker> Workers { get; } = new List<Worker>();
		public List<WorkItem> WorkItems { get; } = new List<WorkItem>();
	}

	public class MachineOperation
    {
		public DateTime Day { get; set; }
		public string Company { get; set; }
		public string Responsibility { get; set; }

		public double? Hours { get; set; }
		public string Machine { get; set; }
		public int Number { get; set; }
	}

	public class MaterialDelivery
    {
		public DateTime Day { get; set; }

		public string Company { get; set; }

		public string Responsibility { get; set; }
		
		public double? Quantity { get; set; }
		
		public string Comment { get; set; }

		public string Material { get; set; }
		public string Unit { get; set; }
    }

	public class DailyReportDistortion
    {
		public string Activity { get; set; }
		public string Delay { get; set; }
		public string Description { get; set; }
	}

	public class Instruction
    {
		public string Company { get; set; }
		public string Employee { get; set; }
		public string Description { get; set; }
	}

	public class Worker
	{
		public DateTime Day { get; set; }
		public string Company { get; set; }
		public string Responsibility { get; set; }
		
		public int Craftsmen { get; set; }
		public int Foremen { get; set; }
		public int Helpers { get; set; }
		public int Machinists { get; set; }
		public int Others { get; set; }
		public int SiteManagers { get; set; }
		public int Supervisors { get; set; }
		/// <summary>
		/// TotalWorkers is stored beside the separate counts and is not summed from them in this
		/// class.
		/// </summary>
		public int TotalWorkers { get; set; }
		public int Workers { get; set; }
	}

	public class WorkItem
	{
		public DateTime Day { get; set; }
		public string Company { get; set; }

		public string Responsibility { get; set; }
		
		public string Description { get; set; }
		public string WBSItem { get; set; }
		public string Location { get; set; }
	}

	/// <summary>
	/// Uses the same Worker, WorkItem, MaterialDelivery and MachineOperation types as DailyReport,
	/// so a single row object can appear both in a report's list and in a company's list.
	/// </summary>
	public class DailyReportCompany : ICompanyFilterable
    {
		public string Name { get; set; }
		public List<Worker> Workers { get; } = new List<Worker>();
		public List<WorkItem> WorkItems { get; } = new List<WorkItem>();
		public List<MaterialDelivery> MaterialDeliveries { get; } = new List<MaterialDelivery>();
		public List<MachineOperation> MachineOperations { get; } = new List<MachineOperation>();
	}
}
