/*
 * Keeps a project's register of concrete types. Reads return either the current project's
 * concretes or every concrete, sorted by company name and then number. New or copied entries are
 * added to the context here but never saved. Copying a concrete into the project also makes sure
 * the project has a company link to its supplier. Concretes with no project ID are the source for
 * the supplier list.
 */
using TALDAREN.Model;
using System.Collections.Generic;
using System.Linq;

namespace TALDAREN.Controllers.ConcreteReports {
	public class ConcreteRegisterController : ProjectController {

		public ConcreteRegisterController(int projectID, string userName) : base(projectID, userName) { }


		/// <summary>
		/// Editing depends only on the Concrete_Register right as reported by the base class.
		/// </summary>
		public bool CanEdit() {
			return HasRight(Rights.Concrete_Register);
		}

		/// <summary>
		/// Filters to the controller's project, then sorts by supplier name and then by Number, so
		/// concretes from one supplier appear together.
		/// </summary>
		public List<Concrete> GetConcretes() {
			var query = context.Concretes
				.Where(x => x.ProjectID == projectID)
				.OrderBy(x => x.Company.Name).ThenBy(x => x.Number);

			return Executor.GetList(query);
		}

		/// <summary>
		/// Looks up by primary key across all projects and returns null when no row matches.
		/// </summary>
		private Concrete GetConcrete(int concreteID) {
			var query = context.Concretes
				.Where(x => x.ID == concreteID);
			return Executor.GetFirstOrDefault(query);
		}

		/// <summary>
		/// Has no project filter and returns concretes of every project, plus those with no project
		/// ID, using the same ordering as GetConcretes.
		/// </summary>
		public List<Concrete> GetAllConcretes() {
			var query = context.Concretes.OrderBy(x => x.Company.Name).ThenBy(x => x.Number);
			return Executor.GetList(query);
		}

		/// <summary>
		/// The new concrete is only added to the context, and the caller has to save it. Its
		/// specification always starts as Certification.
		/// </summary>
		public Concrete AddConcrete(Company company) {
			var concrete = new Concrete {
				Company = company,
				ConcreteSpecification = ConcreteSpecification.Certification.ToString(),
				ProjectID = projectID,
			};
			context.Concretes.Add(concrete);
			return concrete;
		}

		public void DeleteConcrete(Concrete item) {
			DeleteItem(item, context.Concretes);
		}

		public void RefreshConcrete(Concrete item) {
			RefreshItem(item, context.Concretes);
		}

		/// <summary>
		/// Builds a new concrete in this project with the source's supplier and technical values.
		/// The source's ID is not copied, so a separate row results. ConcreteSpecification is not
		/// copied either and keeps the Certification value set by AddConcrete.
		/// </summary>
		public Concrete CopyConcreteToProject(int concreteID) {
            var fromConcrete = GetConcrete(concreteID);
			var concrete = AddConcrete(fromConcrete.Company);
			var projectSupplierQuery = context.ProjectCompanies
				.Where(x => x.ProjectID == this.ProjectID && x.CompanyID == fromConcrete.CompanyID);

			var projSup = Executor.GetFirstOrDefault(projectSupplierQuery);
			// A supplier link is created only when this project has no ProjectCompany for the
			// source's company. Its category comes from the company and its responsibility is set
			// to Supplier.
			if (projSup == null) {
				projSup = new ProjectCompany {
					ProjectID = this.ProjectID,
					Company = fromConcrete.Company,
					Category = fromConcrete.Company.Category,
					Responsibility = ResX.TALDAREN.Supplier
				};
				context.ProjectCompanies.Add(projSup);
			}

			// The property values are copied one by one, so any property missing from this list
			// keeps its default on the copy.
			concrete.Company = fromConcrete.Company;
			concrete.ProjectID = projectID;
			concrete.Additives = fromConcrete.Additives;
			concrete.Admixtures = fromConcrete.Admixtures;
			concrete.AggregateKind = fromConcrete.AggregateKind;
			concrete.CementKind = fromConcrete.CementKind;
			concrete.ChlorideClass = fromConcrete.ChlorideClass;
			concrete.ConcreteKind = fromConcrete.ConcreteKind;
			concrete.ConsistencyClass = fromConcrete.ConsistencyClass;
			concrete.ExpositionClass = fromConcrete.ExpositionClass;
			concrete.FieldOfApplication = fromConcrete.FieldOfApplication;
			concrete.FreshConcreteTemperature = fromConcrete.FreshConcreteTemperature;
			concrete.MaxGrainSize = fromConcrete.MaxGrainSize;
			concrete.ModulusOfElasticity = fromConcrete.ModulusOfElasticity;
			concrete.MoistureClass = fromConcrete.MoistureClass;
			concrete.MonitoringClass = fromConcrete.MonitoringClass;
			concrete.Number = fromConcrete.Number;
			concrete.OtherTechnicalRequirements = fromConcrete.OtherTechnicalRequirements;
			concrete.PerformanceClass = fromConcrete.PerformanceClass;
			concrete.RawDensityClass = fromConcrete.RawDensityClass;
			concrete.RawDensityTargetHeavyConcrete = fromConcrete.RawDensityTargetHeavyConcrete;
			concrete.ReqFrostResistance = fromConcrete.ReqFrostResistance;
			concrete.SplittingTensileStrength = fromConcrete.SplittingTensileStrength;
			concrete.StrengthClass = fromConcrete.StrengthClass;
			concrete.StrengthDevelopment = fromConcrete.StrengthDevelopment;
			concrete.TemperatureDevelopment = fromConcrete.TemperatureDevelopment;
			concrete.TensileStrength = fromConcrete.TensileStrength;
			concrete.TestAge = fromConcrete.TestAge;
			concrete.WaterPenetrationResistance = fromConcrete.WaterPenetrationResistance;

			return concrete;
		}

		/// <summary>
		/// Lists each distinct company that owns at least one concrete with a null ProjectID,
		/// ordered by name.
		/// </summary>
		public List<Company> GetAllSuppliers() {
			var query = context.Concretes
				.Where(x => x.ProjectID == null)
				.Select(x => x.Company)
				.Distinct()
				.OrderBy(x => x.Name);
			return Executor.GetList(query);
		}
	}
}
