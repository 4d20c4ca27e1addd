/*
 * Exports one employee as a vCard file at a path the user chooses. ExportVCard shows a save
 * dialog, suggesting the last name plus .vcf. Only after the user confirms a non-blank file name
 * does it build the card with CreateVCard and return the result of writing it; cancelling returns
 * false. CreateVCard copies the name, birthday, phone numbers, email, title and position from the
 * employee, and takes the organization and work address from the employee's company.
 */
namespace TALDAREN.Controllers.Addresses
{
    using System.IO;
    using TALDAREN.Model;
    using BELVOVEX.Tools.Data;
    using Microsoft.Win32;
    using System.Windows;
    using ResX = TALDAREN.ResX.TALDAREN;

    public static class VCardHelper
    {
        public static bool ExportVCard(Employee employee)
        {
            SaveFileDialog saveFile = new SaveFileDialog
            {
                Title = ResX.ExportvCard,
                AddExtension = true,
                DefaultExt = "vcf",
                Filter = "vCards (*.vcf)|*.vcf",
                FileName = employee.LastName + ".vcf"
            };

            // ShowDialog returns a nullable bool, so comparing with true treats null the same as a
            // cancel.
            var result = saveFile.ShowDialog();
            if (result == true && string.IsNullOrWhiteSpace(saveFile.FileName) == false)
            {
                var vCard = CreateVCard(employee);
                // FileMode.Create creates the file, or overwrites one that already exists at that
                // path.
                return vCard.GenerateVCard(saveFile.FileName, FileMode.Create);
            }

            return false;
        }

        /// <summary>
        /// Requires employee.Company to be set, since its name and address fields are read below
        /// without a null check.
        /// </summary>
        private static VCard CreateVCard(Employee employee)
        {
            VCard vCard = new VCard { LastName = employee.LastName, FirstName = employee.FirstName };
            if (employee.Birthday.HasValue)
            {
                vCard.BirthDate = employee.Birthday.Value;
            }

            vCard.Organization = employee.Company.Name;
            // Blank numbers are skipped; the rest are added in the order office, cell, fax, each
            // tagged with its type.
            if (string.IsNullOrWhiteSpace(employee.Phone) == false)
            {
                vCard.PhoneNumber.Add(new TelephoneNumber { PhoneNumber = employee.Phone, PhoneNumberType = TelephoneNumberType.Office });
            }

            if (string.IsNullOrWhiteSpace(employee.Mobile) == false)
            {
                vCard.PhoneNumber.Add(new TelephoneNumber { PhoneNumber = employee.Mobile, PhoneNumberType = TelephoneNumberType.Cell });
            }

            if (string.IsNullOrWhiteSpace(employee.Fax) == false)
            {
                vCard.PhoneNumber.Add(new TelephoneNumber { PhoneNumber = employee.Fax, PhoneNumberType = TelephoneNumberType.Fax });
            }

            if (string.IsNullOrWhiteSpace(employee.Email) == false)
            {
                vCard.EmailAddresses.Add(employee.Email);
            }

            vCard.FormattedName = employee.Name;
            vCard.Title = employee.Title;
            vCard.Role = employee.Position;
            // The one address is typed Work and filled from the company, not the employee; Country
            // stays unset when the company has none.
            DeliveryAddress deliveryAddress = new DeliveryAddress { DeliveryAddressType = AddressType.Work };
            if (employee.Company.Country != null)
            {
                deliveryAddress.Country = employee.Company.Country.Name;
            }

            deliveryAddress.Street = employee.Company.Street;
            deliveryAddress.PostalCode = employee.Company.Zip;
            deliveryAddress.Locality = employee.Company.Town;
            vCard.Addresses.Add(deliveryAddress);
            return vCard;
        }
    }
}
