/*
 * Provides the administrative data operations on the shared `context`: application-wide settings,
 * the logo and letter images, a long series of ordered lookup lists, and permanent removal of
 * employees, companies and projects already flagged as deleted. The lookup lists share one
 * pattern. Get sorts by Order and repairs duplicate zero orders, Add appends after the stored
 * maximum, and Delete refuses locked entries, optionally moves every dependent to a replacement,
 * then deletes. The image setters read files through LoadFile and write into the one
 * ApplicationTemplate that GetApplicationTemplate finds or creates. The hard-delete methods remove
 * dependents before their owners, and only GetLogos calls SaveChanges itself.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Drawing;
using System.IO;
using System.Linq;
using TALDAREN.Controllers.Configuration;
using TALDAREN.Model;
using Region = TALDAREN.Model.Region;
using BELVOVEX.Tools.Drawing;

namespace TALDAREN.Controllers.Admin
{
    using TALDAREN.ResX;

    /// <summary>
    /// Each public method works on the inherited `context`, so entities returned by one call and
    /// passed back into another must come from the same controller instance.
    /// </summary>
    public class AdminController : GeneralController
    {
        /// <summary>
        /// Passes both arguments straight to the base constructor and adds no state of its own.
        /// </summary>
        public AdminController(ConnectionManager connectionManager, String userName)
            : base(connectionManager, userName)
        {
        }

        /// <summary>
        /// Used when no ConnectionManager is supplied; the base constructor handles the rest.
        /// </summary>
        public AdminController(String userName)
            : base(userName)
        {
        }

        /// <summary>
        /// Holds the template last fetched by one of the Set or Clear image methods; each of those
        /// methods reassigns it before writing.
        /// </summary>
        private ApplicationTemplate template;

        /// <summary>
        /// Editing is allowed exactly when the user holds the ViewApplicationSettings right; no
        /// other right is checked.
        /// </summary>
        public Boolean CanEdit()
        {
            return HasRight(Rights.ViewApplicationSettings);
        }

        /// <summary>
        /// Reads the front page URL from the first ApplicationSetting row; returns null when the
        /// table is empty.
        /// </summary>
        public String GetURL()
        {
            ApplicationSetting setting = context.ApplicationSettings.FirstOrDefault();
            return (setting == null) ? null : setting.FrontPageURL;
        }

        /// <summary>
        /// Changes the URL on the first settings row only; it does not save.
        /// </summary>
        public void SetURL(String url)
        {
            ApplicationSetting setting = context.ApplicationSettings.FirstOrDefault();
            // With no settings row the call does nothing, and no row is created to hold the URL.
            if (setting != null)
            {
                setting.FrontPageURL = url;
            }
        }

        /// <summary>
        /// Checks that the file exists and has an allowed extension, decodes it, and returns its
        /// bytes via ImageToByteArray; throws FileNotFoundException or NotSupportedException
        /// otherwise.
        /// </summary>
        private static Byte[] LoadFile(String fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(TALDAREN.MessageFileNotFoundError, fileName);
            }
            // The extension is lower-cased first, so "logo.PNG" passes as ".png", while ".jpeg"
            // and ".gif" are still rejected.
            String extension = Path.GetExtension(fileName).ToLower();
            if (extension != ".jpg" && extension != ".bmp" && extension != ".wmf" && extension != ".emf" && extension != ".png")
            {
                throw new NotSupportedException("Cannot use file format");
            }
            // Image.FromFile keeps the file open while the image lives, so the pixels are copied
            // into a new Bitmap and the source is disposed before conversion, which releases the
            // file.
            Image source = Image.FromFile(fileName);
            Bitmap image = new Bitmap(source);
            source.Dispose();
            return image.ImageToByteArray();
        }

        /// <summary>
        /// Returns every Logo. When there is none, it seeds one standard logo from the installed
        /// Templates folder.
        /// </summary>
        public List<Logo> GetLogos()
        {
            var query = from i in context.Logos select i;
            List<Logo> list = Executor.GetList(query);
            // Seeding runs only on an empty table, so a deleted standard logo returns on the next
            // call once all logos are gone.
            if (list.Count == 0)
            {
                // AddLogo returns null when reportlogo.png is missing; the method then returns the
                // empty list unchanged.
                Logo logo = AddLogo(Path.Combine(Globals.CurrentPath, "Templates", "reportlogo.png"));
                if (logo != null)
                {
                    logo.IsStandard = true;
                    // The seeded logo is saved at once, unlike logos added through AddLogo, which
                    // wait for the caller to save.
                    this.SaveChanges();
                    list.Add(logo);
                }
            }
            return list;
        }

        /// <summary>
        /// Creates a Logo named after the file name without its extension, filled with the image
        /// bytes; returns null when the file does not exist.
        /// </summary>
        public Logo AddLogo(String fileName)
        {
            if (File.Exists(fileName))
            {
                Logo logo = new Logo();
                // The entity joins the set before LoadFile runs, so an unsupported extension
                // throws after the Logo is already added to the context, with no Data.
                context.Logos.Add(logo);
                logo.Name = Path.GetFileNameWithoutExtension(fileName);
                logo.Data = LoadFile(fileName);
                return logo;
            }
            return null;
        }

        /// <summary>
        /// Removes the given logo through DeleteItem; a standard logo is not treated differently
        /// here.
        /// </summary>
        public void DeleteLogo(Logo logo)
        {
            DeleteItem(logo, context.Logos);
        }

        /// <summary>
        /// Returns the single ApplicationTemplate, creating and adding one when neither the context
        /// nor the store holds it.
        /// </summary>
        public ApplicationTemplate GetApplicationTemplate()
        {
            var query = from i in context.ApplicationTemplates select i;
            // Checking Local first finds a template added earlier in this context but not yet
            // saved. Without it, each call before a save would add another new template.
            ApplicationTemplate setting = context.ApplicationTemplates.Local.FirstOrDefault() ?? Executor.GetFirstOrDefault(query);
            // A new template takes its address image, letter header and footer from PNG files in
            // the Templates folder; any file that is missing leaves that field null.
            if (setting == null)
            {
                setting = new ApplicationTemplate();
                if (File.Exists(Path.Combine(Globals.CurrentPath, "Templates", "addressimage.png")))
                {
                    setting.AddressImage = Image.FromFile(Path.Combine(Globals.CurrentPath, "Templates", "addressimage.png")).ImageToByteArray();
                }
                if (File.Exists(Path.Combine(Globals.CurrentPath, "Templates", "letterheader.png")))
                {
                    setting.LetterHeader = Image.FromFile(Path.Combine(Globals.CurrentPath, "Templates", "letterheader.png")).ImageToByteArray();
                }
                if (File.Exists(Path.Combine(Globals.CurrentPath, "Templates", "letterfooter.png")))
                {
                    setting.LetterFooter = Image.FromFile(Path.Combine(Globals.CurrentPath, "Templates", "letterfooter.png")).ImageToByteArray();
                }
                // Adding to the set makes the next call find this same object through Local.
                context.ApplicationTemplates.Add(setting);
            }
            return setting;
        }

        /// <summary>
        /// Fetches, or creates on first use, the template and returns its address image bytes,
        /// which may be null.
        /// </summary>
        public Byte[] GetAddressImage()
        {
            return GetApplicationTemplate().AddressImage;
        }

        /// <summary>
        /// LoadFile runs before the assignment, so a missing or unsupported file throws and leaves
        /// the stored image unchanged.
        /// </summary>
        public void SetAddressImage(String fileName)
        {
            this.template = GetApplicationTemplate();
            this.template.AddressImage = LoadFile(fileName);
        }

        /// <summary>
        /// Setting the field to null removes the image; the template itself stays.
        /// </summary>
        public void ClearAddressImage()
        {
            this.template = GetApplicationTemplate();
            this.template.AddressImage = null;
        }

        /// <summary>
        /// Same lookup as GetAddressImage, returning the letter header bytes or null.
        /// </summary>
        public Byte[] GetLetterHeader()
        {
            return GetApplicationTemplate().LetterHeader;
        }

        /// <summary>
        /// Replaces the letter header with the file's bytes; LoadFile errors propagate before any
        /// change.
        /// </summary>
        public void SetLetterHeader(String fileName)
        {
            this.template = GetApplicationTemplate();
            this.template.LetterHeader = LoadFile(fileName);
        }

        /// <summary>
        /// Clears only the letter header; the address image and footer keep their values.
        /// </summary>
        public void ClearLetterHeader()
        {
            this.template = GetApplicationTemplate();
            this.template.LetterHeader = null;
        }

        /// <summary>
        /// Returns the letter footer bytes from the single template, or null when none was set.
        /// </summary>
        public Byte[] GetLetterFooter()
        {
            return GetApplicationTemplate().LetterFooter;
        }

        /// <summary>
        /// Replaces the letter footer; LoadFile errors leave the old value in place.
        /// </summary>
        public void SetLetterFooter(String fileName)
        {
            this.template = GetApplicationTemplate();
            this.template.LetterFooter = LoadFile(fileName);
        }

        /// <summary>
        /// Clears only the letter footer on the single template.
        /// </summary>
        public void ClearLetterFooter()
        {
            this.template = GetApplicationTemplate();
            this.template.LetterFooter = null;
        }

        /// <summary>
        /// Returns company categories sorted by Order, renumbering them when the stored orders have
        /// collapsed to zero.
        /// </summary>
        public List<CompanyCategory> GetCompanyCategories()
        {
            var query = from i in context.CompanyCategories orderby i.Order select i;
            List<CompanyCategory> list = Executor.GetList(query);
            // Renumbering runs only when more than one entry has Order 0. Orders 0,0,0,3 become
            // 0,1,2,3, following the order in which the query returned them.
            if (list.Count(x => x.Order == 0) > 1)
            {
                for (Int32 o = 0; o < list.Count; o++)
                {
                    list[o].Order = o;
                }
            }
            return list;
        }

        /// <summary>
        /// Creates a category named through NameDE and places it after every stored entry; the
        /// caller saves.
        /// </summary>
        public CompanyCategory AddCompanyCategory(String name)
        {
            CompanyCategory item = new CompanyCategory() { NameDE = name };
            Int32 i = 0;
            // Any() and Max() query the store, so entries added in this context but not yet saved
            // are not counted. Two adds before a save therefore both receive the same Order.
            if (context.CompanyCategories.Any())
            {
                // Stored orders 0,1,4 give the new entry Order 5; an empty table leaves it at 0.
                i = context.CompanyCategories.Max(x => x.Order) + 1;
            }
            item.Order = i;
            context.CompanyCategories.Add(item);
            return item;
        }

        /// <summary>
        /// Deletes a category after moving its companies and project companies to the replacement;
        /// with a null replacement, nothing is moved before the delete.
        /// </summary>
        public void DeleteCompanyCategory(CompanyCategory item, CompanyCategory replacement)
        {
            // Locked entries are system options. The error goes to OnDataError and the method
            // returns without deleting.
            if (item.Locked)
            {
                this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionIsSystemOption, item)));
                return;
            }
            if (replacement != null)
            {
                // Choosing the item as its own replacement is reported the same way and stops the
                // delete, since the dependents would otherwise point at the entry being removed.
                if (item == replacement)
                {
                    this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionAndReplacementAreEqual, item)));
                    return;
                }
                // Both collections are loaded first, so dependents that are not yet in memory are
                // also reassigned.
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.Companies);
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.ProjectCompanies);
                // ToList takes a snapshot, so changes to the navigation collection made while
                // reassigning do not disturb the loop.
                item.Companies.ToList().ForEach(x => x.Category = replacement);
                item.ProjectCompanies.ToList().ForEach(x => x.Category = replacement);
            }
            DeleteItem(item, context.CompanyCategories);
        }

        /// <summary>
        /// Same ordering and zero-order repair as for company categories, applied to languages.
        /// </summary>
        public List<Language> GetLanguages()
        {
            var query = from i in context.Languages orderby i.Order select i;
            List<Language> list = Executor.GetList(query);
            // Orders 0,0 for two languages become 0 and 1.
            if (list.Count(x => x.Order == 0) > 1)
            {
                for (Int32 o = 0; o < list.Count; o++)
                {
                    list[o].Order = o;
                }
            }
            return list;
        }

        /// <summary>
        /// Appends a language after the stored maximum Order, or at 0 when none is stored.
        /// </summary>
        public Language AddLanguage(String name)
        {
            Language item = new Language() { NameDE = name };
            Int32 i = 0;
            if (context.Languages.Any())
            {
                i = context.Languages.Max(x => x.Order) + 1;
            }
            item.Order = i;
            context.Languages.Add(item);
            return item;
        }

        /// <summary>
        /// Locked languages and self-replacement are reported and stop the delete. Otherwise the
        /// employees using this language move to the replacement first.
        /// </summary>
        public void DeleteLanguage(Language item, Language replacement)
        {
            if (item.Locked)
            {
                this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionIsSystemOption, item)));
                return;
            }
            if (replacement != null)
            {
                if (item == replacement)
                {
                    this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionAndReplacementAreEqual, item)));
                    return;
                }
                // Only Employees refer to a language here, so it is the only collection loaded and
                // reassigned.
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.Employees);
                item.Employees.ToList().ForEach(x => x.Language = replacement);
            }
            DeleteItem(item, context.Languages);
        }

        /// <summary>
        /// Returns project statuses by Order, renumbering from 0 when several share Order 0.
        /// </summary>
        public List<ProjectStatus> GetProjectStatuses()
        {
            var query = from i in context.ProjectStatuses orderby i.Order select i;
            List<ProjectStatus> list = Executor.GetList(query);
            if (list.Count(x => x.Order == 0) > 1)
            {
                for (Int32 o = 0; o < list.Count; o++)
                {
                    list[o].Order = o;
                }
            }
            return list;
        }

        /// <summary>
        /// New statuses get the stored maximum Order plus one, so they appear last in
        /// GetProjectStatuses.
        /// </summary>
        public ProjectStatus AddProjectStatus(String name)
        {
            ProjectStatus item = new ProjectStatus() { NameDE = name };
            Int32 i = 0;
            if (context.ProjectStatuses.Any())
            {
                i = context.ProjectStatuses.Max(x => x.Order) + 1;
            }
            item.Order = i;
            context.ProjectStatuses.Add(item);
            return item;
        }

        /// <summary>
        /// Moves projects to the replacement status before deleting; a locked status or an
        /// identical replacement aborts via OnDataError.
        /// </summary>
        public void DeleteProjectStatus(ProjectStatus item, ProjectStatus replacement)
        {
            if (item.Locked)
            {
                this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionIsSystemOption, item)));
                return;
            }
            if (replacement != null)
            {
                if (item == replacement)
                {
                    this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionAndReplacementAreEqual, item)));
                    return;
                }
                // Projects are loaded before reassigning, so every project using the status, not
                // just those already tracked, gets the replacement.
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.Projects);
                item.Projects.ToList().ForEach(x => x.Status = replacement);
            }
            DeleteItem(item, context.ProjectStatuses);
        }

        /// <summary>
        /// Returns countries by Order with the usual zero-order repair.
        /// </summary>
        public List<Country> GetCountries()
        {
            var query = from i in context.Countries orderby i.Order select i;
            List<Country> list = Executor.GetList(query);
            if (list.Count(x => x.Order == 0) > 1)
            {
                for (Int32 o = 0; o < list.Count; o++)
                {
                    list[o].Order = o;
                }
            }
            return list;
        }

        /// <summary>
        /// Appends a country; like the other Add methods it reads the maximum from stored rows
        /// only.
        /// </summary>
        public Country AddCountry(String name)
        {
            Country item = new Country() { NameDE = name };
            Int32 i = 0;
            if (context.Countries.Any())
            {
                i = context.Countries.Max(x => x.Order) + 1;
            }
            item.Order = i;
            context.Countries.Add(item);
            return item;
        }

        /// <summary>
        /// A country has four kinds of dependents, and each is loaded and moved to the replacement
        /// before the delete.
        /// </summary>
        public void DeleteCountry(Country item, Country replacement)
        {
            if (item.Locked)
            {
                this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionIsSystemOption, item)));
                return;
            }
            if (replacement != null)
            {
                if (item == replacement)
                {
                    this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionAndReplacementAreEqual, item)));
                    return;
                }
                // All four collections are loaded before any reassignment begins.
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.Projects);
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.Employees);
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.Companies);
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.Opportunities);
                item.Projects.ToList().ForEach(x => x.Country = replacement);
                item.Employees.ToList().ForEach(x => x.Country = replacement);
                item.Companies.ToList().ForEach(x => x.Country = replacement);
                item.Opportunities.ToList().ForEach(x => x.Country = replacement);
            }
            DeleteItem(item, context.Countries);
        }

        /// <summary>
        /// Returns regions sorted by Order; entries all at 0 are renumbered 0..n-1.
        /// </summary>
        public List<Region> GetRegions()
        {
            var query = from i in context.Regions orderby i.Order select i;
            List<Region> list = Executor.GetList(query);
            if (list.Count(x => x.Order == 0) > 1)
            {
                for (Int32 o = 0; o < list.Count; o++)
                {
                    list[o].Order = o;
                }
            }
            return list;
        }

        /// <summary>
        /// Appends a region after the stored maximum Order.
        /// </summary>
        public Region AddRegion(String name)
        {
            Region item = new Region() { NameDE = name };
            Int32 i = 0;
            if (context.Regions.Any())
            {
                i = context.Regions.Max(x => x.Order) + 1;
            }
            item.Order = i;
            context.Regions.Add(item);
            return item;
        }

        /// <summary>
        /// Projects, opportunities and roles move to the replacement region before it is deleted;
        /// locked or self-replacing requests stop early.
        /// </summary>
        public void DeleteRegion(Region item, Region replacement)
        {
            if (item.Locked)
            {
                this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionIsSystemOption, item)));
                return;
            }
            if (replacement != null)
            {
                if (item == replacement)
                {
                    this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionAndReplacementAreEqual, item)));
                    return;
                }
                // Each collection is loaded before the loops, so a role or opportunity not yet in
                // memory is not left pointing at the deleted region.
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.Projects);
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.Opportunities);
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.Roles);
                item.Projects.ToList().ForEach(x => x.Region = replacement);
                item.Opportunities.ToList().ForEach(x => x.Region = replacement);
                item.Roles.ToList().ForEach(x => x.Region = replacement);
            }
            DeleteItem(item, context.Regions);
        }

        /// <summary>
        /// Returns certificate types by Order, renumbering only when more than one has Order 0.
        /// </summary>
        public List<CertificateType> GetCertificateTypes()
        {
            var query = from i in context.CertificateTypes orderby i.Order select i;
            List<CertificateType> list = Executor.GetList(query);
            if (list.Count(x => x.Order == 0) > 1)
            {
                for (Int32 i = 0; i < list.Count; i++)
                {
                    list[i].Order = i;
                }
            }
            return list;
        }

        /// <summary>
        /// New certificate type goes after the stored maximum Order, or at 0 for an empty table.
        /// </summary>
        public CertificateType AddCertificateType(String name)
        {
            CertificateType item = new CertificateType() { NameDE = name };
            Int32 i = 0;
            if (context.CertificateTypes.Any())
            {
                i = context.CertificateTypes.Max(x => x.Order) + 1;
            }
            item.Order = i;
            context.CertificateTypes.Add(item);
            return item;
        }

        /// <summary>
        /// Certificates using this type switch to the replacement; locked types and
        /// self-replacement are rejected through OnDataError.
        /// </summary>
        public void DeleteCertificateType(CertificateType item, CertificateType replacement)
        {
            if (item.Locked)
            {
                this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionIsSystemOption, item)));
                return;
            }
            if (replacement != null)
            {
                if (item == replacement)
                {
                    this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionAndReplacementAreEqual, item)));
                    return;
                }
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.Certificates);
                item.Certificates.ToList().ForEach(x => x.CertificateType = replacement);
            }
            DeleteItem(item, context.CertificateTypes);
        }

        /// <summary>
        /// Returns deficiency types by Order with the zero-order repair.
        /// </summary>
        public List<DeficiencyType> GetDeficiencyTypes()
        {
            var query = from i in context.DeficiencyTypes orderby i.Order select i;
            List<DeficiencyType> list = Executor.GetList(query);
            if (list.Count(x => x.Order == 0) > 1)
            {
                for (Int32 o = 0; o < list.Count; o++)
                {
                    list[o].Order = o;
                }
            }
            return list;
        }

        /// <summary>
        /// Appends a deficiency type at stored maximum plus one.
        /// </summary>
        public DeficiencyType AddDeficiencyType(String name)
        {
            DeficiencyType item = new DeficiencyType() { NameDE = name };
            Int32 i = 0;
            if (context.DeficiencyTypes.Any())
            {
                i = context.DeficiencyTypes.Max(x => x.Order) + 1;
            }
            item.Order = i;
            context.DeficiencyTypes.Add(item);
            return item;
        }

        /// <summary>
        /// Deficiencies are moved to the replacement type before the delete; a null replacement
        /// skips the move.
        /// </summary>
        public void DeleteDeficiencyType(DeficiencyType item, DeficiencyType replacement)
        {
            if (item.Locked)
            {
                this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionIsSystemOption, item)));
                return;
            }
            if (replacement != null)
            {
                if (item == replacement)
                {
                    this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionAndReplacementAreEqual, item)));
                    return;
                }
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.Deficiencies);
                item.Deficiencies.ToList().ForEach(x => x.DeficiencyType = replacement);
            }
            DeleteItem(item, context.DeficiencyTypes);
        }

        /// <summary>
        /// Returns deficiency statuses sorted by Order, renumbered when several share 0.
        /// </summary>
        public List<DeficiencyStatus> GetDeficiencyStatuses()
        {
            var query = from i in context.DeficiencyStatuses orderby i.Order select i;
            List<DeficiencyStatus> list = Executor.GetList(query);
            if (list.Count(x => x.Order == 0) > 1)
            {
                for (Int32 o = 0; o < list.Count; o++)
                {
                    list[o].Order = o;
                }
            }
            return list;
        }

        /// <summary>
        /// Appends a deficiency status after the stored maximum Order.
        /// </summary>
        public DeficiencyStatus AddDeficiencyStatus(String name)
        {
            DeficiencyStatus item = new DeficiencyStatus() { NameDE = name };
            Int32 i = 0;
            if (context.DeficiencyStatuses.Any())
            {
                i = context.DeficiencyStatuses.Max(x => x.Order) + 1;
            }
            item.Order = i;
            context.DeficiencyStatuses.Add(item);
            return item;
        }

        /// <summary>
        /// Both deficiencies and their causers carry a status, so both are loaded and reassigned
        /// before the delete.
        /// </summary>
        public void DeleteDeficiencyStatus(DeficiencyStatus item, DeficiencyStatus replacement)
        {
            if (item.Locked)
            {
                this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionIsSystemOption, item)));
                return;
            }
            if (replacement != null)
            {
                if (item == replacement)
                {
                    this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionAndReplacementAreEqual, item)));
                    return;
                }
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.Deficiencies);
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.Causers);
                item.Deficiencies.ToList().ForEach(x => x.Status = replacement);
                item.Causers.ToList().ForEach(x => x.Status = replacement);
            }
            DeleteItem(item, context.DeficiencyStatuses);
        }

        /// <summary>
        /// Returns contract types by Order with the zero-order repair.
        /// </summary>
        public List<ContractType> GetContractTypes()
        {
            var query = from i in context.ContractTypes orderby i.Order select i;
            List<ContractType> list = Executor.GetList(query);
            if (list.Count(x => x.Order == 0) > 1)
            {
                for (Int32 o = 0; o < list.Count; o++)
                {
                    list[o].Order = o;
                }
            }
            return list;
        }

        /// <summary>
        /// Appends a contract type after the stored maximum Order.
        /// </summary>
        public ContractType AddContractType(String name)
        {
            ContractType item = new ContractType() { NameDE = name };
            Int32 i = 0;
            if (context.ContractTypes.Any())
            {
                i = context.ContractTypes.Max(x => x.Order) + 1;
            }
            item.Order = i;
            context.ContractTypes.Add(item);
            return item;
        }

        /// <summary>
        /// Opportunities referring to this contract type move to the replacement first.
        /// </summary>
        public void DeleteContractType(ContractType item, ContractType replacement)
        {
            if (item.Locked)
            {
                this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionIsSystemOption, item)));
                return;
            }
            if (replacement != null)
            {
                if (item == replacement)
                {
                    this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionAndReplacementAreEqual, item)));
                    return;
                }
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.Opportunities);
                item.Opportunities.ToList().ForEach(x => x.ContractType = replacement);
            }
            DeleteItem(item, context.ContractTypes);
        }

        /// <summary>
        /// Returns contract statuses by Order, renumbering when more than one is 0.
        /// </summary>
        public List<ContractStatus> GetContractStatuses()
        {
            var query = from i in context.ContractStatuses orderby i.Order select i;
            List<ContractStatus> list = Executor.GetList(query);
            if (list.Count(x => x.Order == 0) > 1)
            {
                for (Int32 o = 0; o < list.Count; o++)
                {
                    list[o].Order = o;
                }
            }
            return list;
        }

        /// <summary>
        /// Appends a contract status at stored maximum plus one.
        /// </summary>
        public ContractStatus AddContractStatus(String name)
        {
            ContractStatus item = new ContractStatus() { NameDE = name };
            Int32 i = 0;
            if (context.ContractStatuses.Any())
            {
                i = context.ContractStatuses.Max(x => x.Order) + 1;
            }
            item.Order = i;
            context.ContractStatuses.Add(item);
            return item;
        }

        /// <summary>
        /// Subcontracts are the dependents here; they are loaded and given the replacement status
        /// before the delete.
        /// </summary>
        public void DeleteContractStatus(ContractStatus item, ContractStatus replacement)
        {
            if (item.Locked)
            {
                this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionIsSystemOption, item)));
                return;
            }
            if (replacement != null)
            {
                if (item == replacement)
                {
                    this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionAndReplacementAreEqual, item)));
                    return;
                }
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.Subcontracts);
                item.Subcontracts.ToList().ForEach(x => x.ContractStatus = replacement);
            }
            DeleteItem(item, context.ContractStatuses);
        }

        /// <summary>
        /// Returns opportunity statuses by Order with the zero-order repair.
        /// </summary>
        public List<OpportunityStatus> GetOpportunityStatuses()
        {
            var query = from i in context.OpportunityStatuses orderby i.Order select i;
            List<OpportunityStatus> list = Executor.GetList(query);
            if (list.Count(x => x.Order == 0) > 1)
            {
                for (Int32 o = 0; o < list.Count; o++)
                {
                    list[o].Order = o;
                }
            }
            return list;
        }

        /// <summary>
        /// Appends an opportunity status after the stored maximum Order.
        /// </summary>
        public OpportunityStatus AddOpportunityStatus(String name)
        {
            OpportunityStatus item = new OpportunityStatus() { NameDE = name };
            Int32 i = 0;
            if (context.OpportunityStatuses.Any())
            {
                i = context.OpportunityStatuses.Max(x => x.Order) + 1;
            }
            item.Order = i;
            context.OpportunityStatuses.Add(item);
            return item;
        }

        /// <summary>
        /// Opportunities switch to the replacement status; locked or self-replacing deletes are
        /// reported and skipped.
        /// </summary>
        public void DeleteOpportunityStatus(OpportunityStatus item, OpportunityStatus replacement)
        {
            if (item.Locked)
            {
                this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionIsSystemOption, item)));
                return;
            }
            if (replacement != null)
            {
                if (item == replacement)
                {
                    this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionAndReplacementAreEqual, item)));
                    return;
                }
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.Opportunities);
                item.Opportunities.ToList().ForEach(x => x.Status = replacement);
            }
            DeleteItem(item, context.OpportunityStatuses);
        }

        /// <summary>
        /// Returns tender types sorted by Order, renumbered 0..n-1 when several are 0.
        /// </summary>
        public List<TenderType> GetTenderTypes()
        {
            var query = from i in context.TenderTypes orderby i.Order select i;
            List<TenderType> list = Executor.GetList(query);
            if (list.Count(x => x.Order == 0) > 1)
            {
                for (Int32 o = 0; o < list.Count; o++)
                {
                    list[o].Order = o;
                }
            }
            return list;
        }

        /// <summary>
        /// Appends a tender type after the stored maximum Order.
        /// </summary>
        public TenderType AddTenderType(String name)
        {
            TenderType item = new TenderType() { NameDE = name };
            Int32 i = 0;
            if (context.TenderTypes.Any())
            {
                i = context.TenderTypes.Max(x => x.Order) + 1;
            }
            item.Order = i;
            context.TenderTypes.Add(item);
            return item;
        }

        /// <summary>
        /// Opportunities using this tender type move to the replacement before the delete.
        /// </summary>
        public void DeleteTenderType(TenderType item, TenderType replacement)
        {
            if (item.Locked)
            {
                this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionIsSystemOption, item)));
                return;
            }
            if (replacement != null)
            {
                if (item == replacement)
                {
                    this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionAndReplacementAreEqual, item)));
                    return;
                }
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.Opportunities);
                item.Opportunities.ToList().ForEach(x => x.TenderType = replacement);
            }
            DeleteItem(item, context.TenderTypes);
        }

        /// <summary>
        /// Returns building types by Order with the zero-order repair.
        /// </summary>
        public List<BuildingType> GetBuildingTypes()
        {
            var query = from i in context.BuildingTypes orderby i.Order select i;
            List<BuildingType> list = Executor.GetList(query);
            if (list.Count(x => x.Order == 0) > 1)
            {
                for (Int32 o = 0; o < list.Count; o++)
                {
                    list[o].Order = o;
                }
            }
            return list;
        }

        /// <summary>
        /// Appends a building type after the stored maximum Order.
        /// </summary>
        public BuildingType AddBuildingType(String name)
        {
            BuildingType item = new BuildingType() { NameDE = name };
            Int32 i = 0;
            if (context.BuildingTypes.Any())
            {
                i = context.BuildingTypes.Max(x => x.Order) + 1;
            }
            item.Order = i;
            context.BuildingTypes.Add(item);
            return item;
        }

        /// <summary>
        /// Building types link to opportunities many-to-many, so there is no reference to reassign.
        /// Instead, each opportunity's set is edited directly.
        /// </summary>
        public void DeleteBuildingType(BuildingType item, BuildingType replacement)
        {
            if (item.Locked)
            {
                this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionIsSystemOption, item)));
                return;
            }
            if (replacement != null)
            {
                if (item == replacement)
                {
                    this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionAndReplacementAreEqual, item)));
                    return;
                }
                // Every opportunity is loaded with its building types, whether or not it uses the
                // item, because the link is found by scanning each set.
                foreach (Opportunity opportunity in context.Opportunities.Include(x => x.BuildingTypes).ToList())
                {
                    // Removal repeats while the item is still present. The replacement is added
                    // only when it is missing, so {A, B} with A replaced by B becomes {B}, not {B,
                    // B}.
                    while (opportunity.BuildingTypes.ToList().Contains(item))
                    {
                        opportunity.BuildingTypes.Remove(item);
                        if (replacement != null && !opportunity.BuildingTypes.Contains(replacement))
                        {
                            opportunity.BuildingTypes.Add(replacement);
                        }
                    }
                }
            }
            DeleteItem(item, context.BuildingTypes);
        }

        /// <summary>
        /// Returns to-do statuses by Order with the zero-order repair.
        /// </summary>
        public List<TodoStatus> GetTodoStatuses()
        {
            var query = from i in context.TodoStatuses orderby i.Order select i;
            List<TodoStatus> list = Executor.GetList(query);
            if (list.Count(x => x.Order == 0) > 1)
            {
                for (Int32 o = 0; o < list.Count; o++)
                {
                    list[o].Order = o;
                }
            }
            return list;
        }

        /// <summary>
        /// Appends a to-do status at stored maximum plus one.
        /// </summary>
        public TodoStatus AddTodoStatus(String name)
        {
            TodoStatus item = new TodoStatus() { NameDE = name };
            Int32 i = 0;
            if (context.TodoStatuses.Any())
            {
                i = context.TodoStatuses.Max(x => x.Order) + 1;
            }
            item.Order = i;
            context.TodoStatuses.Add(item);
            return item;
        }

        /// <summary>
        /// To-do items switch to the replacement status before the delete; a null replacement skips
        /// the move.
        /// </summary>
        public void DeleteTodoStatus(TodoStatus item, TodoStatus replacement)
        {
            if (item.Locked)
            {
                this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionIsSystemOption, item)));
                return;
            }
            if (replacement != null)
            {
                if (item == replacement)
                {
                    this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionAndReplacementAreEqual, item)));
                    return;
                }
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.TodoItems);
                item.TodoItems.ToList().ForEach(x => x.Status = replacement);
            }
            DeleteItem(item, context.TodoStatuses);
        }

        /// <summary>
        /// Returns to-do priorities by Order, renumbering when more than one is 0.
        /// </summary>
        public List<TodoPriority> GetTodoPriorities()
        {
            var query = from i in context.TodoPriorities orderby i.Order select i;
            List<TodoPriority> list = Executor.GetList(query);
            if (list.Count(x => x.Order == 0) > 1)
            {
                for (Int32 o = 0; o < list.Count; o++)
                {
                    list[o].Order = o;
                }
            }
            return list;
        }

        /// <summary>
        /// Appends a to-do priority after the stored maximum Order.
        /// </summary>
        public TodoPriority AddTodoPriority(String name)
        {
            TodoPriority item = new TodoPriority() { NameDE = name };
            Int32 i = 0;
            if (context.TodoPriorities.Any())
            {
                i = context.TodoPriorities.Max(x => x.Order) + 1;
            }
            item.Order = i;
            context.TodoPriorities.Add(item);
            return item;
        }

        /// <summary>
        /// To-do items take the replacement priority before this one is deleted.
        /// </summary>
        public void DeleteTodoPriority(TodoPriority item, TodoPriority replacement)
        {
            if (item.Locked)
            {
                this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionIsSystemOption, item)));
                return;
            }
            if (replacement != null)
            {
                if (item == replacement)
                {
                    this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionAndReplacementAreEqual, item)));
                    return;
                }
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.TodoItems);
                item.TodoItems.ToList().ForEach(x => x.Priority = replacement);
            }
            DeleteItem(item, context.TodoPriorities);
        }

        /// <summary>
        /// Letter templates have no Order field and are listed alphabetically by Name instead.
        /// </summary>
        public List<LetterTemplate> GetLetterTemplates()
        {
            var query = from i in context.LetterTemplates orderby i.Name select i;
            return Executor.GetList(query);
        }

        /// <summary>
        /// Adds an empty letter template for the caller to fill in and save.
        /// </summary>
        public LetterTemplate AddLetterTemplate()
        {
            LetterTemplate item = new LetterTemplate();
            context.LetterTemplates.Add(item);
            return item;
        }

        /// <summary>
        /// Deletes directly; there is no lock check or replacement for letter templates.
        /// </summary>
        public void DeleteLetterTemplate(LetterTemplate item)
        {
            DeleteItem(item, context.LetterTemplates);
        }

        /// <summary>
        /// Returns design phase templates by Order with the zero-order repair.
        /// </summary>
        public List<DesignPhaseTemplate> GetDesignPhases()
        {
            var query = from i in context.DesignPhaseTemplates orderby i.Order select i;
            List<DesignPhaseTemplate> list = Executor.GetList(query);
            if (list.Count(x => x.Order == 0) > 1)
            {
                for (Int32 i = 0; i < list.Count; i++)
                {
                    list[i].Order = i;
                }
            }
            return list;
        }

        /// <summary>
        /// Stores both name and symbol and appends after the stored maximum Order.
        /// </summary>
        public DesignPhaseTemplate AddDesignPhase(String name, String symbol)
        {
            DesignPhaseTemplate item = new DesignPhaseTemplate() { Name = name, Symbol = symbol };
            Int32 i = 0;
            if (context.DesignPhaseTemplates.Any())
            {
                i = context.DesignPhaseTemplates.Max(x => x.Order) + 1;
            }
            item.Order = i;
            context.DesignPhaseTemplates.Add(item);
            return item;
        }

        /// <summary>
        /// Deletes without a lock check or replacement step.
        /// </summary>
        public void DeleteDesignPhase(DesignPhaseTemplate item)
        {
            DeleteItem(item, context.DesignPhaseTemplates);
        }

        /// <summary>
        /// Returns design state templates by Order, renumbered when several share 0.
        /// </summary>
        public List<DesignStateTemplate> GetDesignStates()
        {
            var query = from i in context.DesignStateTemplates orderby i.Order select i;
            List<DesignStateTemplate> list = Executor.GetList(query);
            if (list.Count(x => x.Order == 0) > 1)
            {
                for (Int32 o = 0; o < list.Count; o++)
                {
                    list[o].Order = o;
                }
            }
            return list;
        }

        /// <summary>
        /// Appends a design state with its symbol at stored maximum Order plus one.
        /// </summary>
        public DesignStateTemplate AddDesignState(String name, String symbol)
        {
            DesignStateTemplate item = new DesignStateTemplate() { Name = name, Symbol = symbol };
            Int32 i = 0;
            if (context.DesignStateTemplates.Any())
            {
                i = context.DesignStateTemplates.Max(x => x.Order) + 1;
            }
            item.Order = i;
            context.DesignStateTemplates.Add(item);
            return item;
        }

        /// <summary>
        /// Deletes the design state template directly.
        /// </summary>
        public void DeleteDesignState(DesignStateTemplate item)
        {
            DeleteItem(item, context.DesignStateTemplates);
        }

        /// <summary>
        /// Returns drawing kind templates by Order with the zero-order repair.
        /// </summary>
        public List<DrawingKindTemplate> GetDrawingKinds()
        {
            var query = from i in context.DrawingKindTemplates orderby i.Order select i;
            List<DrawingKindTemplate> list = Executor.GetList(query);
            if (list.Count(x => x.Order == 0) > 1)
            {
                for (Int32 o = 0; o < list.Count; o++)
                {
                    list[o].Order = o;
                }
            }
            return list;
        }

        /// <summary>
        /// Appends a drawing kind with name and symbol after the stored maximum Order.
        /// </summary>
        public DrawingKindTemplate AddDrawingKind(String name, String symbol)
        {
            DrawingKindTemplate item = new DrawingKindTemplate() { Name = name, Symbol = symbol };
            Int32 i = 0;
            if (context.DrawingKindTemplates.Any())
            {
                i = context.DrawingKindTemplates.Max(x => x.Order) + 1;
            }
            item.Order = i;
            context.DrawingKindTemplates.Add(item);
            return item;
        }

        /// <summary>
        /// Deletes the drawing kind template directly.
        /// </summary>
        public void DeleteDrawingKind(DrawingKindTemplate item)
        {
            DeleteItem(item, context.DrawingKindTemplates);
        }

        /// <summary>
        /// Returns drawing type templates by Order, renumbering when more than one is 0.
        /// </summary>
        public List<DrawingTypeTemplate> GetDrawingTypes()
        {
            var query = from i in context.DrawingTypeTemplates orderby i.Order select i;
            List<DrawingTypeTemplate> list = Executor.GetList(query);
            if (list.Count(x => x.Order == 0) > 1)
            {
                for (Int32 o = 0; o < list.Count; o++)
                {
                    list[o].Order = o;
                }
            }
            return list;
        }

        /// <summary>
        /// Appends a drawing type after the stored maximum Order.
        /// </summary>
        public DrawingTypeTemplate AddDrawingType(String name, String symbol)
        {
            DrawingTypeTemplate item = new DrawingTypeTemplate() { Name = name, Symbol = symbol };
            Int32 i = 0;
            if (context.DrawingTypeTemplates.Any())
            {
                i = context.DrawingTypeTemplates.Max(x => x.Order) + 1;
            }
            item.Order = i;
            context.DrawingTypeTemplates.Add(item);
            return item;
        }

        /// <summary>
        /// Deletes the drawing type template directly.
        /// </summary>
        public void DeleteDrawingType(DrawingTypeTemplate item)
        {
            DeleteItem(item, context.DrawingTypeTemplates);
        }

        /// <summary>
        /// Lists only machines with no ProjectID, sorted by Name; machines belonging to a project
        /// are excluded.
        /// </summary>
        public List<Machine> GetMachines()
        {
            var query = from i in context.Machines where i.ProjectID == null orderby i.Name select i;
            return Executor.GetList(query);
        }

        /// <summary>
        /// Adds a machine without setting ProjectID, so it appears in GetMachines.
        /// </summary>
        public Machine AddMachine()
        {
            Machine item = new Machine();
            context.Machines.Add(item);
            return item;
        }

        /// <summary>
        /// Deletes the machine directly with DeleteItem.
        /// </summary>
        public void DeleteMachine(Machine item)
        {
            DeleteItem(item, context.Machines);
        }

        /// <summary>
        /// Topics are included in the same query, so AddMeetingTopicTemplate can read them without
        /// a further load.
        /// </summary>
        public List<MeetingTemplate> GetMeetingTemplates()
        {
            var query = from i in context.MeetingTemplates.Include(x => x.Topics) orderby i.Name select i;
            return Executor.GetList(query);
        }

        /// <summary>
        /// Adds a named meeting template without topics.
        /// </summary>
        public MeetingTemplate AddMeetingTemplate(String name)
        {
            MeetingTemplate item = new MeetingTemplate() { Name = name };
            context.MeetingTemplates.Add(item);
            return item;
        }

        /// <summary>
        /// Deletes the meeting template; its topics are not removed here.
        /// </summary>
        public void DeleteMeetingTemplate(MeetingTemplate item)
        {
            DeleteItem(item, context.MeetingTemplates);
        }

        /// <summary>
        /// Unlike the other Add methods, the next Order comes from the template's in-memory Topics,
        /// not from a store query. Topics ordered 0, 1, 2 give the new one 3.
        /// </summary>
        public MeetingTopicTemplate AddMeetingTopicTemplate(MeetingTemplate template, String name)
        {
            Int32 order = 0;
            if (template.Topics.Any())
            {
                order = template.Topics.Max(x => x.Order) + 1;
            }

            // The topic is added to the set and then linked to its template and given its Order.
            MeetingTopicTemplate item = new MeetingTopicTemplate() { Name = name };
            context.MeetingTopicTemplates.Add(item);
            item.MeetingTemplate = template;
            item.Order = order;
            return item;
        }

        /// <summary>
        /// Deletes a single topic template; the remaining topics keep their orders.
        /// </summary>
        public void DeleteMeetingTopicTemplate(MeetingTopicTemplate item)
        {
            DeleteItem(item, context.MeetingTopicTemplates);
        }

        /// <summary>
        /// Returns time categories by Order with the zero-order repair.
        /// </summary>
        public List<TimeCategory> GetTimeCategories()
        {
            var query = from i in context.TimeCategories orderby i.Order select i;
            List<TimeCategory> list = Executor.GetList(query);
            if (list.Count(x => x.Order == 0) > 1)
            {
                for (Int32 o = 0; o < list.Count; o++)
                {
                    list[o].Order = o;
                }
            }
            return list;
        }

        /// <summary>
        /// Appends a time category after the stored maximum Order.
        /// </summary>
        public TimeCategory AddTimeCategory(String name)
        {
            TimeCategory item = new TimeCategory() { NameDE = name };
            Int32 i = 0;
            if (context.TimeCategories.Any())
            {
                i = context.TimeCategories.Max(x => x.Order) + 1;
            }
            item.Order = i;
            context.TimeCategories.Add(item);
            return item;
        }

        /// <summary>
        /// Days and standard times both refer to a time category; both are moved to the replacement
        /// before the delete.
        /// </summary>
        public void DeleteTimeCategory(TimeCategory item, TimeCategory replacement)
        {
            if (item.Locked)
            {
                this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionIsSystemOption, item)));
                return;
            }
            if (replacement != null)
            {
                if (item == replacement)
                {
                    this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionAndReplacementAreEqual, item)));
                    return;
                }
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.Days);
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.StandardTimes);
                item.Days.ToList().ForEach(x => x.Category = replacement);
                item.StandardTimes.ToList().ForEach(x => x.Category = replacement);
            }
            DeleteItem(item, context.TimeCategories);
        }

        /// <summary>
        /// Lists only email lists without a ProjectID, sorted by Name.
        /// </summary>
        public List<EmailList> GetEmailLists()
        {
            var query = from i in context.EmailLists where i.ProjectID == null orderby i.Name select i;
            return Executor.GetList(query);
        }

        /// <summary>
        /// Adds an empty email list that is not tied to a project.
        /// </summary>
        public EmailList AddEmailList()
        {
            EmailList item = new EmailList();
            context.EmailLists.Add(item);
            return item;
        }

        /// <summary>
        /// Deletes each item of the list first, then the list itself; ToList takes a snapshot, so
        /// the item deletions do not disturb the loop.
        /// </summary>
        public void DeleteEmailList(EmailList item)
        {
            item.Items.ToList().ForEach(x => DeleteEmailListItem(x));
            DeleteItem(item, context.EmailLists);
        }

        /// <summary>
        /// Creates an item linked to the given list and adds it to the set.
        /// </summary>
        public EmailListItem AddEmailListItem(EmailList list)
        {
            EmailListItem item = new EmailListItem() { List = list };
            context.EmailListItems.Add(item);
            return item;
        }

        public void DeleteEmailListItem(EmailListItem item)
        {
            DeleteItem(item, context.EmailListItems);
        }

        /// <summary>
        /// Hands the item and its set to RefreshItem.
        /// </summary>
        public void RefreshEmailListItem(EmailListItem item)
        {
            RefreshItem(item, context.EmailListItems);
        }

        /// <summary>
        /// Unlike the other lookup lists, QC phases are always renumbered, not only when orders
        /// repeat. Orders 2, 5, 9 become 0, 1, 2.
        /// </summary>
        public List<QCPhase> GetQCPhases()
        {
            IOrderedQueryable<QCPhase> query = from i in context.QCPhases orderby i.Order select i;
            List<QCPhase> list = Executor.GetList(query);
            Int32 order = 0;
            // The lambda captures order and increments it after each assignment, so the first item
            // gets 0.
            list.ForEach(x => x.Order = order++);
            return list;
        }

        /// <summary>
        /// A new phase is added without setting Order; the next GetQCPhases call gives it a
        /// position.
        /// </summary>
        public QCPhase AddQCPhase()
        {
            QCPhase item = new QCPhase();
            context.QCPhases.Add(item);
            return item;
        }

        /// <summary>
        /// QC lists and QC templates move to the replacement phase before it is deleted; locked or
        /// self-replacing requests stop via OnDataError.
        /// </summary>
        public void DeleteQCPhase(QCPhase item, QCPhase replacement)
        {
            if (item.Locked)
            {
                this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionIsSystemOption, item)));
                return;
            }
            if (replacement != null)
            {
                if (item == replacement)
                {
                    this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionAndReplacementAreEqual, item)));
                    return;
                }
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.QCLists);
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.QCTemplates);
                item.QCLists.ToList().ForEach(x => x.QCPhase = replacement);
                item.QCTemplates.ToList().ForEach(x => x.QCPhase = replacement);
            }
            DeleteItem(item, context.QCPhases);
        }

        /// <summary>
        /// QC trades are renumbered 0..n-1 on every call, following stored Order.
        /// </summary>
        public List<QCTrade> GetQCTrades()
        {
            IOrderedQueryable<QCTrade> query = from i in context.QCTrades orderby i.Order select i;
            List<QCTrade> list = Executor.GetList(query);
            Int32 order = 0;
            list.ForEach(x => x.Order = order++);
            return list;
        }

        /// <summary>
        /// Adds a QC trade without setting Order; GetQCTrades assigns one later.
        /// </summary>
        public QCTrade AddQCTrade()
        {
            QCTrade item = new QCTrade();
            context.QCTrades.Add(item);
            return item;
        }

        /// <summary>
        /// QC lists and templates take the replacement trade before this one is deleted.
        /// </summary>
        public void DeleteQCTrade(QCTrade item, QCTrade replacement)
        {
            if (item.Locked)
            {
                this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionIsSystemOption, item)));
                return;
            }
            if (replacement != null)
            {
                if (item == replacement)
                {
                    this.OnDataError(new ApplicationException(String.Format(TALDAREN.OptionAndReplacementAreEqual, item)));
                    return;
                }
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.QCLists);
                context.Entry(item).LoadCollectionIfNotLoaded(x => x.QCTemplates);
                item.QCLists.ToList().ForEach(x => x.QCTrade = replacement);
                item.QCTemplates.ToList().ForEach(x => x.QCTrade = replacement);
            }
            DeleteItem(item, context.QCTrades);
        }

        /// <summary>
        /// Reads all QC templates unsorted, adjusts their counters, then sorts in memory by Sort,
        /// highest first.
        /// </summary>
        public List<QCTemplate> GetQCTemplates()
        {
            DbSet<Model.QCTemplate> query = context.QCTemplates;
            List<QCTemplate> list = Executor.GetList(query);
            // When any template has a counter above 1000000, all three counters of every template
            // drop by 1000. A template at Checked 1000500 goes to 999500, and one at 20 goes to
            // -980.
            if (list.Any(x => x.Checked > 1000000 || x.ChecksFailed > 1000000 || x.DeficienciesCreated > 1000000))
            {
                foreach (QCTemplate template in list)
                {
                    template.Checked -= 1000;
                    template.ChecksFailed -= 1000;
                    template.DeficienciesCreated -= 1000;
                }
            }
            return list.OrderByDescending(x => x.Sort).ToList();
        }

        /// <summary>
        /// Adds an empty QC template for the caller to fill in.
        /// </summary>
        public QCTemplate AddQCTemplate()
        {
            QCTemplate item = new QCTemplate();
            context.QCTemplates.Add(item);
            return item;
        }

        public void DeleteQCTemplate(QCTemplate item)
        {
            DeleteItem(item, context.QCTemplates);
        }

        /// <summary>
        /// Hands the template and its set to RefreshItem.
        /// </summary>
        public void RefreshQCTemplate(QCTemplate item)
        {
            RefreshItem(item, context.QCTemplates);
        }

        /// <summary>
        /// Sorts concretes by their company's name, then by Number.
        /// </summary>
        public List<Concrete> GetConcretes()
        {
            var query = from x in context.Concretes orderby x.Company.Name, x.Number select x;
            return Executor.GetList(query);
        }

        /// <summary>
        /// Returns the first concrete with exactly this Number, or null when none matches.
        /// </summary>
        public Concrete GetConcrete(String number)
        {
            var query = from x in context.Concretes where x.Number == number select x;
            return Executor.GetFirstOrDefault(query);
        }

        /// <summary>
        /// New concretes default to the NormalConcrete specification, stored as the enum member's
        /// name.
        /// </summary>
        public Concrete AddConcrete(Company company)
        {
            Concrete item = new Concrete() { ConcreteSpecification = ConcreteSpecification.NormalConcrete.ToString(), Company = company };
            context.Concretes.Add(item);
            return item;
        }

        public void DeleteConcrete(Concrete item)
        {
            DeleteItem(item, context.Concretes);
        }

        public void RefreshConcrete(Concrete item)
        {
            RefreshItem(item, context.Concretes);
        }

        /// <summary>
        /// Lists employees flagged Deleted, sorted by last name and then first name.
        /// </summary>
        public List<Employee> GetDeletedEmployees()
        {
            var query = from i in context.Employees where i.Deleted == true orderby i.LastName, i.FirstName select i;
            return Executor.GetList(query);
        }

        /// <summary>
        /// Permanently removes an employee and everything that belongs to them, dependents first
        /// and the employee last.
        /// </summary>
        public void AdminDeleteEmployee(Employee item)
        {
            item.Certificates.ToList().ForEach(x =>
            {
                // Each certificate's attachments go through DeleteAttachment before the
                // certificate itself is deleted.
                x.Attachments.ToList().ForEach(y => DeleteAttachment(y, context.EmployeeCertificateAttachments));
                DeleteItem(x, context.EmployeeCertificates);
            });
            item.ProjectEmployees.ToList().ForEach(x => DeleteItem(x, context.ProjectEmployees));
            // The employee's own file is removed through DeleteFile with the GUID, not queued the
            // way DeleteAttachment queues attachment files.
            if (item.GUID != null)
            {
                DeleteFile(item.GUID.Value);
            }
            DeleteItem(item, context.Employees);
        }

        /// <summary>
        /// Clears the Deleted flag, and also restores the employee's company when that company is
        /// itself flagged Deleted.
        /// </summary>
        public static void AdminUndeleteEmployee(Employee item)
        {
            item.Deleted = false;
            if (item.Company != null && item.Company.Deleted)
            {
                item.Company.Deleted = false;
            }
        }

        /// <summary>
        /// Lists companies flagged Deleted, sorted by Name.
        /// </summary>
        public List<Company> GetDeletedCompanies()
        {
            var query = from i in context.Companies where i.Deleted == true orderby i.Name select i;
            return Executor.GetList(query);
        }

        /// <summary>
        /// Permanently removes a company, including each of its employees through
        /// AdminDeleteEmployee, with attachments, certificates, departments and project links
        /// deleted before the company.
        /// </summary>
        public void AdminDeleteCompany(Company item)
        {
            item.Employees.ToList().ForEach(x => this.AdminDeleteEmployee(x));
            item.Attachments.ToList().ForEach(x => DeleteAttachment(x, context.CompanyAttachments));
            item.Certificates.ToList().ForEach(x =>
            {
                x.Attachments.ToList().ForEach(y => DeleteAttachment(y, context.CertificateAttachments));
                DeleteItem(x, context.Certificates);
            });
            item.Departments.ToList().ForEach(x => DeleteItem(x, context.Departments));
            item.ProjectCompanies.ToList().ForEach(x => DeleteItem(x, context.ProjectCompanies));
            // Subsidiaries are kept; only their link to this company is cleared.
            item.SubCompanies.ToList().ForEach(x => x.MainCompany = null);
            DeleteItem(item, context.Companies);
        }

        /// <summary>
        /// Clears only the company's Deleted flag; its employees keep their own flags.
        /// </summary>
        public static void AdminUndeleteCompany(Company item)
        {
            item.Deleted = false;
        }

        /// <summary>
        /// Lists projects flagged Deleted, sorted by Name.
        /// </summary>
        public List<Project> GetDeletedProjects()
        {
            var query = from i in context.Projects where i.Deleted == true orderby i.Name select i;
            return Executor.GetList(query);
        }

        /// <summary>
        /// Permanently removes a project by deleting every dependent collection, with each child's
        /// own children deleted before the child, and the project last.
        /// </summary>
        public void AdminDeleteProject(Project item)
        {
            item.Attachments.ToList().ForEach(x => DeleteAttachment(x, context.ProjectAttachments));
            item.ContractingPointsOfContact.ToList().ForEach(x => DeleteItem(x, context.ProjectContractingPointsOfContact));
            item.Currencies.ToList().ForEach(x => DeleteItem(x, context.Currencies));
            // Each daily report's attachments and detail rows are removed before the report
            // itself.
            item.DailyReports.ToList().ForEach(x =>
            {
                x.Attachments.ToList().ForEach(y => DeleteAttachment(y, context.DailyReportAttachments));
                x.Instructions.ToList().ForEach(y => DeleteItem(y, context.Instructions));
                x.MachineOperations.ToList().ForEach(y => DeleteItem(y, context.MachineOperations));
                x.MaterialDeliveries.ToList().ForEach(y => DeleteItem(y, context.MaterialDeliveries));
                x.Workers.ToList().ForEach(y => DeleteItem(y, context.Workers));
                x.WorkItems.ToList().ForEach(y => DeleteItem(y, context.WorkItems));
                DeleteItem(x, context.DailyReports);
            });
            item.Deficiencies.ToList().ForEach(x =>
            {
                x.Attachments.ToList().ForEach(y => DeleteAttachment(y, context.DeficiencyAttachments));
                x.Causers.ToList().ForEach(y => DeleteItem(y, context.DeficiencyCausers));
                x.History.ToList().ForEach(y => DeleteItem(y, context.DeficiencyHistoryItems));
                DeleteItem(x, context.Deficiencies);
            });
            item.DrawingCustomAttributes.ToList().ForEach(x => DeleteItem(x, context.DrawingCustomAttributes));
            item.DrawingDesigners.ToList().ForEach(x => DeleteItem(x, context.Designers));
            item.DesignPhases.ToList().ForEach(x => DeleteItem(x, context.DesignPhases));
            item.DesignStates.ToList().ForEach(x => DeleteItem(x, context.DesignStates));
            item.DrawingKinds.ToList().ForEach(x => DeleteItem(x, context.DrawingKinds));
            // Drawings are removed in depth order: changes and files of each version, then the
            // version, then the drawing's attachments, history and the drawing.
            item.Drawings.ToList().ForEach(x =>
            {
                x.Attachments.ToList().ForEach(y => DeleteAttachment(y, context.DrawingAttachments));
                x.History.ToList().ForEach(y => DeleteItem(y, context.DrawingHistoryItems));
                x.Versions.ToList().ForEach(y =>
                {
                    y.Changes.ToList().ForEach(z => DeleteItem(z, context.DrawingChanges));
                    y.Files.ToList().ForEach(z => DeleteAttachment(z, context.DrawingFiles));
                    DeleteItem(y, context.DrawingVersions);
                });
                DeleteItem(x, context.Drawings);
            });
            item.DrawingTypes.ToList().ForEach(x => DeleteItem(x, context.DrawingTypes));
            item.EmailLists.ToList().ForEach(x =>
            {
                x.Items.ToList().ForEach(y => DeleteItem(y, context.EmailListItems));
                DeleteItem(x, context.EmailLists);
            });
            item.Letters.ToList().ForEach(x => DeleteItem(x, context.ProjectLetters));
            item.Machines.ToList().ForEach(x => DeleteItem(x, context.Machines));
            // Meeting types have the deepest nesting: item history, then items, topics, meetings
            // and finally the meeting type.
            item.MeetingTypes.ToList().ForEach(x =>
            {
                x.Meetings.ToList().ForEach(y =>
                {
                    y.Attachments.ToList().ForEach(z => DeleteAttachment(z, context.MeetingAttachments));
                    y.Attendees.ToList().ForEach(z => DeleteItem(z, context.MeetingAttendees));
                    y.DistributionList.ToList().ForEach(z => DeleteItem(z, context.MeetingDistributionItems));
                    y.Topics.ToList().ForEach(z =>
                    {
                        z.Items.ToList().ForEach(c =>
                        {
                            c.History.ToList().ForEach(h => DeleteItem(h, context.MeetingHistoryItems));
                            DeleteItem(c, context.MeetingItemsBase);
                        });
                        DeleteItem(z, context.Topics);
                    });
                    DeleteItem(y, context.Meetings);
                });
                DeleteItem(x, context.MeetingTypes);
            });
            item.Modifications.ToList().ForEach(x => DeleteItem(x, context.Modifications));
            item.DeficiencyOccasions.ToList().ForEach(x =>
            {
                x.Attendees.ToList().ForEach(y => DeleteItem(y, context.DeficiencyOccasionAttendees));
                x.DistributionList.ToList().ForEach(y => DeleteItem(y, context.DeficiencyOccasionDistributionItems));
                DeleteItem(x, context.DeficiencyOccasions);
            });
            item.Photos.ToList().ForEach(x => DeleteAttachment(x, context.Photos));
            item.ProjectCompanies.ToList().ForEach(x => DeleteItem(x, context.ProjectCompanies));
            item.ProjectEmployees.ToList().ForEach(x => DeleteItem(x, context.ProjectEmployees));
            item.QCLists.ToList().ForEach(x =>
            {
                x.QCItems.ToList().ForEach(y => DeleteItem(y, context.QCItems));
                DeleteItem(x, context.QCLists);
            });
            item.ReportTemplates.ToList().ForEach(x => DeleteItem(x, context.ReportTemplates));
            item.SendingItems.ToList().ForEach(x =>
            {
                x.SendingDrawings.ToList().ForEach(y => DeleteItem(y, context.SendingDrawings));
                DeleteItem(x, context.SendingItems);
            });
            item.TechnicalPointsOfContact.ToList().ForEach(x => DeleteItem(x, context.ProjectTechnicalPointsOfContact));
            item.VisibleProjects.ToList().ForEach(x => DeleteItem(x, context.VisibleProjects));
            item.Warranty.ToList().ForEach(x => DeleteItem(x, context.Warranties));
            // The WBS items form a tree, so each top-level item is removed through the recursive
            // DeleteTree.
            item.WBSItems.ToList().ForEach(x => this.DeleteTree(x));
            DeleteItem(item, context.Projects);
        }

        /// <summary>
        /// Deletes depth-first, children before their parent: with A &gt; B &gt; C, C is deleted,
        /// then B, then A.
        /// </summary>
        private void DeleteTree(WBSItem item)
        {
            item.Children.ToList().ForEach(x => this.DeleteTree(x));
            DeleteItem(item, context.WBSItems);
        }

        /// <summary>
        /// Clears only the project's Deleted flag.
        /// </summary>
        public static void AdminUndeleteProject(Project item)
        {
            item.Deleted = false;
        }

        /// <summary>
        /// Deletes a file attachment and queues its stored file through FilesToDelete, using its
        /// GUID.
        /// </summary>
        private void DeleteAttachment<T>(T item, DbSet<T> collection) where T : class, IGeneralFileAttachment
        {
            // Attachments still in the Added state are skipped entirely; they are neither queued
            // nor passed to DeleteItem.
            if (context.Entry<T>(item).State != System.Data.Entity.EntityState.Added)
            {
                // An attachment without a GUID queues no file, but its entity is still deleted.
                if (item.GUID != null)
                {
                    this.FilesToDelete.Add(item.GUID.Value);
                }
                DeleteItem(item, collection);
            }
        }
    }
}
