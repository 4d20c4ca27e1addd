namespace TALDAREN.Controllers.Reports.DTO
{
    /// <summary>
    /// Class for a ReportTemplateInfo
    /// </summary>
    public class ReportTemplate
    {
        /// <summary>
        /// ProjectID
        /// </summary>
        public int? ProjectID { get; set; }
        /// <summary>
        /// Project
        /// </summary>
        public string Project { get; set; }
        /// <summary>
        /// ContractNumber
        /// </summary>
        public string ContractNumber { get; set; }
        /// <summary>
        /// ContractName
        /// </summary>
        public string ContractName { get; set; }
        /// <summary>
        /// Projectnumber
        /// </summary>
        public string ProjectNumber { get; set; }

        /// <summary>
        /// AddressImage
        /// </summary>
        public byte[] AddressImage { get; set; }
        /// <summary>
        /// LetterHeader
        /// </summary>
        public byte[] LetterHeader { get; set; }
        /// <summary>
        /// LetterFooter
        /// </summary>
        public byte[] LetterFooter { get; set; }
        /// <summary>
        /// ReportLogo
        /// </summary>
        public byte[] ReportLogo { get; set; }

        /// <summary>
        /// WBSName
        /// </summary>
        public string WBSName { get; set; }
        /// <summary>
        /// LocationName
        /// </summary>
        public string LocationName { get; set; }

        /// <summary>
        /// Company
        /// </summary>
        public string Company { get; set; }
        /// <summary>
        /// Address1
        /// </summary>
        public string Address1 { get; set; }
        /// <summary>
        /// Address2
        /// </summary>
        public string Address2 { get; set; }
        /// <summary>
        /// Address3
        /// </summary>
        public string Address3 { get; set; }
        /// <summary>
        /// Street
        /// </summary>
        public string Street { get; set; }
        /// <summary>
        /// Posal code
        /// </summary>
        public string Zip { get; set; }
        /// <summary>
        /// Town
        /// </summary>
        public string Town { get; set; }
        /// <summary>
        /// Phone number
        /// </summary>
        public string PhoneNumer { get; set; }
        /// <summary>
        /// Fax number
        /// </summary>
        public string FaxNumer { get; set; }
        /// <summary>
        /// Email address
        /// </summary>
        public string EmailAddress { get; set; }

        /// <summary>
        /// Version
        /// </summary>
        public string Version { get; set; }
    }
}
