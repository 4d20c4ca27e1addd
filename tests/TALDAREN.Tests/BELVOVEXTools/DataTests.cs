using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BELVOVEX.Tools.Data;
using BELVOVEX.Tools.Validation;
using Xunit;

namespace TALDAREN.Tests.BELVOVEXTools
{
    public class DataTests
    {
        [RequiredValidatorRule("Name", "required")]
        [StringLengthValidatorRule("Name", 2, 5, "length")]
        [NumberValidatorRule("Count", 0, 10, "range")]
        [RegularExpressionRule("Zip", @"^\d{5}$", "zip")]
        public class Item
        {
            public string Name { get; set; }
            public int Count { get; set; }
            public string Zip { get; set; } = "12345";
            public Item Parent { get; set; }
        }

        [StringLengthValidatorRule("Missing", 0, 1, "bad")]
        public class Broken { }

        [Fact]
        public void ValidatorAppliesEveryRuleOnTheClass()
        {
            var v = new Validator<Item>();
            Assert.True(v.IsValid(new Item { Name = "Bau", Count = 10 }));
            Assert.False(v.IsValid(new Item { Name = "", Count = 1 }));
            Assert.False(v.IsValid(new Item { Name = "Baustelle", Count = 1 }));
            Assert.False(v.IsValid(new Item { Name = "Bau", Count = 11 }));
            Assert.False(v.IsValid(new Item { Name = "Bau", Count = 1, Zip = "1234" }));
            Assert.False(v.IsValid(new Item { Name = "Bau", Count = 1, Zip = null }));
            Assert.Throws<CustomAttributeFormatException>(() => new Validator<Broken>().IsValid(new Broken()));
        }

        [Fact]
        public void QueryIsSortedByPropertyPath()
        {
            var items = new[]
            {
                new Item { Name = "b", Count = 1, Parent = new Item { Name = "z" } },
                new Item { Name = "a", Count = 2, Parent = new Item { Name = "y" } },
                new Item { Name = "c", Count = 1, Parent = new Item { Name = "x" } },
            }.AsQueryable();

            Assert.Equal("cab", string.Concat(items.OrderBy("Parent.Name").Select(i => i.Name)));
            Assert.Equal("bca", string.Concat(items.OrderBy("Count").ThenBy("Name").Select(i => i.Name)));
            Assert.Equal("acb", string.Concat(items.OrderByDescending("Count").ThenByDescending("Name").Select(i => i.Name)));
            Assert.ThrowsAny<Exception>(() => items.OrderBy("parent.name"));
        }

        [Fact]
        public void VCardIsWrittenAndReadBack()
        {
            var card = new VCard { LastName = "Müller", FirstName = "Anna", BirthDate = new DateTime(1980, 2, 29) };
            card.Organization = "Bau GmbH";
            card.FormattedName = "Anna Müller";
            card.PhoneNumber.Add(new TelephoneNumber { PhoneNumber = "+49 30 1", PhoneNumberType = TelephoneNumberType.Office });
            card.PhoneNumber.Add(new TelephoneNumber { PhoneNumber = "+49 170 2", PhoneNumberType = TelephoneNumberType.Cell });
            card.EmailAddresses.Add("anna@bau.de");
            card.Addresses.Add(new DeliveryAddress { DeliveryAddressType = AddressType.Work, Street = "Hauptstr. 1", PostalCode = "10115", Locality = "Berlin", Country = "Deutschland" });

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vcf");
            try
            {
                Assert.True(card.GenerateVCard(file, FileMode.Create));
                var lines = File.ReadAllLines(file);
                Assert.Equal(new[]
                {
                    "BEGIN:VCARD", "VERSION:2.1", "N:Müller;Anna", "FN:Anna Müller", "ORG:Bau GmbH", "BDAY:1980-02-29",
                    "TEL;Office:+49 30 1", "TEL;Cell:+49 170 2", "EMAIL;INTERNET:anna@bau.de",
                    "ADR;Work:;;Hauptstr. 1;Berlin;;10115;Deutschland", "END:VCARD"
                }, lines);
                Assert.False(card.GenerateVCard(file, FileMode.CreateNew));
            }
            finally { File.Delete(file); }
        }
    }
}
