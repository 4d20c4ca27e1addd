/*
 * Members the daily reports, deficiencies, photos, concrete and QC controllers use that the projects area (issue 7)
 * declares as well: project letters and company categories. When both are merged, drop this file.
 */
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<ProjectLetter> ProjectLetters { get; set; }
    }

    public partial class ProjectLetter
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public string Name { get; set; }
    }

    public partial class CompanyCategory
    {
        public int ID { get; set; }
    }

    public partial class Company
    {
        public virtual CompanyCategory Category { get; set; }
    }

    public partial class ProjectCompany
    {
        public virtual CompanyCategory Category { get; set; }
    }
}
