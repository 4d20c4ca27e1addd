namespace TALDAREN.Controllers.Reports.DTO
{
    /// <summary>
    /// Company address data
    /// </summary>
    public class CompanyAddress : ICompanyFilterable {
        ///<summary>
        /// The companys name
        ///</summary>
        public string Name { get; set; }

        ///<summary>
        /// Address line one
        ///</summary>
        public string Address1 { get; set; }

        ///<summary>
        /// Address line two
        ///</summary>
        public string Address2 { get; set; }

        ///<summary>
        /// Address line three
        ///</summary>
        public string Address3 { get; set; }

        ///<summary>
        /// Street name and number
        ///</summary>
        public string Street { get; set; }

        ///<summary>
        /// Postal code
        ///</summary>
        public string Zip { get; set; }

        ///<summary>
        /// Name of town or city
        ///</summary>
        public string Town { get; set; }
    }
}
