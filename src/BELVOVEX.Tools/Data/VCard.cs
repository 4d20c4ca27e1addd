/*
 * A contact written as a vCard 2.1 (.vcf) file in UTF-8. Empty fields are left out; the birth date
 * only when set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BELVOVEX.Tools.Data
{
    /// <summary>
    /// Builds the whole card text in ToString, and GenerateVCard writes that text to a file. The
    /// header and N lines come first, then the single-value properties through AppendLine, then one
    /// line per phone number, e-mail and address in that order, and finally the END line. The three
    /// lists are created with the object and cannot be replaced, so callers fill them before
    /// ToString runs.
    /// </summary>
    public class VCard
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FormattedName { get; set; }
        public string Organization { get; set; }
        public string Title { get; set; }
        public string Role { get; set; }
        public DateTime BirthDate { get; set; }

        public List<TelephoneNumber> PhoneNumber { get; } = new List<TelephoneNumber>();
        public List<string> EmailAddresses { get; } = new List<string>();
        public List<DeliveryAddress> Addresses { get; } = new List<DeliveryAddress>();

        public override string ToString()
        {
            var card = new StringBuilder();
            card.Append("BEGIN:VCARD" + Environment.NewLine);
            card.Append("VERSION:2.1" + Environment.NewLine);
            // N is written even when both names are empty, giving "N:;".
            card.Append("N:" + LastName + ";" + FirstName + Environment.NewLine);
            AppendLine(card, "FN", FormattedName);
            AppendLine(card, "ORG", Organization);
            AppendLine(card, "TITLE", Title);
            AppendLine(card, "ROLE", Role);
            // default(DateTime) is 0001-01-01 and stands for an unset birth date here.
            if (BirthDate != default)
            {
                AppendLine(card, "BDAY", BirthDate.ToString("yyyy-MM-dd"));
            }

            // Append(object) writes each entry's ToString; an address ends its own line, so no
            // separator is added here.
            PhoneNumber.ForEach(p => card.Append(p));
            EmailAddresses.ForEach(e => AppendLine(card, "EMAIL;INTERNET", e));
            Addresses.ForEach(a => card.Append(a));
            card.Append("END:VCARD" + Environment.NewLine);

            return card.ToString();
        }

        /// <summary>
        /// Writes the card; an I/O or access failure gives false instead of throwing.
        /// </summary>
        public bool GenerateVCard(string fileName, FileMode mode)
        {
            try
            {
                // mode comes from the caller: Create replaces an existing file, and Append adds
                // this card after the existing text.
                using (var stream = new FileStream(fileName, mode, FileAccess.Write))
                using (var writer = new StreamWriter(stream, new UTF8Encoding(false)))
                {
                    writer.Write(ToString());
                }

                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return false;
            }
        }

        private static void AppendLine(StringBuilder card, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                card.Append(name + ":" + value + Environment.NewLine);
            }
        }
    }
}
