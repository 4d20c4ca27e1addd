/*
 * Builds flat report objects from model entities. Each GetDummy overload takes one model type,
 * copies its plain values and turns referenced entities into their names, or into culture-specific
 * names through GetName(ci). It also fills the result's child lists by looping over the source
 * collections. Larger overloads call smaller ones: a project pulls in its subcontracts and
 * performances, a daily report pulls in deficiencies, meetings and photos, and a meeting descends
 * through topics into items. Controllers passed in supply what navigation properties do not reach,
 * such as project memberships, performances, photo files and employee photos, and their Entity
 * Framework context loads photo collections before they are iterated. The class keeps no state
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TALDAREN.Model;
using TALDAREN.Model.Helpers;
using TALDAREN.Controllers.Projects;
using TALDAREN.Controllers.Addresses;
using System.Globalization;
using ES.WPF.Drawing;
using TALDAREN.Controllers.Reports.DTO;
using TALDAREN.Controllers.DailyReports;
using TALDAREN.Controllers.Deficiencies;
using TALDAREN.Controllers.Meetings;
using TALDAREN.Controllers.Photos;
using TALDAREN.Controllers.QC;
using System.Data.Entity;
using TALDAREN.Controllers.Time;

namespace TALDAREN.Controllers.Reports.DTO
{
    /// <summary>
    /// Every overload is named GetDummy and is chosen by the model type of its first argument.
    /// Inside this namespace, short names such as Opportunity, Company or Project resolve to the
    /// report types of TALDAREN.Controllers.Reports.DTO, because names in the enclosing namespace
    /// take precedence over those brought in by using directives. Model types therefore have to be
    /// written as Model.X or TALDAREN.Model.X.
    /// </summary>
    public static class DummyHelper
    {
        #region Opportunities

        /// <summary>
        /// Maps an opportunity with its contacts, dated items and submission results into one
        /// report object. Lookup values (contract type, country, region, status, tender type) are
        /// rendered in culture ci, and people and companies are reduced to their Name. ci is used
        /// only for these lookups, so one opportunity mapped under two cultures differs only in
        /// those fields.
        /// </summary>
        public static Opportunity GetDummy(TALDAREN.Model.Opportunity o, CultureInfo ci)
        {
            // The null check lets the OpportunityItem overload pass an item's Opportunity
            // navigation straight through, so an item with no parent gets a null Opportunity
            // instead of an exception.
            if (o == null)
                return null;
            var result = new Opportunity
            {
                Address1 = o.Address1,
                Address2 = o.Address2,
                Address3 = o.Address3,
                AwardDate = o.AwardDate,
                AwardedAmount = o.AwardedAmount,
                AwardedCompany = o.AwardedCompany,
                BidValidity = o.BidValidity,
                CalculationNumber = o.CalculationNumber,
                Chance = o.Chance,
                Client = o.Client,
                Comments = o.Comments,
            };
            // Each optional lookup is tested before GetName is called. A missing one leaves the
            // report field at its default instead of throwing.
            if (o.ContractType != null)
                result.ContractType = o.ContractType.GetName(ci);
            // One PointOfContact is added per source entry, even when both Company and Employee
            // are null, so the report keeps the model's count. The collection itself must be
            // non-null for the foreach.
            foreach (var p in o.ContractingPointsOfContact)
            {
                var n = new PointOfContact();
                if (p.Company != null)
                    n.Company = p.Company.Name;
                n.Description = p.Description;
                if (p.Employee != null)
                    n.Employee = p.Employee.Name;
                result.ContractingPointsOfContact.Add(n);
            }
            // Country is rendered in culture ci like the other lookups; without a country the
            // field stays unset.
            if (o.Country != null)
                result.Country = o.Country.GetName(ci);
            result.DateIdentified = o.DateIdentified;
            result.Description = o.Description;
            result.Estimate = o.Estimate;
            if (o.IdentifiedBy != null)
                result.IdentifiedBy = o.IdentifiedBy.Name;
            // The item's company is not stored on the item but taken from its employee's company.
            // An item without an employee therefore has neither Employee nor Company, and an
            // employee without a company gives only the name.
            foreach (var i in o.Items)
            {
                var item = new OpportunityItem
                {
                    Date = i.Date,
                    Description = i.Description,
                };
                if (i.Employee != null)
                {
                    item.Employee = i.Employee.Name;
                    if (i.Employee.Company != null)
                        item.Company = i.Employee.Company.Name;
                }
                item.Location = i.Location;
                item.Time = i.Time;
                result.Items.Add(item);
            }
            result.Name = o.Name;
            result.Offer = o.Offer;
            result.PerformanceTime = o.PerformanceTime;
            result.ProjectEnd = o.ProjectEnd;
            if (o.ProjectManager != null)
                result.ProjectManager = o.ProjectManager.Name;
            result.ProjectNumber = o.ProjectNumber;
            result.ProjectStart = o.ProjectStart;
            if (o.Region != null)
                result.Region = o.Region.GetName(ci);
            result.RequestForProposal = o.RequestForProposal;
            result.SolicitationNumber = o.SolicitationNumber;
            // StatusOrder is taken from the same status entity as the name, so the two stay
            // consistent. With no status, both keep their defaults.
            if (o.Status != null)
            {
                result.Status = o.Status.GetName(ci);
                result.StatusOrder = o.Status.Order;
            }
            result.Street = o.Street;
            result.SubmissionDate = o.SubmissionDate;
            result.SubmissionTime = o.SubmissionTime;
            // Submission results keep Company as the value stored on the result itself, unlike the
            // points of contact, where a Company entity is reduced to its Name.
            foreach (var r in o.SubmissionResults)
            {
                var s = new SubmissionResult
                {
                    Amount = r.Amount,
                    Comment = r.Comment,
                    Company = r.Company,
                    Discount = r.Discount,
                    MyOffer = r.MyOffer,
                    PercentOfFirst = r.PercentOfFirst,
                    PercentOfMyOffer = r.PercentOfMyOffer,
                    SpecialSuggestion = r.SpecialSuggestion,
                    Total = r.Total,
                };
                result.SubmissionResults.Add(s);
            }
            // Technical contacts are flattened exactly like the contracting contacts above, but
            // into the separate TechnicalPointsOfContact list.
            foreach (var t in o.TechnicalPointsOfContact)
            {
                var p = new PointOfContact();
                if (t.Company != null)
                    p.Company = t.Company.Name;
                p.Description = t.Description;
                if (t.Employee != null)
                    p.Employee = t.Employee.Name;
                result.TechnicalPointsOfContact.Add(p);
            }
            if (o.TenderType != null)
                result.TenderType = o.TenderType.GetName(ci);
            result.Town = o.Town;
            result.Zip = o.Zip;
            return result;
        }

        /// <summary>
        /// Builds a date entry for one opportunity item and attaches the full report form of its
        /// parent opportunity. The item is dereferenced without a check, so i must be non-null; a
        /// null parent is handled by the opportunity overload. Employee and company are resolved
        /// exactly as in that overload's item loop.
        /// </summary>
        public static OpportunityDateItem GetDummy(Model.OpportunityItem i, CultureInfo ci)
        {
            var item = new OpportunityDateItem
            {
                Date = i.Date,
                Description = i.Description,
            };
            if (i.Employee != null)
            {
                item.Employee = i.Employee.Name;
                if (i.Employee.Company != null)
                    item.Company = i.Employee.Company.Name;
            }
            item.Location = i.Location;
            item.Time = i.Time;
            // The parent is mapped afresh on every call. Two items of one opportunity therefore
            // carry two separate Opportunity objects with equal content, each holding all of the
            // parent's own items.
            item.Opportunity = GetDummy(i.Opportunity, ci);
            return item;
        }
        #endregion

        #region Companies

        /// <summary>
        /// Maps a company with its certificates, current employees and project memberships.
        /// includePhotos is handed on to the employee overload for each employee. manager is
        /// queried for memberships on every non-null company, so it must be non-null whenever c is.
        /// </summary>
        public static Company GetDummy(Model.Company c, bool includePhotos, CultureInfo ci, AddressesController manager)
        {
            if (c == null)
                return null;
            var result = new Company
            {
                Address1 = c.Address1,
                Address2 = c.Address2,
                Address3 = c.Address3,
            };
            if (c.Category != null)
                result.Category = c.Category.GetName(ci);
            // The certificate type is rendered in culture ci; the validity flags and dates are
            // copied unchanged.
            foreach (var i in c.Certificates)
            {
                var cert = new CompanyCertificate();
                if (i.CertificateType != null)
                    cert.CertificateType = i.CertificateType.GetName(ci);
                cert.Description = i.Description;
                cert.IsSubmitted = i.IsSubmitted;
                cert.Issued = i.Issued;
                cert.IsValid = i.IsValid;
                cert.Unlimited = i.Unlimited;
                cert.ValidUntil = i.ValidUntil;
                result.Certificates.Add(cert);
            }
            result.Comment = c.Comment;
            if (c.Country != null)
                result.Country = c.Country.GetName(ci);
            result.DUNS = c.DUNS;
            result.Email = c.Email;
            // Only employees that are neither Deleted nor Inactive are included. Each goes through
            // the employee overload, which asks manager for a photo when includePhotos is true.
            foreach (var i in c.Employees.Where(x => !x.Deleted && !x.Inactive))
                result.Employees.Add(GetDummy(i, includePhotos, ci, manager));
            result.Evaluation = c.Evaluation;
            result.Fax = c.Fax;
            result.Fields = c.Fields;
            result.Homepage = c.Homepage;
            result.IsDebarred = c.IsDebarred;
            result.IsFavored = c.IsFavored;
            result.Name = c.Name;
            // Memberships come from manager.GetProjectCompanies(c) rather than a navigation
            // property, and rows marked Inactive are skipped. Each remaining row becomes one
            // CompanyProject; a row without a Project keeps only its evaluation, responsibility,
            // comments, amount and subcontracts.
            foreach (var i in manager.GetProjectCompanies(c).Where(x => !x.Inactive))
            {
                var com = new CompanyProject
                {
                    Evaluation = i.Evaluation,
                    EvaluationComment = i.EvaluationComment,
                    IsExecutingCompany = i.IsExecutingCompany,
                };
                if (i.Project != null)
                {
                    com.Project = i.Project.Name;
                    com.CostAccount = i.Project.CostAccount;
                    com.ProjectNumber = i.Project.ProjectNumber;
                    com.SolicitationNumber = i.Project.SolicitationNumber;
                    com.StartDate = i.Project.ContractualStartDate;
                    com.EndDate = i.Project.ContractualEndDate;
                    // Contract name and number come from the project's contract and stay unset
                    // when the project has none.
                    if (i.Project.Contract != null)
                    {
                        com.Contract = i.Project.Contract.Name;
                        com.ContractNumber = i.Project.Contract.Number;
                    }
                }
                com.Responsibility = i.Responsibility;
                com.Comments = i.Comments;
                com.Amount = i.Amount;
                // The entry is added before its subcontracts are filled. The list holds the same
                // object, so the subcontracts added below still appear in the result.
                result.ProjectCompanies.Add(com);
                foreach (var sc in i.Subcontracts)
                    com.Subcontracts.Add(GetDummy(sc));
            }
            result.Phone = c.Phone;
            result.Street = c.Street;
            result.Town = c.Town;
            result.TradeAssociation = c.TradeAssociation;
            result.TradeAssociationNumber = c.TradeAssociationNumber;
            result.Zip = c.Zip;
            return result;
        }

        /// <summary>
        /// Maps one employee with certificates and, on request, a photo. There is no null check, so
        /// the caller must pass a non-null employee; the company overload does so by iterating its
        /// employee list. manager is used only when includePhoto is true.
        /// </summary>
        public static Employee GetDummy(Model.Employee employee, bool includePhoto, CultureInfo ci, AddressesController manager)
        {
            var result = new Employee
            {
                Birthday = employee.Birthday,
            };
            foreach (var i in employee.Certificates)
            {
                // EducationKind is copied straight into CertificateType without a culture lookup,
                // unlike company certificate types.
                var cert = new EmployeeCertificate
                {
                    CertificateType = i.EducationKind,
                    Description = i.Description,
                    Issued = i.Issued,
                    Unlimited = i.Unlimited,
                    ValidUntil = i.ValidUntil,
                };
                result.Certificates.Add(cert);
            }
            // Country is culture-specific, while the department is reduced to its plain Name.
            if (employee.Country != null)
                result.Country = employee.Country.GetName(ci);
            if (employee.Department != null)
                result.Department= employee.Department.Name;
            result.Email = employee.Email;
            result.Fax = employee.Fax;
            result.FirstName = employee.FirstName;
            result.HealthInsurance = employee.HealthInsurance;
            result.HealthInsuranceNumber = employee.HealthInsuranceNumber;
            result.LastName = employee.LastName;
            result.Mobile = employee.Mobile;
            result.SpeedDial = employee.SpeedDial;
            result.Name = employee.Name;
            result.NotEU = employee.NotEU;
            result.PassportNumber = employee.PassportNumber;
            result.PassportValidUntil = employee.PassportValidUntil;
            result.PersonnelNumber = employee.PersonnelNumber;
            result.Phone = employee.Phone;
            result.Position = employee.Position;
            result.Title = employee.Title;
            // The photo is fetched through manager only when requested, and only a non-null result
            // is passed to Images.SaveImage; otherwise Photo keeps its default.
            if (includePhoto)
            {
                var bit = manager.GetEmployeePhoto(employee);
                if (bit != null)
                    result.Photo = Images.SaveImage(bit);
            }
            return result;
        }
        #endregion

        #region Projects

        /// <summary>
        /// Maps a project with contacts, currencies, modifications, member companies and employees,
        /// warranties, performances and client. categories acts as a filter: null keeps every
        /// member company and employee, while a list keeps only companies whose project category is
        /// in it and only employees whose company passes the same test. manager supplies the
        /// performances for p.ID.
        /// </summary>
        public static Project GetDummy(TALDAREN.Model.Project p, CultureInfo ci, List<Model.CompanyCategory> categories, ProjectsController manager)
        {
            if (p == null)
                return null;
            // Amounts and calculated amounts are copied as stored; nothing here recomputes them
            // from the modifications mapped below.
            var result = new Project
            {
                ActualEndDate = p.ActualEndDate,
                ActualStartDate = p.ActualStartDate,
                Address1 = p.Address1,
                Address2 = p.Address2,
                Address3 = p.Address3,
                Amount = p.Amount,
                AwardDate = p.AwardDate,
                CalculatedAmount = p.CalculatedAmount,
                CalculatedModificationsAmount = p.CalculatedModificationsAmount,
                CalculatedNegativeModificationsAmount = p.CalculatedNegativeModificationsAmount,
                CalculatedPositiveModificationsAmount = p.CalculatedPositiveModificationsAmount,
                CalculatedTotalAmount = p.CalculatedTotalAmount,
                Comments = p.Comments,
            };
            // Contract name and number are set together from the contract entity and stay unset
            // without one.
            if (p.Contract != null)
            {
                result.Contract = p.Contract.Name;
                result.ContractNumber = p.Contract.Number;
            }
            // Contracting contacts are flattened one to one, with company and employee reduced to
            // their names.
            foreach (var por in p.ContractingPointsOfContact)
            {
                var pof = new PointOfContact();
                if (por.Company != null)
                    pof.Company = por.Company.Name;
                pof.Description = por.Description;
                if (por.Employee != null)
                    pof.Employee = por.Employee.Name;
                result.ContractingPointsOfContact.Add(pof);
            }
            result.ContractualEndDate = p.ContractualEndDate;
            result.ContractualStartDate = p.ContractualStartDate;
            result.CostAccount = p.CostAccount;
            if (p.Country != null)
                result.Country = p.Country.GetName(ci);
            result.CurrentPerformanceTime = p.CurrentPerformanceTime;
            // Currencies keep their factor and IsStandard flag, in the source collection's order.
            foreach (var cur in p.Currencies)
            {
                result.Currencies.Add(new ProjectCurrency()
                {
                    Factor = cur.Factor,
                    Name = cur.Name,
                    IsStandard = cur.IsStandard,
                });
            }
            result.Description = p.Description;
            result.Fax = p.Fax;
            result.IsJointVenture = p.IsJointVenture;
            // Each modification is copied field by field, and Probability is filled in when the
            // model has none: a commissioned modification counts as 100 and any other as 0. A
            // stored value is used as is. For example, Probability null with IsCommissioned true
            // gives 100, while a stored 40 gives 40 whatever the flag.
            foreach (var m in p.Modifications)
            {
                var mod = new Modification
                {
                    Amount = m.Amount,
                    Announced = m.Announced,
                    Submitted = m.Submitted,
                    Description = m.Description,
                    End = m.End,
                    Identified = m.Identified,
                    IsDisputable = m.IsDisputable,
                    ModificationDate = m.ModificationDate,
                    Name = m.Name,
                    Number = m.Number,
                    Start = m.Start,
                    TimeExtension = m.TimeExtension,
                    IsCommissioned = m.IsCommissioned,
                    Probability = m.Probability == null ? (m.IsCommissioned ? 100 : 0) : m.Probability.GetValueOrDefault(),
                };
                result.Modifications.Add(mod);
            }
            result.ModificationsAmount = p.ModificationsAmount;
            result.Name = p.Name;
            result.NegativeModificationsAmount = p.NegativeModificationsAmount;
            result.PercentComplete = p.PercentComplete;
            result.RemainingAmount = p.RemainingAmount;
            result.Phone = p.Phone;
            result.PositiveModificationsAmount = p.PositiveModificationsAmount;
            // ExecutingCompanies starts as an empty string so names can be appended below. It
            // stays empty when no executing company passes the filter.
            result.ExecutingCompanies = "";
            foreach (var pc in p.ProjectCompanies)
            {
                // With a category list, a membership without a category is dropped, as is one
                // whose category is not in the list; List.Contains compares with the category
                // type's Equals. Without a list, no membership is dropped here.
                if (categories != null)
                {
                    if (pc.Category == null)
                        continue;
                    if (!categories.Contains(pc.Category))
                        continue;
                }
                // The report entry starts with the amount; everything else is filled according to
                // which references are present.
                var com = new ProjectCompany
                {
                    Amount = pc.Amount,
                };
                // Address, contact and category data need the company. A membership without a
                // company still produces an entry, but with only amount, evaluation,
                // responsibility, comments, flags and subcontracts.
                if (pc.Company != null)
                {
                    com.Company = pc.Company.Name;
                    com.Address1 = pc.Company.Address1;
                    com.Address2 = pc.Company.Address2;
                    com.Address3 = pc.Company.Address3;
                    if (pc.Category != null)
                        com.Category = pc.Category.GetName(ci);
                    if (pc.Company.Country != null)
                        com.Country = pc.Company.Country.GetName(ci);
                    com.DUNS = pc.Company.DUNS;
                    com.Email = pc.Company.Email;
                    com.Fax = pc.Company.Fax;
                    com.Homepage = pc.Company.Homepage;
                    // Only executing companies that have a company and passed the category filter
                    // are named. A comma and space go before every name but the first, so
                    // companies A then B give "A, B".
                    if (pc.IsExecutingCompany)
                    {
                        if (!string.IsNullOrEmpty(result.ExecutingCompanies))
                            result.ExecutingCompanies += ", ";
                        result.ExecutingCompanies += pc.Company.Name;
                    }
                    com.Phone = pc.Company.Phone;
                    com.Street = pc.Company.Street;
                    com.Town = pc.Company.Town;
                    com.TradeAssociation = pc.Company.TradeAssociation;
                    com.TradeAssociationNumber = pc.Company.TradeAssociationNumber;
                    com.Zip = pc.Company.Zip;
                }
                com.Evaluation = pc.Evaluation;
                com.EvaluationComment = pc.EvaluationComment;
                com.Inactive = pc.Inactive;
                com.IsExecutingCompany = pc.IsExecutingCompany;
                com.Responsibility = pc.Responsibility;
                com.Comments = pc.Comments;
                result.ProjectCompanies.Add(com);
                // Subcontracts are mapped through the subcontract overload, which needs each entry
                // to be non-null.
                foreach (var s in pc.Subcontracts)
                    com.Subcontracts.Add(GetDummy(s));
            }
            // Employees are matched to a membership by company so the category filter can apply to
            // them. pec is the first membership whose Company equals the employee's company. With
            // a null Employee the comparison is against null, so it matches a membership without a
            // company if there is one.
            foreach (var pe in p.ProjectEmployees)
            {
                var pec = p.ProjectCompanies.FirstOrDefault(x => x.Company == pe.Employee?.Company);
                // With a category list, an employee is dropped when no membership matches, when
                // the match has no category, or when that category is not in the list. Without a
                // list, pec is unused and every project employee is kept.
                if (categories != null)
                {
                    if (pec == null)
                        continue;
                    if (pec.Category == null)
                        continue;
                    if (!categories.Contains(pec.Category))
                        continue;
                }
                // Personal fields come from the employee record, while Inactive, Responsibility
                // and IsMainPOC come from the project assignment, so EmployeeInactive and Inactive
                // can differ.
                var emp = new ProjectEmployee();
                if (pe.Employee != null)
                {
                    emp.Employee = pe.Employee.Name;
                    emp.FirstName = pe.Employee.FirstName;
                    emp.LastName = pe.Employee.LastName;
                    emp.EmployeeInactive = pe.Employee.Inactive;
                    if (pe.Employee.Company != null)
                        emp.Company = pe.Employee.Company.Name;
                    emp.Phone = pe.Employee.Phone;
                    emp.Salutation = pe.Employee.Salutation;
                    emp.Mobile = pe.Employee.Mobile;
                    emp.Email = pe.Employee.Email;
                }
                emp.Inactive = pe.Inactive;
                emp.Responsibility = pe.Responsibility;
                emp.IsMainPOC = pe.IsMainPOC;
                result.ProjectEmployees.Add(emp);
            }
            if (p.ProjectManager != null)
                result.ProjectManager = p.ProjectManager.Name;
            result.ProjectNumber = p.ProjectNumber;
            // Region is copied by Name here, not through GetName(ci), so it does not vary with the
            // culture.
            if (p.Region != null)
                result.Region = p.Region.Name;
            result.SolicitationNumber = p.SolicitationNumber;
            if (p.Status != null)
            {
                result.Status = p.Status.GetName(ci);
                result.StatusOrder = p.Status.Order;
            }
            result.Street = p.Street;
            // Technical contacts use the same flattening as the contracting contacts, into their
            // own list.
            foreach (var t in p.TechnicalPointsOfContact)
            {
                var pof = new PointOfContact();
                if (t.Company != null)
                    pof.Company = t.Company.Name;
                pof.Description = t.Description;
                if (t.Employee != null)
                    pof.Employee = t.Employee.Name;
                result.TechnicalPointsOfContact.Add(pof);
            }
            result.TimeExtension = p.TimeExtension;
            result.TotalAmount = p.TotalAmount;
            result.TotalEndDate = p.TotalEndDate;
            result.Town = p.Town;
            // Warranty entries copy dates, years and description in source order.
            foreach (var w in p.Warranty)
            {
                var ware = new Warranty
                {
                    Description = w.Description,
                    EndDate = w.EndDate,
                    StartDate = w.StartDate,
                    Years = w.Years,
                };
                result.Warranty.Add(ware);
            }
            result.WarrantyEnd = p.WarrantyEnd;
            result.WarrantyStart = p.WarrantyStart;
            result.Zip = p.Zip;
            // Performances are queried through manager by project ID, and each is mapped by the
            // performance overload, which returns null for a null entry.
            foreach (var pf in manager.GetPerformances(p.ID))
                result.Performances.Add(GetDummy(pf));
            // The client object is created only when the project has a client; otherwise Client
            // stays unset. The client's country is taken by Name, not culture-specific.
            if (p.Client != null)
            {
                var c = new Client();
                result.Client = c;
                c.Address1 = p.Client.Address1;
                c.Address2 = p.Client.Address2;
                c.Address3 = p.Client.Address3;
                if (p.Client.Country != null)
                    c.Country = p.Client.Country.Name;
                c.Email = p.Client.Email;
                c.Fax = p.Client.Fax;
                c.Homepage = p.Client.Homepage;
                c.Name = p.Client.Name;
                c.Phone = p.Client.Phone;
                c.Street = p.Client.Street;
                c.Town = p.Client.Town;
                c.Zip = p.Client.Zip;
            }
            return result;
        }

        /// <summary>
        /// Copies one subcontract; there is no null check, so callers pass non-null entries. The
        /// contract status is reduced to its Name.
        /// </summary>
        public static Subcontract GetDummy(Model.Subcontract s)
        {
            var result = new Subcontract
            {
                Amount = s.Amount,
                ContractDate = s.ContractDate,
            };
            if (s.ContractStatus != null)
                result.ContractStatus = s.ContractStatus.Name;
            result.Description = s.Description;
            result.Comments = s.Comments;
            return result;
        }

        /// <summary>
        /// Maps a stored performance record. Month is taken from the Month entity's own Month value
        /// and stays unset when the record has none.
        /// </summary>
        public static ProjectPerformance GetDummy(Model.Performance p)
        {
            if (p == null)
                return null;
            var result = new ProjectPerformance();
            if (p.Month != null)
                result.Month = p.Month.Month;
            result.AwardDate = p.AwardDate;
            result.Comments = p.Comments;
            result.CurrentPerformance = p.CurrentPerformance;
            result.EndDate = p.EndDate;
            result.LastPercentComplete = p.LastPercentComplete;
            result.LastPerformance = p.LastPerformance;
            result.ModificationsAmount = p.ModificationsAmount;
            result.PercentComplete = p.PercentComplete;
            result.PerformanceAmount = p.PerformanceAmount;
            result.ProjectAmount = p.ProjectAmount;
            result.RemainingAmount = p.RemainingAmount;
            result.StartDate = p.StartDate;
            result.Status = p.Status;
            result.TotalAmount = p.TotalAmount;
            return result;
        }

        /// <summary>
        /// The month entity contributes only its Month value; the rows come entirely from days.
        /// days must be non-null and is not checked against m here, so the caller decides which
        /// performances belong to the month.
        /// </summary>
        public static PerformanceMonth GetDummy(TALDAREN.Model.PerformanceMonth m, List<Model.Performance> days)
        {
            if (m == null)
                return null;
            var result = new PerformanceMonth
            {
                Month = m.Month,
            };
            // Each performance row keeps its project, region and manager as stored values, so rows
            // from different projects can sit in one month.
            foreach (var pf in days)
            {
                var p = new Reports.DTO.Performance
                {
                    AwardDate = pf.AwardDate,
                    Comments = pf.Comments,
                    Contract = pf.Contract,
                    CostAccount = pf.CostAccount,
                    CurrentPerformance = pf.CurrentPerformance,
                    EndDate = pf.EndDate,
                    LastPercentComplete = pf.LastPercentComplete,
                    LastPerformance = pf.LastPerformance,
                    ModificationsAmount = pf.ModificationsAmount,
                    PercentComplete = pf.PercentComplete,
                    PerformanceAmount = pf.PerformanceAmount,
                    ProjectAmount = pf.ProjectAmount,
                    ProjectManager = pf.ProjectManager,
                    ProjectName = pf.ProjectName,
                    ProjectNumber = pf.ProjectNumber,
                    Region = pf.Region,
                    RemainingAmount = pf.RemainingAmount,
                    SolicitationNumber = pf.SolicitationNumber,
                    StartDate = pf.StartDate,
                    Status = pf.Status,
                    TotalAmount = pf.TotalAmount,
                    Verified = pf.Verified,
                };
                result.Performance.Add(p);
            }
            return result;
        }
        #endregion

        #region Users

        /// <summary>
        /// Maps a user with general roles and per-project roles, each carrying its rights. General
        /// roles also carry a region name; project roles do not. Rights get a description through
        /// the Rights enum where their name allows it.
        /// </summary>
        public static User GetDummy(TALDAREN.Model.User u)
        {
            if (u == null)
                return null;
            var result = new User
            {
                Email = u.Email,
            };
            // The linked employee is reduced to a name and stays unset when the user has none.
            if (u.Employee != null)
                result.Employee = u.Employee.Name;
            result.FullName = u.FullName;
            foreach (var r in u.GeneralRoles)
            {
                var role = new Role
                {
                    Description = r.Description,
                    IsAdmin = r.IsAdmin,
                    Name = r.Name,
                };
                if (r.Region != null)
                    role.Region = r.Region.Name;
                // A right's Name is parsed into the Rights enum; this TryParse overload is
                // case-sensitive and also accepts a numeric string. When parsing fails Description
                // stays unset, but Name and Module are still copied, so such rights still appear.
                foreach (var ri in r.Rights)
                {
                    var right = new Right();
                    Rights rights;
                    if (Enum.TryParse(ri.Name, out rights))
                        right.Description = TALDAREN.Model.Helpers.RightsHelper.GetDescription(rights);
                    if (ri.Module != null)
                        right.Module = ri.Module.Name;
                    right.Name = ri.Name;
                    role.Rights.Add(right);
                }
                result.GeneralRoles.Add(role);
            }
            result.UserName = u.UserName;
            // Each visible project gives one entry. Its name and cost account stay unset when the
            // link has no Project, but its roles are still listed.
            foreach (var p in u.VisibleProjects)
            {
                var proj = new VisibleProject();
                if (p.Project != null)
                {
                    proj.Name = p.Project.Name;
                    proj.CostAccount = p.Project.CostAccount;
                }
                // Project roles repeat the general role mapping without the region.
                foreach (var r in p.Roles)
                {
                    var role = new Role
                    {
                        Description = r.Description,
                        IsAdmin = r.IsAdmin,
                        Name = r.Name,
                    };
                    foreach (var ri in r.Rights)
                    {
                        var right = new Right();
                        Rights rights;
                        if (Enum.TryParse(ri.Name, out rights))
                            right.Description = TALDAREN.Model.Helpers.RightsHelper.GetDescription(rights);
                        if (ri.Module != null)
                            right.Module = ri.Module.Name;
                        right.Name = ri.Name;
                        role.Rights.Add(right);
                    }
                    proj.Roles.Add(role);
                }
                result.Projects.Add(proj);
            }
            return result;
        }
        #endregion

        #region DailyReports
        /// <summary>
        /// Collects, for one company, every machine operation, material delivery, worker row and
        /// work item in the given reports that belongs to that company. Each row takes its Day from
        /// the report it came from, and rows stay grouped by kind, in report order. reports must be
        /// non-null; an empty list gives a result holding only the name.
        /// </summary>
        public static DailyReportCompany GetDummy(Model.Company c, List<Model.DailyReport> reports)
        {
            if (c == null)
                return null;
            var result = new DailyReportCompany
            {
                Name = c.Name,
            };
            foreach (var r in reports)
            {
                foreach (var m in r.MachineOperations)
                {
                    // Rows are matched with == against the company passed in; rows of other
                    // companies, or without a company, are skipped.
                    if (m.Company == c)
                    {
                        var op = new MachineOperation
                        {
                            Day = r.Day,
                        };
                        if (m.Company != null)
                            op.Company = c.Name;
                        op.Hours = m.Hours;
                        if (m.Machine != null)
                            op.Machine = m.Machine.Name;
                        op.Number = m.Number;
                        result.MachineOperations.Add(op);
                    }
                }
                // Deliveries carry their comment alongside material, quantity and unit, with the
                // day of the report.
                foreach (var d in r.MaterialDeliveries)
                {
                    if (d.Company == c)
                    {
                        var deliv = new MaterialDelivery
                        {
                            Day = r.Day,
                            Comment = d.Comment
                        };
                        if (d.Company != null)
                            deliv.Company = c.Name;
                        deliv.Material = d.Material;
                        deliv.Quantity = d.Quantity;
                        deliv.Unit = d.Unit;
                        result.MaterialDeliveries.Add(deliv);
                    }
                }
                // Worker counts per trade and the total are copied as stored; nothing is summed
                // here.
                foreach (var w in r.Workers)
                {
                    if (w.Company == c)
                    {
                        var worker = new Worker
                        {
                            Day = r.Day,
                        };
                        if (w.Company != null)
                            worker.Company = c.Name;
                        worker.Craftsmen = w.Craftsmen;
                        worker.Foremen = w.Foremen;
                        worker.Helpers = w.Helpers;
                        worker.Machinists = w.Machinists;
                        worker.Others = w.Others;
                        worker.SiteManagers = w.SiteManagers;
                        worker.Supervisors = w.Supervisors;
                        worker.TotalWorkers = w.TotalWorkers;
                        worker.Workers = w.Workers;
                        result.Workers.Add(worker);
                    }
                }
                // Work items give their WBS position by FullName, which stays unset without a WBS
                // item.
                foreach (var wo in r.WorkItems)
                {
                    if (wo.Company == c)
                    {
                        var item = new WorkItem
                        {
                            Day = r.Day,
                        };
                        if (wo.Company != null)
                            item.Company = c.Name;
                        item.Description = wo.Description;
                        if (wo.WBSItem != null)
                            item.WBSItem = wo.WBSItem.FullName;
                        item.Location = wo.Location;
                        result.WorkItems.Add(item);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Maps one daily report with all its entries, deficiencies, meetings and photos. manager
        /// supplies the deficiency list, the context used to load photos, the photo files, and the
        /// project and user for a second controller. Responsibility on machine, delivery, worker
        /// and work item rows comes from the company's membership in this report's project.
        /// </summary>
        public static DailyReport GetDummy(Model.DailyReport d, CultureInfo ci, DailyReportsController manager)
        {
            if (d == null)
                return null;
            var result = new DailyReport
            {
                Comments = d.Comments,
                CommentsByClient = d.CommentsByClient,
                Day = d.Day,
            };
            // Machine rows take the report's Day, the machine's name and the responsible party of
            // the operating company.
            foreach (var m in d.MachineOperations)
            {
                var op = new MachineOperation
                {
                    Day = d.Day,
                };
                if (m.Company != null)
                {
                    op.Company = m.Company.Name;
                    // The company's membership is looked up by d.ProjectID, and the first match
                    // supplies Responsibility. A company with no membership in the project leaves
                    // it unset.
                    var com = m.Company.ProjectCompanies.FirstOrDefault(x => x.ProjectID == d.ProjectID);
                    if (com != null)
                        op.Responsibility = com.Responsibility;
                }
                op.Hours = m.Hours;
                if (m.Machine != null)
                    op.Machine = m.Machine.Name;
                op.Number = m.Number;
                result.MachineOperations.Add(op);
            }
            // Deliveries resolve the company's responsibility by the same project lookup as
            // machine rows.
            foreach (var md in d.MaterialDeliveries)
            {
                var deliv = new MaterialDelivery
                {
                    Day = d.Day,
                    Comment = md.Comment
                };
                if (md.Company != null)
                {
                    deliv.Company = md.Company.Name;
                    var com = md.Company.ProjectCompanies.FirstOrDefault(x=>x.ProjectID == d.ProjectID);
                    if (com != null)
                        deliv.Responsibility = com.Responsibility;
                }
                deliv.Material = md.Material;
                deliv.Quantity = md.Quantity;
                deliv.Unit = md.Unit;
                result.MaterialDeliveries.Add(deliv);
            }
            // Instructions name their company and employee where present; no responsibility lookup
            // is made for them.
            foreach (var i in d.Instructions)
            {
                var inst = new Instruction();
                if (i.Company != null)
                    inst.Company = i.Company.Name;
                if (i.Employee != null)
                    inst.Employee = i.Employee.Name;
                inst.Description = i.Description;
                result.Instructions.Add(inst);
            }
            // Distortions copy activity, delay and description unchanged.
            foreach (var i in d.Distortions)
            {
                var dist = new DailyReportDistortion
                {
                    Activity = i.Activity,
                    Delay = i.Delay,
                    Description = i.Description,
                };
               
                result.Distortions.Add(dist);
            }
            // A DeficienciesController is created for the same project and user and is disposed
            // when the block ends, also when mapping throws. Each deficiency listed by manager is
            // fetched again by ID through this controller and mapped with it, so the deficiency
            // overload loads photos and files through that controller.
            using (var dcontroller = new DeficienciesController(manager.ProjectID, manager.UserName))
            {
                foreach (var df in manager.GetDeficiencies(d))
                {
                    var def = dcontroller.GetDeficiency(df.ID);
                    result.Deficiencies.Add(GetDummy(def, ci, dcontroller));
                }
                // The report's meetings go through the private overload, which takes each
                // meeting's date from its daily report.
                foreach (var m in d.Meetings)
                    result.Meetings.Add(GetDummy(m));
                result.Number = d.Number;
                // The Photos collection is loaded through manager's context before the loop;
                // GetPhotoFile then supplies the bytes for each photo.
                manager.context.Entry(d).LoadCollectionIfNotLoaded(x => x.Photos);
                foreach (var p in d.Photos)
                {
                    var pho = GetPhoto(p, manager.GetPhotoFile(p));
                    result.Photos.Add(pho);
                }
                result.Precipitation = d.Precipitation;
                result.TemperatureMax = d.TemperatureMax;
                result.TemperatureMin = d.TemperatureMin;
                result.TotalWorkers = d.TotalWorkers;
                result.Weather = d.Weather;
                result.WeatherCausedDelay = d.WeatherCausedDelay;
                result.WindSpeed = d.WindSpeed;
                // Worker rows also get the company's responsibility in this project, which the
                // per-company overload does not set.
                foreach (var w in d.Workers)
                {
                    var worker = new Worker
                    {
                        Day = d.Day,
                    };
                    if (w.Company != null)
                    {
                        worker.Company = w.Company.Name;
                        var com = w.Company.ProjectCompanies.FirstOrDefault(x => x.ProjectID == d.ProjectID);
                        if (com != null)
                            worker.Responsibility = com.Responsibility;
                    }
                    worker.Craftsmen = w.Craftsmen;
                    worker.Foremen = w.Foremen;
                    worker.Helpers = w.Helpers;
                    worker.Machinists = w.Machinists;
                    worker.Others = w.Others;
                    worker.SiteManagers = w.SiteManagers;
                    worker.Supervisors = w.Supervisors;
                    worker.TotalWorkers = w.TotalWorkers;
                    worker.Workers = w.Workers;
                    result.Workers.Add(worker);
                }
                // Work items resolve responsibility by project like the other rows, and WBS
                // position by FullName.
                foreach (var wo in d.WorkItems)
                {
                    var item = new WorkItem
                    {
                        Day = d.Day,
                    };
                    if (wo.Company != null)
                    {
                        item.Company = wo.Company.Name;
                        var com = wo.Company.ProjectCompanies.FirstOrDefault(x => x.ProjectID == d.ProjectID);
                        if (com != null)
                            item.Responsibility = com.Responsibility;
                    }
                    item.Description = wo.Description;
                    if (wo.WBSItem != null)
                        item.WBSItem = wo.WBSItem.FullName;
                    item.Location = wo.Location;
                    result.WorkItems.Add(item);
                }
                result.WorkTimeEnd = d.WorkTimeEnd;
                result.WorkTimeStart = d.WorkTimeStart;
                // Returning inside the using block still disposes the deficiency controller once
                // the result is built.
                return result;
            }
        }

        /// <summary>
        /// Turns a meeting recorded on a daily report into the general Meeting report type. The
        /// date is the report's Day, so i.DailyReport must be set; Header maps to Headline and
        /// Comments to Comment.
        /// </summary>
        private static Meeting GetDummy(Model.DailyReportMeeting i)
        {
            return new Meeting
            {
                Comment = i.Comments,
                Date = i.DailyReport.Day,
                Headline = i.Header,
                Location = i.Location,
                MeetingType = i.MeetingType,
                Time = i.Time,
            };
        }
        #endregion

        #region Deficiencies

        /// <summary>
        /// Maps a deficiency with its causers, history and photos. Each causer's status is rendered
        /// in culture ci, and its Deadline becomes StatusDeadline. manager's context is asked for
        /// the Photos collection of d, and manager reads each photo's file.
        /// </summary>
        public static Deficiency GetDummy(Model.Deficiency d, CultureInfo ci, DeficienciesController manager)
        {
            if (d == null)
                return null;
            var result = new Deficiency();
            foreach (var dc in d.Causers)
            {
                var def = new DeficiencyCauser();
                if (dc.Company != null)
                    def.Company = dc.Company.Name;
                if (dc.Status != null)
                    def.Status = dc.Status.GetName(ci);
                def.StatusDate = dc.StatusDate;
                def.StatusEnteredBy = dc.StatusEnteredBy;
                def.StatusComment = dc.StatusComment;
                def.StatusDeadline = dc.Deadline;
                result.Causers.Add(def);
            }
            result.Comments = d.Comments;
            result.DateEntered = d.DateEntered;
            result.Deadline = d.Deadline;
            // The deficiency type and the overall status are culture-specific; the occasion is
            // reduced to its plain Name.
            if (d.DeficiencyType != null)
                result.DeficiencyType = d.DeficiencyType.GetName(ci);
            result.Description = d.Description;
            result.EnteredBy = d.EnteredBy;
            result.EnteredByClient = d.EnteredByClient;
            result.EstimatedCosts = d.EstimatedCosts;
            // History entries keep their stored values for employee, status, company and deadline;
            // nothing is looked up again.
            foreach (var h in d.History)
            {
                var item = new DeficiencyHistoryItem
                {
                    Date = h.Date,
                    Employee = h.Employee,
                    Comment = h.Comment,
                    Status = h.Status,
                    Deadline = h.Deadline,
                    Company = h.Company,
                };
                result.History.Add(item);
            }
            result.IsSafetyIssue = d.IsSafetyIssue;
            // The WBS position is shown by FullName and stays unset without a WBS item.
            if (d.WBSItem != null)
                result.WBSItem = d.WBSItem.FullName;
            result.Location = d.Location;
            result.Number = d.Number;
            if (d.Occasion != null)
                result.Occasion = d.Occasion.Name;
            // Photos are loaded through manager's context before being iterated, then each photo's
            // bytes come from manager.GetPhotoFile.
            manager.context.Entry(d).LoadCollectionIfNotLoaded(x => x.Photos);
            foreach (var p in d.Photos)
            {
                var pho = GetPhoto(p, manager.GetPhotoFile(p));
                result.Photos.Add(pho);
            }
            if (d.Status != null)
                result.Status = d.Status.GetName(ci);
            result.StatusComment = d.StatusComment;
            result.StatusDate = d.StatusDate;
            result.StatusEnteredBy = d.StatusEnteredBy;
            return result;
        }

        /// <summary>
        /// Builds the deficiency list for one company, keeping only deficiencies that also appear
        /// in filteredDeficiencies. c.Deficiencies holds link entries whose Deficiency is mapped; a
        /// company with a null collection gives only its address.
        /// </summary>
        public static DeficiencyCompany GetDummy(Model.Company c, IList<Model.Deficiency> filteredDeficiencies, 
            CultureInfo ci, DeficienciesController manager)
        {
            if (c == null)
                return null;
            var result = new DeficiencyCompany
            {
                Name = c.Name,
                Address1 = c.Address1,
                Address2 = c.Address2,
                Address3 = c.Address3,
                Street = c.Street,
                Zip = c.Zip,
                Town = c.Town
            };
            if (c.Deficiencies != null)
            {
                foreach (var d in c.Deficiencies)
                {
                    // Contains uses the list's equality check on the deficiency entity.
                    // filteredDeficiencies must be non-null whenever the company has link entries.
                    if (filteredDeficiencies.Contains(d.Deficiency))
                        result.Deficiencies.Add(GetDummy(d.Deficiency, ci, manager));
                }
            }
            return result;
        }

        /// <summary>
        /// Copies only the company name and postal address, and returns null for a null company.
        /// </summary>
        public static CompanyAddress GetDummy(Model.Company c)
        {
            if (c == null)
                return null;
            var result = new CompanyAddress
            {
                Name = c.Name,
                Address1 = c.Address1,
                Address2 = c.Address2,
                Address3 = c.Address3,
                Street = c.Street,
                Zip = c.Zip,
                Town = c.Town
            };
            return result;
        }
        #endregion

        #region Meetings
        
        /// <summary>
        /// Maps a meeting with attendees, distribution list and topics. items is passed unchanged
        /// to each topic; when it is null, each topic falls back to its own items. Contact data
        /// prefer the employee's values and fall back to the company's.
        /// </summary>
        public static Meeting GetDummy(Model.Meeting m, IEnumerable<MeetingItemBase> items, MeetingsController manager)
        {
            if (m == null)
                return null;
            var result = new Meeting();
            foreach (var a in m.Attendees)
            {
                var att = new MeetingAttendee
                {
                    Comment = a.Comment,
                };
                if (a.Employee != null)
                {
                    att.Employee = a.Employee.Name;
                    if (a.Employee.Company != null)
                        att.Company = a.Employee.Company.Name;
                    // An empty or whitespace email is replaced by the company's email, which is
                    // null when the employee has no company. The mobile number is preferred over
                    // the landline number in the same way.
                    att.EmailAddress = a.Employee.Email;
                    if (string.IsNullOrWhiteSpace(att.EmailAddress))
                        att.EmailAddress = a.Employee.Company?.Email;
                    att.PhoneNumber = a.Employee.Mobile;
                    if (string.IsNullOrWhiteSpace(att.PhoneNumber))
                        att.PhoneNumber = a.Employee.Phone;
					// Responsibility comes from the employee's assignment to the meeting type's
					// project. With no meeting type the key is null, so an assignment without a
					// project would match; with no matching assignment, Responsibility stays
					// unset.
					var empproj = a.Employee.ProjectEmployees.FirstOrDefault(x => x.Project == m.MeetingType?.Project);
					if (empproj != null)
						att.Responsibility = empproj.Responsibility;

				}
                result.Attendees.Add(att);
            }
            result.Comment = m.Comment;
            result.Date = m.Date;
            result.DateSigned = m.DateSigned;
            // Distribution entries resolve name, company, email, phone and responsibility by the
            // same rules as attendees.
            foreach (var d in m.DistributionList)
            {
                var dist = new MeetingDistributionItem
                {
                    Comment = d.Comment,
                };
                if (d.Employee != null)
                {
                    dist.Employee = d.Employee.Name;
                    if (d.Employee.Company != null)
                        dist.Company = d.Employee.Company.Name;
                    dist.EmailAddress = d.Employee.Email;
                    if (string.IsNullOrWhiteSpace(dist.EmailAddress))
                        dist.EmailAddress = d.Employee.Company?.Email;
                    dist.PhoneNumber = d.Employee.Mobile;
                    if (string.IsNullOrWhiteSpace(dist.PhoneNumber))
                        dist.PhoneNumber = d.Employee.Phone;
					var empproj = d.Employee.ProjectEmployees.FirstOrDefault(x => x.Project == m.MeetingType?.Project);
					if (empproj != null)
						dist.Responsibility = empproj.Responsibility;
				}
                result.DistributionList.Add(dist);
            }
            result.Headline = m.Headline;
            // Topics keep the order of m.Topics; item ordering happens inside the topic overload.
            foreach (var t in m.Topics)
            {
                var top = GetDummy(t, items, manager);
                result.Topics.Add(top);
            }
            result.Location = m.Location;
            result.Locked = m.Locked;
            // The meeting type is reduced to its Name; it is also the source of the project used
            // for responsibilities above.
            if (m.MeetingType != null)
                result.MeetingType = m.MeetingType.Name;
            result.PersonSigned = m.PersonSigned;
            result.Time = m.Time;
            return result;
        }

        /// <summary>
        /// Fills a topic with its meeting items ordered by date. The item source is the argument
        /// when given, otherwise t.Items, otherwise an empty list, and in every case only items
        /// whose TopicID equals t.ID are kept. t must be non-null.
        /// </summary>
        public static Topic GetDummy(Model.Topic t, IEnumerable<MeetingItemBase> items, MeetingsController manager)
        {
            var result = new Topic
            {
                Sort = t.Sort,
                Name = t.Name,
            };
            items = items ?? t.Items;
            items = items ?? new List<MeetingItemBase>();
            // The filter lets callers pass one pool of items for the whole meeting, from which
            // each topic picks its own. OrderBy is stable, so items with the same date keep the
            // pool's order. For example, topic 1 items dated day 5, day 3 and day 4 come out as 3,
            // 4, 5.
            foreach (var i in items.Where(x => x.TopicID == t.ID).OrderBy(x => x.Date))
            {
                var item = GetDummy(i, manager);
                result.Items.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Maps one meeting item with its history, responsibles and photos. Photos are loaded
        /// through manager's context, and their bytes are read through manager.
        /// </summary>
        public static MeetingItem GetDummy(TALDAREN.Model.MeetingItemBase i, MeetingsController manager)
        {
            if (i == null)
                return null;
            var result = new MeetingItem
            {
                Comments = i.Comments,
                Date = i.Date,
                Description = i.Description,
                DoneOn = i.DoneOn,
                Headline = i.Headline,
            };
            // History entries are copied as stored values, in source order.
            foreach (var e in i.History)
            {
                var h = new MeetingItemHistory
                {
                    Date = e.Date,
                    Responsibles = e.Responsibles,
                    Text = e.Text,
                    TodoUntil = e.TodoUntil,
                    InitiatedBy = e.InitiatedBy
                };
                result.History.Add(h);
            }
            if (i.InitiatedBy != null)
                result.InitiatedBy = i.InitiatedBy.Name;
            result.IsDone = i.IsDone;
            // OriginalMeeting exists only on the Model.MeetingItem subtype, so it is read only
            // when the runtime type matches; other items leave it unset.
            if (i is Model.MeetingItem)
                result.OriginalMeeting = (i as Model.MeetingItem).OriginalMeeting;
            result.PrintDetails = i.PrintDetails;
            // Responsibles are people with a Name and an optional Company; each becomes one entry.
            foreach (var r in i.Responsibles)
            {
                var res = new MeetingItemResponsible
                {
                    Employee = r.Name,
                };
                if (r.Company != null)
                    res.Company = r.Company.Name;
                result.Responsibles.Add(res);
            }
            if (i != null)
                result.RunningPoint = i.RunningPoint;
            result.Structure = i.Structure;
            result.TodoUntil = i.TodoUntil;
            // The topic is shown by FullName, while the WBS position uses a null-conditional read
            // and becomes null without a WBS item.
            if (i.Topic != null)
                result.Topic = i.Topic.FullName;
            result.WBSItem = i.WBSItem?.FullName;
            // Photos are loaded on manager's context before the loop, then their bytes are fetched
            // through manager.
            manager.context.Entry(i).LoadCollectionIfNotLoaded(x => x.Photos);
            foreach (var p in i.Photos)
            {
                var pho = GetPhoto(p, manager.GetPhotoFile(p));
                result.Photos.Add(pho);
            }
            return result;
        }

        /// <summary>
        /// Lists the items an employee is responsible for within one meeting. An item is kept when
        /// its topic belongs to m, so each item's Topic must be set. e must be non-null, and a null
        /// m gives null. Items are mapped with manager, so their photos come along.
        /// </summary>
        public static MeetingItemEmployee GetDummy(Model.Employee e, Model.Meeting m, MeetingsController manager)
        {
            if (m == null)
                return null;
            var result = new MeetingItemEmployee
            {
                Name = e.Name,
            };
            if (e.Company != null)
                result.Company = e.Company.Name;
            foreach (var i in e.MeetingItemsResponsible)
            {
                if (i.Topic.MeetingID == m.ID)
                    result.MeetingItems.Add(GetDummy(i, manager));
            }
            return result;
        }
        #endregion

        #region Drawings

        /// <summary>
        /// Maps one drawing version with its changes, phase, state and file data. Phase and state
        /// are checked before mapping because their overloads read the argument without a null
        /// check.
        /// </summary>
        public static DrawingVersion GetDummy(Model.DrawingVersion v)
        {
            if (v == null)
                return null;
            var result = new DrawingVersion
            {
                ApprovedBy = v.ApprovedBy,
            };
            foreach (var c in v.Changes)
            {
                var ch = new DrawingChange
                {
                    ChangedOn= c.ChangedOn,
                    Description = c.Description,
                    Effort = c.Effort,
                    Employee = c.Employee,
                };
                result.Changes.Add(ch);
            }
            result.DateDrawn = v.DateDrawn;
            result.Description = v.Description;
            result.DateApproved = v.DateApproved;
            if (v.DesignPhase != null)
                result.DesignPhase = GetDummy(v.DesignPhase);
            if (v.DesignState != null)
                result.DesignState = GetDummy(v.DesignState);
            result.DrawnBy = v.DrawnBy;
            // File date, name and size come from the first file only; a version with no files
            // leaves them unset.
            if (v.Files.Any())
            {
                result.FileDate = v.Files.First().FileDate;
                result.FileName = v.Files.First().FileName;
                result.FileSize = v.Files.First().FileSize;
            }
            result.Index = v.Index;
            result.Locked = v.Locked;
            result.Name = v.Name;
            result.Received = v.Received;
            return result;
        }

        /// <summary>
        /// Maps a drawing with its current version, lookup values, history and every version. The
        /// current version is mapped separately from the Versions list, so if it is also in that
        /// list it appears twice as separate objects.
        /// </summary>
        public static Reports.DTO.Drawing GetDummy(Model.Drawing d)
        {
            if (d == null)
                return null;
            var result = new Reports.DTO.Drawing
            {
                Comment = d.Comment,
                CurrentVersion = GetDummy(d.CurrentVersion),
                DateDesigned = d.DateDesigned,
                Description = d.Description,
            };
            // The designer is mapped only when it has a company, so a designer without one leaves
            // Designer unset here. The sending overload, by contrast, maps any non-null designer,
            // with a null name.
            if (d.Designer != null && d.Designer.Company != null)
                result.Designer = GetDummy(d.Designer);
            result.DesignedBy = d.DesignedBy;
            if (d.DesignPhase != null)
                result.DesignPhase = GetDummy(d.DesignPhase);
            if (d.DesignState != null)
                result.DesignState = GetDummy(d.DesignState);
            if (d.DrawingKind != null)
                result.DrawingKind = GetDummy(d.DrawingKind);
            if (d.DrawingType != null)
                result.DrawingType = GetDummy(d.DrawingType);
            if (d.CustomAttribute != null)
                result.CustomAttribute = GetDummy(d.CustomAttribute);
            // History entries keep action, date and employee as stored values.
            foreach (var h in d.History)
            {
                var dh = new DrawingHistoryItem
                {
                    Action = h.Action,
                    Date = h.Date,
                    Employee = h.Employee,
                };
                result.HistoryItems.Add(dh);
            }
            if (d.WBSItem != null)
                result.WBSItem = d.WBSItem.FullName;
            result.Number = d.Number;
            result.ClientNumber = d.ClientNumber;
            result.Received = d.Received;
            result.Scale = d.Scale;
            result.Size = d.Size;
            // Versions are mapped in collection order through the version overload.
            foreach (var v in d.Versions)
            {
                result.Versions.Add(GetDummy(v));
            }
            return result;
        }

        #endregion

        #region Sendings

        /// <summary>
        /// Maps a sent or received item with its drawings. Each drawing entry refers to a record
        /// with version-level data (index, drawn and approved data, phase, state), whose Drawing
        /// holds the drawing-level data (number, scale, size, kind, type, designer). Entries
        /// missing either level keep only amount, comment and format.
        /// </summary>
        public static SendingItem GetDummy(TALDAREN.Model.SendingItem s)
        {
            if (s == null)
                return null;
            var result = new SendingItem
            {
                Medium = s.Medium,
                ResponseNeeded = s.ResponseNeeded,
            };
            foreach (var d in s.SendingDrawings)
            {
                var dr = new SendingDrawing
                {
                    Amount = d.Amount,
                    Comment = d.Comment,
                };
                if (d.Drawing != null && d.Drawing.Drawing != null)
                {
                    // The display name starts with the drawing description and adds the version
                    // description in parentheses, or uses the version description alone when the
                    // drawing has none. For example, drawing "Plan A" with version "Revised" gives
                    // "Plan A (Revised)", an empty drawing description gives "Revised", and a
                    // blank version description leaves "Plan A".
                    dr.DrawingName = d.Drawing.Drawing.Description;
                    if (!string.IsNullOrWhiteSpace(d.Drawing.Description))
                    {
                        if (string.IsNullOrWhiteSpace(dr.DrawingName))
                            dr.DrawingName = d.Drawing.Description;
                        else
                            dr.DrawingName += " (" + d.Drawing.Description + ")";
                    }
                    dr.ClientNumber = d.Drawing.Drawing.ClientNumber;
                    dr.DateDesigned = d.Drawing.Drawing.DateDesigned;
                    dr.DateDrawn = d.Drawing.DateDrawn;
                    dr.DateApproved = d.Drawing.DateApproved;
                    dr.DateReceived = d.Drawing.Drawing.Received;
                    dr.DrawnBy = d.Drawing.DrawnBy;
                    dr.ApprovedBy = d.Drawing.ApprovedBy;
                    // Lookup values are each checked before mapping, since the metadata overloads
                    // do not accept null.
                    if (d.Drawing.Drawing.Designer != null)
                        dr.Designer = GetDummy(d.Drawing.Drawing.Designer);
                    dr.Scale = d.Drawing.Drawing.Scale;
                    dr.Size = d.Drawing.Drawing.Size;
                    if (d.Drawing.DesignPhase != null)
                        dr.DesignPhase = GetDummy(d.Drawing.DesignPhase);
                    if (d.Drawing.DesignState != null)
                        dr.DesignState = GetDummy(d.Drawing.DesignState);
                    if (d.Drawing.Drawing.DrawingKind != null)
                        dr.DrawingKind = GetDummy(d.Drawing.Drawing.DrawingKind);
                    if (d.Drawing.Drawing.DrawingType != null)
                        dr.DrawingType = GetDummy(d.Drawing.Drawing.DrawingType);
                    if (d.Drawing.Drawing.CustomAttribute != null)
                        dr.CustomAttribute = GetDummy(d.Drawing.Drawing.CustomAttribute);
                    dr.DrawingNumber = d.Drawing.Drawing.Number;
                    dr.DrawingIndex = d.Drawing.Index;
                }
                dr.Format = d.Format;
                result.Drawings.Add(dr);
            }
            result.SendingNumber = s.SendingNumber;
            result.SentBy = s.SentBy;
            result.SentOn = s.SentOn;
            result.SentTo = s.SentTo;
            result.Text = s.Text;
            // Items default to incoming. Only the Model.OutgoingSendingItem subtype sets
            // IsOutgoing and the response fields.
            result.IsOutgoing = false;
            if (s is Model.OutgoingSendingItem)
            {
                var o = s as Model.OutgoingSendingItem;
                result.IsOutgoing = true;
                result.ResponseReceived = o.ResponseReceived;
                result.ResponseReceivedBy = o.ResponseReceivedBy;
            }
            return result;
        }
        #endregion

        #region Drawing Meta
        /// <summary>
        /// The drawing metadata overloads copy Name, Symbol and Order and do not check for null, so
        /// callers test the reference first, as the drawing and sending overloads do.
        /// </summary>
        public static DesignPhase GetDummy(Model.DesignPhase d)
        {
            return new DesignPhase
            {
                Name = d.Name,
                Symbol = d.Symbol,
                Order = d.Order,
            };
        }

        public static DesignState GetDummy(Model.DesignState d)
        {
            return new DesignState
            {
                Name = d.Name,
                Symbol = d.Symbol,
                Order = d.Order,
            };
        }

        public static DrawingKind GetDummy(Model.DrawingKind d)
        {
            return new DrawingKind
            {
                Name = d.Name,
                Symbol = d.Symbol,
                Order = d.Order,
            };
        }

        public static DrawingType GetDummy(Model.DrawingType d)
        {
            return new DrawingType
            {
                Name = d.Name,
                Symbol = d.Symbol,
                Order = d.Order,
            };
        }

        public static Reports.DTO.DrawingCustomAttribute GetDummy(Model.DrawingCustomAttribute d)
        {
            return new Reports.DTO.DrawingCustomAttribute
            {
                Name = d.Name,
                Symbol = d.Symbol,
                Order = d.Order,
            };
        }

        /// <summary>
        /// A designer's name is its company's name; without a company, Name is null and only Symbol
        /// is set.
        /// </summary>
        public static Reports.DTO.Designer GetDummy(Model.Designer d)
        {
            return new Reports.DTO.Designer
            {
                Name = d.Company?.Name,
                Symbol = d.Symbol,
            };
        }

        /// <summary>
        /// Collects a project's drawing lookup lists and their configured headings for reports.
        /// Each list is copied in source order through the metadata overloads, and p must be
        /// non-null.
        /// </summary>
        public static DrawingsData GetDummy(TALDAREN.Model.Project p)
        {
            var result = new DrawingsData
            {
                DesignPhasesName = p.DesignPhasesName,
                DesignStatesName = p.DesignStatesName,
                DrawingKindsName = p.DrawingKindsName,
                DrawingTypesName = p.DrawingTypesName,
                CustomAttributesName = p.DrawingCustomAttributesName,
            };
            if (p.DrawingDesigners.Any())
                p.DrawingDesigners.ToList().ForEach(x => result.Designers.Add(GetDummy(x)));
            if (p.DesignPhases.Any())
                p.DesignPhases.ToList().ForEach(x => result.DesignPhases.Add(GetDummy(x)));
            if (p.DesignStates.Any())
                p.DesignStates.ToList().ForEach(x => result.DesignStates.Add(GetDummy(x)));
            if (p.DrawingKinds.Any())
                p.DrawingKinds.ToList().ForEach(x => result.DrawingKinds.Add(GetDummy(x)));
            if (p.DrawingTypes.Any())
                p.DrawingTypes.ToList().ForEach(x => result.DrawingTypes.Add(GetDummy(x)));
            if (p.DrawingCustomAttributes.Any())
                p.DrawingCustomAttributes.ToList().ForEach(x => result.CustomAttributes.Add(GetDummy(x)));
            return result;
        }
        #endregion

        #region Photos
        /// <summary>
        /// Maps a photo held by a PhotoModel, returning null when either the model or its photo is
        /// missing. The bytes come from model.GetBytes() rather than from a controller.
        /// </summary>
        public static Reports.DTO.Photo GetDummy(Controllers.Photos.PhotoModel model)
        {
            if (model == null || model.Photo == null)
                return null;
            var photo = model.Photo;
            var result = GetPhoto(photo, model.GetBytes());
            return result;
        }
        #endregion

        #region Project letters

        /// <summary>
        /// Copies a letter's name, subject, start and end; returns null for null.
        /// </summary>
        public static ProjectLetter GetDummy(Model.ProjectLetter l)
        {
            if (l == null)
                return null;
            var result = new ProjectLetter
            {
                LetterEnd = l.LetterEnd,
                LetterStart = l.LetterStart,
                Name = l.Name,
                Subject = l.Subject,
            };
            return result;
        }

        #endregion

        #region To do items

        /// <summary>
        /// Maps a to-do item, with priority and status rendered in culture ci and the creator and
        /// responsible person reduced to names.
        /// </summary>
        public static TodoItem GetDummy(Model.TodoItem t, CultureInfo ci)
        {
            if (t == null)
                return null;
            var result = new TodoItem
            {
                Comments = t.Comments,
            };
            if (t.Creator != null)
                result.CreatedBy = t.Creator.Name;
            result.CreatedOn = t.DateCreated;
            result.Description = t.Description;
            result.DueDate = t.DueDate;
            result.DueInDays = t.DueInDays;
            result.IsFinished = t.IsFinished;
            result.IsNew = t.IsNew;
            // The module entity is first turned into a module type by ModuleTypeHelper, and that
            // type's name is shown.
            if (t.Module != null)
                result.Module = TALDAREN.Model.Helpers.ModuleTypeHelper.GetName(TALDAREN.Model.Helpers.ModuleTypeHelper.GetModuleType(t.Module));
            result.OverDue = t.OverDue;
            result.PercentComplete = t.PercentComplete;
            if (t.Priority != null)
                result.Priority = t.Priority.GetName(ci);
            if (t.Responsible != null)
                result.Responsible = t.Responsible.Name;
            if (t.Status != null)
                result.Status = t.Status.GetName(ci);
            return result;
        }

        #endregion

        #region TimeRecording
        /// <summary>
        /// Maps a day of time recording with its performance entries. The entries carry their
        /// project and cost account as stored, and the day's employee is reduced to a name.
        /// </summary>
        public static TimeDay GetDummy(Model.TimeDay d)
        {
            if (d == null)
                return null;
            var result = new TimeDay
            {
                Day = d.Day,
                Break = d.Break,
            };
            if (d.Category != null)
                result.Category = d.Category.Name;
            result.Comment = d.Comment;
            if (d.Employee != null)
                result.Employee = d.Employee.Name;
            result.End = d.End;
            result.Overtime = d.Overtime;
            // Performance entries copy start, end and duration as stored; Total on the day is not
            // derived from them here.
            foreach (var per in d.Performance)
            {
                var p = new TimePerformanceItem
                {
                    Comment = per.Comment,
                    CostAccount = per.CostAccount,
                    Duration = per.Duration,
                    End = per.End,
                    Project = per.Project,
                    Start = per.Start,
                };
                result.Performance.Add(p);
            }
            result.RequiredWork = d.RequiredWork;
            result.Start = d.Start;
            result.Total = d.Total;
            return result;
        }

        /// <summary>
        /// Maps a single performance entry together with the date and employee of its day. p.Day
        /// must be set, since its Day is read without a check.
        /// </summary>
        public static TimePerformance GetDummy(Model.TimePerformance p)
        {
            if (p == null)
                return null;
            var result = new TimePerformance
            {
                Day = p.Day.Day,
                Comment = p.Comment,
                CostAccount = p.CostAccount,
                Duration = p.Duration,
                End = p.End,
                Project = p.Project,
                Start = p.Start,
            };
            if (p.Day.Employee != null)
                result.Employee = p.Day.Employee.Name;
            return result;
        }
        #endregion

        #region Links
        public static Reports.DTO.Link GetDummy(Model.Link l)
        {
            if (l == null)
                return null;
            var result = new Reports.DTO.Link
            {
                Area = l.Area,
                Category = l.Category,
                Date = l.Date,
                Description = l.Description,
                URL = l.URL,
                Usage = l.Usage,
            };
            return result;
        }
        #endregion


        #region QC

        /// <summary>
        /// Builds the matrix form of a QC list: items in Sort order, each with a combined location
        /// and check result, without photos. The list must be non-null.
        /// </summary>
        public static QCMatrixList GetDummy(Model.QCList l)
        {
            var result = new QCMatrixList
            {
                Name= l.Name,
                DateChecked = l.CheckedOn,
                CheckedBy = l.CheckedBy,
            };
            foreach (var i in l.QCItems.OrderBy(x=>x.Sort))
            {
                var item = GetDummy(i);
                result.Items.Add(item);
            }
            if (l.QCPhase != null)
                result.Phase = l.QCPhase.Name;
            if (l.QCTrade != null)
                result.Trade = l.QCTrade.Name;
            return result;
        }
        /// <summary>
        /// The location joins the WBS full name and the item's own location with " - ", but only
        /// when both are present. For example, WBS "B1/L2" with location "Room 5" gives "B1/L2 -
        /// Room 5", and no item location gives "B1/L2". No WBS item leaves Location unset even when
        /// the item has a location.
        /// </summary>
        public static QCMatrixItem GetDummy(Model.QCItem i)
        {
            var result = new QCMatrixItem();

            if (i.WBSItem != null)
                result.Location = i.WBSItem.FullName;
            if (!string.IsNullOrEmpty(result.Location) && !string.IsNullOrWhiteSpace(i.Location))
                result.Location += " - " + i.Location;
            // The check result text comes from QCHelper.GetStatusName applied to CheckOK.
            result.CheckResult = QCHelper.GetStatusName(i.CheckOK);
            result.Check = i.Check;
            result.CheckCriteria = i.AcceptanceCriteria;
            result.Comments = i.Comments;
            return result;
        }

        /// <summary>
        /// Builds the full form of a QC list, with the completion flag and items in Sort order.
        /// Each item is mapped with manager, so its photos are included.
        /// </summary>
        public static QCList GetDummy(Model.QCList l, QCController manager)
        {
            var result = new QCList
            {
                Name = l.Name,
                DateChecked = l.CheckedOn,
                CheckedBy = l.CheckedBy,
                IsCompleted = l.IsCompleted,
            };
            foreach (var i in l.QCItems.OrderBy(x => x.Sort))
            {
                var item = GetDummy(i, manager);
                result.Items.Add(item);
            }
            if (l.QCPhase != null)
                result.Phase = l.QCPhase.Name;
            if (l.QCTrade != null)
                result.Trade = l.QCTrade.Name;
            return result;
        }

        /// <summary>
        /// Unlike the matrix form, the item keeps its location and WBS name separately, keeps its
        /// category, and records whether a deficiency was raised. Photo bytes come from
        /// manager.GetPhotoFile.
        /// </summary>
        public static QCItem GetDummy(Model.QCItem i, QCController manager)
        {
            var result = new QCItem
            {
                Sort = i.Sort,
                Location = i.Location,
            };
            if (i.WBSItem != null)
                result.WBSItem = i.WBSItem.FullName;
            // A deficiency counts as created whenever DeficiencyID holds a value.
            result.DeficiencyCreated = i.DeficiencyID != null;
            result.Category = i.Category;
            result.CheckResult = QCHelper.GetStatusName(i.CheckOK);
            result.Check = i.Check;
            result.CheckCriteria = i.AcceptanceCriteria;
            result.Comments = i.Comments;
            foreach (var ph in i.Photos)
            {
                var pho = GetPhoto(ph, manager.GetPhotoFile(ph));
                result.Photos.Add(pho);
            }
            return result;
        }
        #endregion

        #region Concrete

        /// <summary>
        /// Maps a concrete placement with its concrete, delivery slips and tests. OrderQuantity is
        /// nullable in the model and becomes 0 when missing, and the WBS position is shown by Name
        /// here, not FullName.
        /// </summary>
        public static ConcretePlacement GetDummy(Model.ConcretePlacement p)
        {
            if (p == null)
                return null;
            var result = new ConcretePlacement
            {
                ConstructionElement= p.ConstructionElement,
                ExposureClass= p.ExposureClass,
                Location= p.Location,
                MoistureClass= p.MoistureClass,
                Date= p.PlacementDate,
                PlacementStart= p.PlacementStart,
                PlacementEnd= p.PlacementEnd,
                Quantity= p.Quantity,
                OrderQuantity = p.OrderQuantity.GetValueOrDefault(),
            };
            // The concrete's properties are copied only when a concrete is linked, and its
            // supplier is mapped from the concrete's company, staying null without one.
            if (p.Concrete!=null)
            {
                result.Concrete = new Concrete
                {
                    Additives= p.Concrete.Additives,
                    Admixtures= p.Concrete.Admixtures,
                    AggregateKind= p.Concrete.AggregateKind,
                    CementKind= p.Concrete.CementKind,
                    ChlorideClass= p.Concrete.ChlorideClass,
                    Supplier= p.Concrete.Company!=null?GetDummy(p.Concrete.Company):null,
                    ConcreteKind= p.Concrete.ConcreteKind,
                    ConcreteNumberSite= p.Concrete.ConcreteNumberSite,
                    ConsistencyClass= p.Concrete.ConsistencyClass,
                    ExpositionClass= p.Concrete.ExpositionClass,
                    FieldOfApplication= p.Concrete.FieldOfApplication,
                    FreshConcreteTemperature= p.Concrete.FreshConcreteTemperature,
                    MaxGrainSize= p.Concrete.MaxGrainSize,
                    ModulusOfElasticity= p.Concrete.ModulusOfElasticity,
                    MoistureClass= p.Concrete.MoistureClass,
                    MonitoringClass= p.Concrete.MonitoringClass,
                    Number= p.Concrete.Number,
                    OtherTechnicalRequirements= p.Concrete.OtherTechnicalRequirements,
                    PerformanceClass= p.Concrete.PerformanceClass,
                    RawDensityClass= p.Concrete.RawDensityClass,
                    RawDensityTargetHeavyConcrete= p.Concrete.RawDensityTargetHeavyConcrete,
                    ReqFrostResistance= p.Concrete.ReqFrostResistance,
                    SplittingTensileStrength= p.Concrete.SplittingTensileStrength,
                    StrengthClass= p.Concrete.StrengthClass,
                    StrengthDevelopment= p.Concrete.StrengthDevelopment,
                    TemperatureDevelopment= p.Concrete.TemperatureDevelopment,
                    TensileStrength= p.Concrete.TensileStrength,
                    TestAge= p.Concrete.TestAge,
                    WaterPenetrationResistance= p.Concrete.WaterPenetrationResistance,
                };
            }
            if (p.WBSItem!=null)
                result.WBSItem = p.WBSItem.Name;

            // Placement slips are link entries whose DeliverySlip is mapped; a null slip adds a
            // null entry, since the slip overload returns null.
            foreach (var ds in p.DeliverySlips)
            {
                var del = GetDummy(ds.DeliverySlip);
                result.DeliverySlips.Add(del);
            }
            foreach (var t in p.Tests)
            {
                result.Tests.Add(GetDummy(t));
            }
            return result;
        }

        /// <summary>
        /// Maps a delivery slip with its constituent lists. The nullable Delay, DeliveredQuantity,
        /// DeliverySlipQuantity and RemainingQuantity become 0 when missing, so a report cannot
        /// tell a missing value from zero.
        /// </summary>
        public static ConcreteDeliverySlip GetDummy(Model.ConcreteDeliverySlip ds)
        {
            if (ds == null)
                return null;
            var result = new ConcreteDeliverySlip
            {
                AddedAdmixtureDescription= ds.AddedAdmixtureDescription,
                AddedAdmixtureDosing= ds.AddedAdmixtureDosing,
                AddedAdmixtureLocation= ds.AddedAdmixtureLocation,
                AddedAdmixtureMax= ds.AddedAdmixtureMax,
                AddedAdmixtureQuantity= ds.AddedAdmixtureQuantity,
                AddedAdmixtureResponsible= ds.AddedAdmixtureResponsible,
                AddedAdmixtureTime= ds.AddedAdmixtureTime,
                AddedAdmixtureType= ds.AddedAdmixtureType,
                AddedLater= ds.AddedLater,
                AddedWaterExtra= ds.AddedWaterExtra,
                AddedWaterPlanned= ds.AddedWaterPlanned,
            };
            // Each constituent list (additives, admixtures, aggregates, cements, waters) is copied
            // entry by entry, in source order.
            foreach (var ad in ds.Additives)
            {
                result.Additives.Add(new ConcreteAdditive
                {
                    Description= ad.Description,
                    Info= ad.Info,
                    Producer= ad.Producer,
                    Quantity= ad.Quantity,
                });
            }
            foreach (var ad in ds.Admixtures)
            {
                result.Admixtures.Add(new ConcreteAdmixture
                {
                    Description= ad.Description,
                    Info= ad.Info,
                    Producer= ad.Producer,
                    Quantity= ad.Quantity, 
                });
            }
            foreach (var ag in ds.Aggregates)
            {
                result.Aggregates.Add(new ConcreteAggregate
                {
                    Description= ag.Description,
                    Info= ag.Info,
                    Quantity= ag.Quantity,
                });
            }
            foreach (var ce in ds.Cements)
            {
                result.Cements.Add(new ConcreteCement
                {
                    Description= ce.Description,
                    Info= ce.Info,
                    Quantity= ce.Quantity,
                });
            }
            foreach (var wa in ds.Waters)
            {
                result.Waters.Add(new ConcreteWater
                {
                    Description= wa.Description,
                    Quantity= wa.Quantity,
                });
            }
            result.ArrivalAtSite= ds.ArrivalAtSite;
            result.CertificationBody= ds.CertificationBody;
            result.ChlorideContent= ds.ChlorideContent;
            result.ConcreteFactory= ds.ConcreteFactory;
            result.ConcreteType= ds.ConcreteType;
            result.Delay= ds.Delay.GetValueOrDefault();
            result.DeliveredQuantity= ds.DeliveredQuantity.GetValueOrDefault();
            result.DeliveryDate= ds.DeliveryDate;
            result.DeliverySlipQuantity= ds.DeliverySlipQuantity.GetValueOrDefault();
            result.DepartureAtPlant= ds.DepartureAtPlant;
            result.Distance= ds.Distance;
            result.ExpositionClass= ds.ExpositionClass;
            result.Loading= ds.Loading;
            result.MaxWaterCementRatio= ds.MaxWaterCementRatio;
            result.MoistureClass= ds.MoistureClass;
            result.NominalMaximumGrainSize= ds.NominalMaximumGrainSize;
            result.OrderNumber= ds.OrderNumber;
            result.PressureStrengthClass= ds.PressureStrengthClass;
            result.RawDensityClass= ds.RawDensityClass;
            result.RemainingQuantity= ds.RemainingQuantity.GetValueOrDefault();
            result.SlipNumber= ds.SlipNumber;
            result.StrengthDevelopment= ds.StrengthDevelopment;
            // The supplier is mapped through the matching overload only when set; otherwise it
            // stays unset.
            if (ds.Supplier!=null)
                result.Supplier= GetDummy(ds.Supplier);
            result.TargetConsistencyClass= ds.TargetConsistencyClass;
            result.TestAge= ds.TestAge;
            result.TruckDriver= ds.TruckDriver;
            result.TruckLicensePlate= ds.TruckLicensePlate;
            result.TruckNumber= ds.TruckNumber;
            result.UnloadingFinished= ds.UnloadingFinished;
            result.UnloadingStarted= ds.UnloadingStarted;
            result.Usage= ds.Usage;
            result.UsagePeriod= ds.UsagePeriod;
            result.ConcreteTemperature = ds.ConcreteTemperature;
            return result;
        }


        public static ConcreteTest GetDummy(Model.ConcreteTest t)
        {
            if (t == null)
                return null;
            var result = new ConcreteTest { };
            return result;
        }
        #endregion
        #region Helpers
        /// <summary>
        /// Shared by the deficiency, daily report, meeting item, QC and PhotoModel paths: copies a
        /// photo's metadata together with the bytes the caller fetched. The WBS item and the
        /// photographer are optional and give null names when missing.
        /// </summary>
        private static Reports.DTO.Photo GetPhoto(Model.Photo p, byte[] data)
        {
            var result = new Reports.DTO.Photo
            {
                ID = p.ID,
                Data = data,
                BitDepth = p.BitDepth,
                Description = p.Description,
                FileDate = p.FileDate,
                FileName = p.FileName,
                FileSize = p.FileSize,
                Headline = p.Headline,
                Height = p.Height,
                EnteredByClient = p.EnteredByClient,
                Internal = p.Internal,
                HorizontalResolution = p.HorizontalResolution,
                Keywords = p.Keywords,
                WBSItem = p.WBSItem?.FullName,
                Location = p.Location,
                Occasion = p.Occasion,
                PhotoTaken = p.PhotoTaken,
                PhotoTakenBy = p.PhotoTakenBy?.Name,
                VerticalResolution = p.VerticalResolution,
                Width = p.Width,
            };
            // Each responsible is copied with its comment and its company's name, or null when it
            // has no company.
            foreach (var r in p.Responsibles)
            {
                var res = new Responsible
                {
                    Comment = r.Comment,
                    Company = r.Company?.Name
                };
                result.Responsibles.Add(res);
            }
            return result;
        }
        #endregion
    }
}
