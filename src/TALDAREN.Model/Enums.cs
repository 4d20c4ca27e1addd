/*
 * Defines the special rights, the program modules and the ways a concrete can be specified, as
 * enums whose value names carry the meaning. Rights has 68 values and ModuleType 22. Both are
 * matched against the Name text of rows, so renaming a value breaks its match. The implicit
 * numbers run from 0 in declaration order, so in Rights Acquisition is 0 and
 * AdministrationOfCompany is 1.
 */
namespace TALDAREN.Model
{
    /// <summary>
    /// Special rights. A value's name is the Name of its SpecialRight row (rights are compared as text).
    /// </summary>
    public enum Rights
    {
        /// <summary>
        /// Names such as Concrete_Register, Edit_Roles and Print_ToDoList stay exactly as written,
        /// because each name has to equal the text of its row.
        /// </summary>
        Acquisition,
        AdministrationOfCompany,
        AdminOpportunities,
        AdminTime,
        CanEditOpportunities,
        CanEditOpportunityItems,
        CanEditSubmissionResults,
        CanPrintOpportunities,
        CanSeeInternalReports,
        ClientCanEditPhotos,
        Concrete_Register,
        ConcreteEditing,
        ConcretePrint,
        DailyReportsEdit,
        DailyReportsEditAsClient,
        DailyReportsPrint,
        DeficienciesEdit,
        DeficienciesEditAsClient,
        DeficienciesPrint,
        DrawingsArchive,
        DrawingsDownload,
        DrawingsEdit,
        DrawingsOptions,
        DrawingsPrint,
        DrawingsSendingSlips,
        Edit_Roles,
        Edit_ToDoList,
        Edit_User,
        EditAddressCompanyData,
        EditAddressesCompanyCertificates,
        EditAddressesCompanyHierarchy,
        EditAddressesDepartments,
        EditAddressesEmployeeCertificates,
        EditAddressesEmployeeData,
        EditAddressesProjectAssignments,
        EditCompanyProjectSettings,
        EditEmailLists,
        EditPrivateEmployeeData,
        EditProjectOptions,
        EditReports,
        EditTime,
        FullRightsProjects,
        HasAccessToAllProjects,
        Links,
        LinksPrint,
        ModuleProject,
        Print_ToDoList,
        Print_Users,
        PrintAddress,
        PrintTime,
        ProjectAdministration,
        ProjectAssignmentsEdit,
        ProjectPerformanceEdit,
        ProjectPerformanceOverviewShow,
        ProjectPerformancePrint,
        ProjectPerformanceSheetShow,
        ProjectsCopy,
        ProjectsEdit,
        ProjectsEditAll,
        QCEdit,
        QCPrint,
        ReadIntranet,
        ViewAddressesExtendedData,
        ViewApplicationSettings,
        VisibilityCountry,
        WorkingPhotoDownload,
        WorkingPhotoList,
        WorkingPhotoPrint,
    }

    /// <summary>
    /// Program modules. A value's name is the Name of its Module row.
    /// </summary>
    public enum ModuleType
    {
        /// <summary>
        /// ADMIN_MAIL and PUBLICATION_PDF likewise keep their exact spelling so that they match the
        /// Module rows.
        /// </summary>
        Acquisition,
        AddressBook,
        ADMIN_MAIL,
        BidList,
        ConcreteReports,
        DailyReports,
        Deficiencies,
        DrawingLogs,
        Drawings,
        Help,
        Links,
        Meetings,
        Options,
        Photos,
        ProjectPerformance,
        Projects,
        PUBLICATION_PDF,
        QC,
        Schedule,
        Time,
        ToDo,
        UserPermissions,
    }

    /// <summary>
    /// How a concrete is specified (stored by name in Concrete.ConcreteSpecification).
    /// </summary>
    public enum ConcreteSpecification
    {
        /// <summary>
        /// Three values, numbered 0 to 2; because they are stored by name, renaming one leaves
        /// existing rows with text that matches no value.
        /// </summary>
        NormalConcrete,
        Specification,
        Certification,
    }
}
