/*
 * Checks ClassContact.GetField: a set field gives its value, an unset known field gives null, and
 * an unknown name gives an empty string.
 */
using WpfApplication1;
using Xunit;

namespace Tests
{
    public class ContactTests
    {
        [Fact]
        public void GetFieldGivesSetValueNullForUnsetAndEmptyForUnknownName()
        {
            ClassContact contact = new ClassContact { Name = "Ann" };
            Assert.Equal("Ann", contact.GetField("Name"));
            Assert.Null(contact.GetField("Tel"));
            Assert.Equal("", contact.GetField("Phone"));
            // Names match by exact case.
            Assert.Equal("", contact.GetField("name"));
        }
    }
}
