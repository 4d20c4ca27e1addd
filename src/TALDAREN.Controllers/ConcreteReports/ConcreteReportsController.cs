namespace TALDAREN.Controllers.ConcreteReports
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data.Entity;
	using System.Linq;
	using TALDAREN.Model;
	using Configuration;

	/// <summary>
	/// Controller for the concrete reports of a project.
	/// </summary>
	/// <seealso cref="ProjectController" />
	public class ConcreteReportsController : ProjectController
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ConcreteReportsController"/> class.
		/// </summary>
		/// <param name="connectionManager">The connection manager.</param>
		/// <param name="projectID">The project identifier.</param>
		/// <param name="userName">The user name.</param>
		public ConcreteReportsController(ConnectionManager connectionManager, int projectID, string userName)
			:
			base(connectionManager, projectID, userName)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConcreteReportsController"/> class.
		/// </summary>
		/// <param name="projectID">The project identifier.</param>
		/// <param name="userName">The user name.</param>
		public ConcreteReportsController(int projectID, string userName)
			:
			base(projectID, userName)
		{
		}

		#endregion

		#region Rights

		/// <summary>
		/// Can edit?
		/// </summary>
		/// <returns>Is the logged user right Concrete editing?</returns>
		public bool CanEdit()
		{
			return HasRight(Rights.ConcreteEditing);
		}

		/// <summary>
		/// Can print?
		/// </summary>
		/// <returns>Is the logged user right Concrete printing?</returns>
		public bool CanPrint()
		{
			return HasRight(Rights.ConcretePrint);
		}

		#endregion

		#region Concrete Placement

		/// <summary>
		/// Gets the concrete placements.
		/// </summary>
		/// <returns>List of concrete placements for the current project</returns>
		public List<ConcretePlacement> GetConcretePlacements()
		{
			IQueryable<ConcretePlacement> query = context.ConcretePlacements.Include(x => x.DeliverySlips.Select(y => y.DeliverySlip))
				.Include(x => x.Curings)
				.OrderBy(x => x.PlacementDate).Where(x => x.ProjectID == projectID);

			return Executor.GetList(query);
		}

		/// <summary>
		/// Gets the concrete placement.
		/// </summary>
		/// <param name="id">The ID.</param>
		/// <returns>Returns the concrete placement item</returns>
		public ConcretePlacement GetConcretePlacement(int id)
		{
			IQueryable<ConcretePlacement> query = context.ConcretePlacements.Include(x => x.DeliverySlips.Select(y => y.DeliverySlip))
				.Include(x => x.Curings)
				.Where(x => x.ID == id);

			return Executor.GetFirstOrDefault(query);
		}

		/// <summary>
		/// Loads the concrete placement details.
		/// </summary>
		/// <param name="items">The items.</param>
		public void LoadConcretePlacementDetails(List<ConcretePlacement> items)
		{
			if (items == null || items.Count == 0)
			{
				return;
			}

			List<int> ids = items.ConvertAll(x => x.ID);
			IQueryable<ConcretePlacement> query = context.ConcretePlacements.Include(x => x.Curings)
				.Include(x => x.DeliverySlips.Select(y => y.DeliverySlip))
				.Include(x => x.Tests)
				.Where(x => ids.Contains(x.ID));

			Executor.GetList(query);
		}

		/// <summary>
		/// Adds the concrete placement.
		/// </summary>
		/// <param name="day">Date of placement</param>
		/// <returns>New concrete placement</returns>
		public ConcretePlacement AddConcretePlacement(DateTime day)
		{
			ConcretePlacement result = new ConcretePlacement
			{
				PlacementDate = day.Date,
				ProjectID = projectID
			};
			context.ConcretePlacements.Add(result);

			return result;
		}

		/// <summary>
		/// Deletes the concrete placement.
		/// </summary>
		/// <param name="item">Item to delete</param>
		public void DeleteConcretePlacement(ConcretePlacement item)
		{
			LoadConcretePlacementDetails(new List<ConcretePlacement> { item });

			var association = context.ConcretePlacementDeliverySlips.Where(x => x.Placement.ID == item.ID);

			foreach (ConcretePlacementDeliverySlip association_for_item in association.ToList())
			{
				if (context.ConcretePlacementDeliverySlips.Count(x => x.DeliverySlip.ID == association_for_item.DeliverySlip.ID) > 1)
				{
					context.ConcretePlacementDeliverySlips.Remove(association_for_item);
				}
				else
				{
					DeleteDeliverySlip(association_for_item.DeliverySlip);
				}
			}

			item.Tests.ToList().ForEach(x => DeleteTest(x));
			DeleteItem(item, context.ConcretePlacements);
		}

		/// <summary>
		/// Refreshes the concrete placement.
		/// </summary>
		/// <param name="item">Concrete placement to refresh</param>
		public void RefreshConcretePlacement(ConcretePlacement item)
		{
			RefreshItem(item, context.ConcretePlacements);
			context.ReloadCollection(item, x => x.Tests);
			context.ReloadCollection(item, x => x.Curings);
			context.ReloadCollection(item, x => x.DeliverySlips);
		}

		/// <summary>
		/// Gets the construction elements.
		/// </summary>
		/// <returns>List of construction elements</returns>
		public List<string> GetConstructionElements()
		{
			IQueryable<string> query = context.ConcretePlacements.OrderBy(x => x.ConstructionElement).Where(x => x.ProjectID == ProjectID)
				.Select(x => x.ConstructionElement).Distinct();

			return Executor.GetList(query);
		}

		/// <summary>
		/// Gets the delivery slips.
		/// </summary>
		/// <param name="placement">Concrete placement</param>
		/// <returns>
		/// List of all delivery slips related to concrete placement
		/// </returns>
		public List<ConcreteDeliverySlip> GetDeliverySlips(ConcretePlacement placement = null)
		{
			IQueryable<ConcreteDeliverySlip> query = context.ConcreteDeliverySlips.Include(x => x.Additives)
				.Include(x => x.Admixtures)
				.Include(x => x.Aggregates)
				.Include(x => x.Cements)
				.Include(x => x.Waters)
				.Include(x => x.Supplier)
				.Include(x => x.Placements.Select(y => y.Placement));
			
			query = placement != null ? query.Where(x => x.Placements.Any(y => y.Placement.ID == placement.ID)) : query.Where(x => x.ProjectID == projectID);

			return Executor.GetList(query);
		}

		/// <summary>
		/// Loads the delivery slip details.
		/// </summary>
		/// <param name="items">The items.</param>
		public void LoadDeliverySlipDetails(List<ConcreteDeliverySlip> items)
		{
			if (items == null || items.Count == 0)
			{
				return;
			}

			List<int> ids = items.ConvertAll(x => x.ID);
			IQueryable<ConcreteDeliverySlip> query = context.ConcreteDeliverySlips.Include(x => x.Additives)
				.Include(x => x.Admixtures)
				.Include(x => x.Aggregates)
				.Include(x => x.Cements)
				.Include(x => x.Waters)
				.Include(x => x.Supplier)
				.Include(x => x.Placements.Select(y => y.Placement))
				.Where(x => ids.Contains(x.ID));

			Executor.GetList(query);
		}

		/// <summary>
		/// Gets the delivery slip.
		/// </summary>
		/// <param name="id">The ID.</param>
		/// <returns>Delivery slip with filled details</returns>
		public ConcreteDeliverySlip GetDeliverySlip(int id)
		{
			IQueryable<ConcreteDeliverySlip> query = context.ConcreteDeliverySlips
				.Include(x => x.Placements.Select(y => y.Placement))
				.Include(x => x.Supplier)
				.Where(x => x.ID == id);

			return Executor.GetFirstOrDefault(query);
		}

		/// <summary>
		/// Adds the delivery slip.
		/// </summary>
		/// <param name="placement">Placement</param>
		/// <returns>New delivery slip</returns>
		public ConcreteDeliverySlip AddDeliverySlip(ConcretePlacement placement)
		{
			ConcreteDeliverySlip result = new ConcreteDeliverySlip();

			if (placement.Concrete != null)
			{
				CopyDataFromConcreteType(result, placement.Concrete);
			}

			result.ProjectID = ProjectID;
			result.DeliveryDate = placement.PlacementDate;
			if (placement.Concrete != null)
			{
				result.Supplier = placement.Concrete.Company;
				result.ConcreteType = placement.Concrete.Number;
				result.ConcreteSpecification = placement.Concrete.ConcreteSpecification;
			}

			if (result.ConcreteSpecification == null)
			{
				result.ConcreteSpecification = ConcreteSpecification.Specification.ToString();
			}

			context.ConcreteDeliverySlips.Add(result);

			ConcretePlacementDeliverySlip association = new ConcretePlacementDeliverySlip
			{
				DeliverySlip = result,
				Placement = placement
			};
			context.ConcretePlacementDeliverySlips.Add(association);

			return result;
		}

		/// <summary>
		/// Assign delivery slip to placement.
		/// </summary>
		/// <param name="placement">Concrete placement</param>
		/// <param name="deliverySlip">Delivery slip which will be assigned to placement</param>
		/// <returns>New association between placement and delivery slip</returns>
		public ConcretePlacementDeliverySlip AssignDeliverySlipToPlacement(ConcretePlacement placement,
			ConcreteDeliverySlip deliverySlip)
		{
			ConcretePlacementDeliverySlip result = new ConcretePlacementDeliverySlip
			{
				DeliverySlip = deliverySlip,
				Placement = placement
			};

			context.ConcretePlacementDeliverySlips.Add(result);
			return result;
		}

		/// <summary>
		/// Remove Delivery slip from Placement
		/// </summary>
		/// <param name="placement">Concrete placement</param>
		/// <param name="deliverySlip">Delivery slip</param>
		public void RemoveDeliverySlipFromPlacement(ConcretePlacement placement, ConcreteDeliverySlip deliverySlip)
		{
			LoadDeliverySlipDetails(new List<ConcreteDeliverySlip> { deliverySlip });

			var association = deliverySlip.Placements.ToList();
			ConcretePlacementDeliverySlip real_association = association.FirstOrDefault(x => x.Placement == placement);

			if (association.Count == 1)
			{
				context.ConcretePlacementDeliverySlips.Remove(real_association);
				DeleteDeliverySlip(deliverySlip);
			}
			else
			{
				double subtract_procent = 1 - real_association.Percent;

				foreach (ConcretePlacementDeliverySlip real_association_item in association)
				{
					if (real_association_item.Placement == placement)
					{
						context.ConcretePlacementDeliverySlips.Remove(real_association_item);
					}
					else
					{
						real_association_item.Percent /= subtract_procent;
					}
				}
			}
		}

		/// <summary>
		/// Deletes the delivery slip.
		/// </summary>
		/// <param name="item">Item to delete</param>
		public void DeleteDeliverySlip(ConcreteDeliverySlip item)
		{
			LoadDeliverySlipDetails(new List<ConcreteDeliverySlip> { item });

			var placements = item.Placements.ToList();
			foreach (ConcretePlacementDeliverySlip placement in placements)
			{
				DeleteItem(placement, context.ConcretePlacementDeliverySlips);
			}

			item.Additives.ToList().ForEach(x => DeleteAdditive(x));
			item.Admixtures.ToList().ForEach(x => DeleteAdmixture(x));
			item.Aggregates.ToList().ForEach(x => DeleteAggregate(x));
			item.Cements.ToList().ForEach(x => DeleteCement(x));
			item.Waters.ToList().ForEach(x => DeleteWater(x));

			DeleteItem(item, context.ConcreteDeliverySlips);
		}

		/// <summary>
		/// Refreshes the delivery slip.
		/// </summary>
		/// <param name="item">Delivery slip to refresh</param>
		public void RefreshDeliverySlip(ConcreteDeliverySlip item)
		{
			RefreshItem(item, context.ConcreteDeliverySlips);
			context.ReloadCollection(item, x => x.Tests);
			context.ReloadCollection(item, x => x.Additives);
			context.ReloadCollection(item, x => x.Admixtures);
			context.ReloadCollection(item, x => x.Aggregates);
			context.ReloadCollection(item, x => x.Cements);
			context.ReloadCollection(item, x => x.Waters);
		}

		/// <summary>
		/// Adds the delivery slips.
		/// </summary>
		/// <param name="items">The items.</param>
		/// <param name="placement">The placement.</param>
		/// <returns>List of newly added delivery slips</returns>
		public List<ConcreteDeliverySlip> AddDeliverySlips(ObservableCollection<DeliverySlipFastEntry> items, ConcretePlacement placement)
		{
			List<ConcreteDeliverySlip> result = new List<ConcreteDeliverySlip>();
			foreach (DeliverySlipFastEntry item in items)
			{
				ConcreteDeliverySlip new_d_slip = AddDeliverySlip(placement);
				AssignConcreteValues(new_d_slip, item);
				result.Add(new_d_slip);
			}

			return result;
		}

		private void AssignConcreteValues(ConcreteDeliverySlip deliverySlip, DeliverySlipFastEntry item)
		{
			var concrete = GetConcrete(item.ConcreteTypeID);
			if (concrete != null)
			{
				deliverySlip.ConcreteType = concrete.Number;
				deliverySlip.Supplier = concrete.Company;
				if (!string.IsNullOrWhiteSpace(concrete.ChlorideClass))
				{
					deliverySlip.ChlorideContent = ConcreteData.Instance.ChlorideClasses
						.FirstOrDefault(x => x.Name.ToLower() == concrete.ChlorideClass.ToLower())?.Maximum;
				}
				deliverySlip.PressureStrengthClass = concrete.ConcreteKind;
				deliverySlip.TargetConsistencyClass = concrete.ConsistencyClass;
				deliverySlip.ExpositionClass = concrete.ExpositionClass;
				deliverySlip.NominalMaximumGrainSize = concrete.MaxGrainSize?.ToString();
				deliverySlip.MoistureClass = concrete.MoistureClass;
				deliverySlip.RawDensityClass = concrete.RawDensityClass;
				deliverySlip.TestAge = concrete.TestAge?.ToString();
                deliverySlip.StrengthDevelopment = concrete.StrengthDevelopment;
            }

            deliverySlip.DeliveryDate = item.Date;
			deliverySlip.UnloadingStarted = item.From;
			deliverySlip.UnloadingFinished = item.To;
			deliverySlip.DeliverySlipQuantity = item.Quantity;
			deliverySlip.SlipNumber = item.SlipNumber;
			deliverySlip.ConcreteTemperature = item.ConcreteTemperature;
		}

		#endregion

		#region Water
		/// <summary>
		/// Gets the delivery slip water.
		/// </summary>
		/// <param name="deliverySlip">Delivery slip</param>
		/// <returns>
		/// List of water which contains in delivery slip
		/// </returns>
		public List<ConcreteWater> GetWaters(ConcreteDeliverySlip deliverySlip)
		{
			IQueryable<ConcreteWater> query = context.ConcreteWaters.Where(x => x.DeliverySlip.ID == deliverySlip.ID);

			return Executor.GetList(query);
		}

		/// <summary>
		/// Adds the water.
		/// </summary>
		/// <param name="deliverySlip">Delivery slip</param>
		/// <returns>New delivery slip water</returns>
		public ConcreteWater AddWater(ConcreteDeliverySlip deliverySlip)
		{
			ConcreteWater result = new ConcreteWater
			{
				DeliverySlip = deliverySlip
			};
			deliverySlip.Waters.Add(result);
			context.ConcreteWaters.Add(result);

			return result;
		}

		/// <summary>
		/// Deletes the water.
		/// </summary>
		/// <param name="item">Item to delete</param>
		public void DeleteWater(ConcreteWater item)
		{
			DeleteItem(item, context.ConcreteWaters);
		}
		#endregion

		#region Cement
		/// <summary>
		/// Gets the delivery slip cement.
		/// </summary>
		/// <param name="deliverySlip">Delivery slip</param>
		/// <returns>
		/// List of cement which contains in delivery slip
		/// </returns>
		public List<ConcreteCement> GetCements(ConcreteDeliverySlip deliverySlip)
		{
			IQueryable<ConcreteCement> query = context.ConcreteCements.Where(x => x.DeliverySlip.ID == deliverySlip.ID);

			return Executor.GetList(query);
		}

		/// <summary>
		/// Adds the cement.
		/// </summary>
		/// <param name="deliverySlip">Delivery slip</param>
		/// <returns>New delivery slip cement</returns>
		public ConcreteCement AddCement(ConcreteDeliverySlip deliverySlip)
		{
			ConcreteCement result = new ConcreteCement
			{
				DeliverySlip = deliverySlip
			};

			deliverySlip.Cements.Add(result);
			context.ConcreteCements.Add(result);

			return result;
		}

		/// <summary>
		/// Deletes the cement.
		/// </summary>
		/// <param name="item">Item to delete</param>
		public void DeleteCement(ConcreteCement item)
		{
			DeleteItem(item, context.ConcreteCements);
		}
		#endregion

		#region Additive
		/// <summary>
		/// Gets the delivery slip additive.
		/// </summary>
		/// <param name="deliverySlip">Delivery slip</param>
		/// <returns>
		/// List of additive which contains in delivery slip
		/// </returns>
		public List<ConcreteAdditive> GetAdditives(ConcreteDeliverySlip deliverySlip)
		{
			IQueryable<ConcreteAdditive> query = context.ConcreteAdditives.Where(x => x.DeliverySlip.ID == deliverySlip.ID);

			return Executor.GetList(query);
		}

		/// <summary>
		/// Adds the additive.
		/// </summary>
		/// <param name="deliverySlip">Delivery slip</param>
		/// <returns>New delivery slip additive</returns>
		public ConcreteAdditive AddAdditive(ConcreteDeliverySlip deliverySlip)
		{
			ConcreteAdditive result = new ConcreteAdditive
			{
				DeliverySlip = deliverySlip
			};

			deliverySlip.Additives.Add(result);
			context.ConcreteAdditives.Add(result);

			return result;
		}

		/// <summary>
		/// Deletes the additive.
		/// </summary>
		/// <param name="item">Item to delete.</param>
		public void DeleteAdditive(ConcreteAdditive item)
		{
			DeleteItem(item, context.ConcreteAdditives);
		}
		#endregion

		#region Admixture
		/// <summary>
		/// Gets the delivery slip admixture.
		/// </summary>
		/// <param name="deliverySlip">Delivery slip</param>
		/// <returns>
		/// List of admixture which contains in delivery slip
		/// </returns>
		public List<ConcreteAdmixture> GetAdmixtures(ConcreteDeliverySlip deliverySlip)
		{
			IQueryable<ConcreteAdmixture> query = context.ConcreteAdmixtures.Where(x => x.DeliverySlip.ID == deliverySlip.ID);

			return Executor.GetList(query);
		}

		/// <summary>
		/// Adds the admixture.
		/// </summary>
		/// <param name="deliverySlip">Delivery slip</param>
		/// <returns>New delivery slip admixture</returns>
		public ConcreteAdmixture AddAdmixture(ConcreteDeliverySlip deliverySlip)
		{
			ConcreteAdmixture result = new ConcreteAdmixture
			{
				DeliverySlip = deliverySlip
			};

			deliverySlip.Admixtures.Add(result);
			context.ConcreteAdmixtures.Add(result);

			return result;
		}

		/// <summary>
		/// Deletes the admixture.
		/// </summary>
		/// <param name="item">Item to delete</param>
		public void DeleteAdmixture(ConcreteAdmixture item)
		{
			DeleteItem(item, context.ConcreteAdmixtures);
		}
		#endregion

		#region Aggregate
		/// <summary>
		/// Gets the delivery slip aggregate.
		/// </summary>
		/// <param name="deliverySlip">Delivery slip</param>
		/// <returns>
		/// List of aggregate which contains in delivery slip
		/// </returns>
		public List<ConcreteAggregate> GetAggregates(ConcreteDeliverySlip deliverySlip)
		{
			IQueryable<ConcreteAggregate> query = context.ConcreteAggregates.Where(x => x.DeliverySlip.ID == deliverySlip.ID);

			return Executor.GetList(query);
		}

		/// <summary>
		/// Adds the aggregate.
		/// </summary>
		/// <param name="deliverySlip">Delivery slip</param>
		/// <returns>New delivery slip Aggregate</returns>
		public ConcreteAggregate AddAggregate(ConcreteDeliverySlip deliverySlip)
		{
			ConcreteAggregate result = new ConcreteAggregate
			{
				DeliverySlip = deliverySlip
			};

			deliverySlip.Aggregates.Add(result);
			context.ConcreteAggregates.Add(result);

			return result;
		}

		/// <summary>
		/// Deletes the aggregate.
		/// </summary>
		/// <param name="item">Item.</param>
		public void DeleteAggregate(ConcreteAggregate item)
		{
			DeleteItem(item, context.ConcreteAggregates);
		}
		#endregion

		#region Tests

		/// <summary>
		/// Gets the tests.
		/// </summary>
		/// <param name="placement">Specified concrete placement</param>
		/// <param name="deliverySlip">Specified delivery slip</param>
		/// <returns>List of tests</returns>
		public List<ConcreteTest> GetTests(ConcretePlacement placement = null, ConcreteDeliverySlip deliverySlip = null)
		{
			IQueryable<ConcreteTest> query = context.ConcreteTests.AsQueryable();
			if (placement == null && deliverySlip == null)
			{
				query = query.Where(x => x.Placement.ProjectID == ProjectID);
			}
			else
			{
				if (placement != null)
				{
					query = query.Where(x => x.PlacementID == placement.ID);
				}

				if (deliverySlip != null)
				{
					query = query.Where(x => x.DeliverySlipID == deliverySlip.ID);
				}
			}

			query = query.OrderBy(x => x.SampleTaken);
			return Executor.GetList(query);
		}

		/// <summary>
		/// Gets the test.
		/// </summary>
		/// <param name="ID">The test identifier.</param>
		/// <returns>Specified test</returns>
		public ConcreteTest GetTest(int ID)
		{
			IQueryable<ConcreteTest> query = context.ConcreteTests.Where(x => x.ID == ID);
			return Executor.GetFirstOrDefault(query);
		}

		/// <summary>
		/// Adds the test.
		/// </summary>
		/// <param name="placement">Concrete placement</param>
		/// <param name="deliverySlip">Delivery slip</param>
		/// <returns>New test</returns>
		public ConcreteTest AddTest(ConcretePlacement placement, ConcreteDeliverySlip deliverySlip)
		{
			ConcreteTest result = new ConcreteTest
			{
				DeliverySlip = deliverySlip,
				Placement = placement
			};

			deliverySlip.Tests.Add(result);
			placement.Tests.Add(result);
			context.ConcreteTests.Add(result);

			return result;
		}

		/// <summary>
		/// Deletes the test.
		/// </summary>
		/// <param name="item">Test item to delete</param>
		public void DeleteTest(ConcreteTest item)
		{
			DeleteItem(item, context.ConcreteTests);
		}

		/// <summary>
		/// Refreshes the test.
		/// </summary>
		/// <param name="item">Item to refresh</param>
		public void RefreshTest(ConcreteTest item)
		{
			RefreshItem(item, context.ConcreteTests);
		}

		#endregion

		#region Concrete Type
		/// <summary>
		/// Gets the concrete types.
		/// </summary>
		/// <returns>List of concrete types for the current project</returns>
		public List<Concrete> GetConcretes()
		{
			IOrderedQueryable<Concrete> query = context.Concretes.Where(x => x.ProjectID == projectID)
				.OrderBy(x => x.Company.Name).ThenBy(x => x.Number);

			return Executor.GetList(query);
		}

		/// <summary>
		/// Gets the concrete.
		/// </summary>
		/// <param name="id">The ID.</param>
		/// <returns>Specified concrete type</returns>
		public Concrete GetConcrete(int id)
		{
			IQueryable<Concrete> query = context.Concretes.Where(x => x.ID == id);
			return Executor.GetFirstOrDefault(query);
		}

		/// <summary>
		/// Gets the concrete by number.
		/// </summary>
		/// <param name="number">The number.</param>
		/// <returns>Specified concrete type</returns>
		public Concrete GetConcrete(string number)
		{
			IQueryable<Concrete> query = context.Concretes.Where(x => x.ProjectID == projectID && x.Number == number);
			return Executor.GetFirstOrDefault(query);
		}

		/// <summary>
		/// Copies the data from concrete type.
		/// </summary>
		/// <param name="deliverySlip">Delivery slip</param>
		/// <param name="concreteType">Concrete type to copy from</param>
		public void CopyDataFromConcreteType(ConcreteDeliverySlip deliverySlip, Concrete concreteType)
		{
			deliverySlip.ConcreteType = concreteType.Number;
			AddAdditive(deliverySlip).Description = concreteType.Additives;
			AddAdmixture(deliverySlip).Description = concreteType.Admixtures;
			AddAggregate(deliverySlip).Description = concreteType.AggregateKind;
			AddCement(deliverySlip).Description = concreteType.CementKind;
			if (!string.IsNullOrWhiteSpace(concreteType.ChlorideClass))
			{
				deliverySlip.ChlorideContent = ConcreteData.Instance.ChlorideClasses
					.FirstOrDefault(x => x.Name.ToLower() == concreteType.ChlorideClass.ToLower())?.Maximum;
			}

			deliverySlip.PressureStrengthClass = concreteType.ConcreteKind;
			deliverySlip.TargetConsistencyClass = concreteType.ConsistencyClass;
			deliverySlip.ExpositionClass = concreteType.ExpositionClass;
			deliverySlip.NominalMaximumGrainSize = concreteType.MaxGrainSize?.ToString();
			deliverySlip.MoistureClass = concreteType.MoistureClass;
			deliverySlip.RawDensityClass = concreteType.RawDensityClass;
			deliverySlip.TestAge = concreteType.TestAge?.ToString();
			deliverySlip.StrengthDevelopment = concreteType.StrengthDevelopment;
        }
        #endregion
    }
}
