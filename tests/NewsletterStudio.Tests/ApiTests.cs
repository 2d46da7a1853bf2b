/*
 * Checks that ExtractNameFromEmail turns a dotted local part into a capitalised two-word name.
 */
using Xunit;

namespace NewsletterStudio.Tests
{
    public class ApiTests
    {
        [Fact]
        public void ExtractNameFromEmail_turns_the_local_part_into_a_name()
        {
            Assert.Equal("Anna Berg", Api.ExtractNameFromEmail("anna.berg@example.com"));
        }
    }
}
