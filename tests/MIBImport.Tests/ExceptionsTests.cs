/*
 * Checks that an error response yields its numeric id and message, that the kept response XML
 * declares UTF-8 although the input declared UTF-16, and that a response without an error element
 * gives null.
 */
using Torritix.ManagementEssentials.Exceptions;
using Xunit;

namespace MIBImport.Tests
{
    public class ExceptionsTests
    {
        [Fact]
        public void ParseErrorResponseReadsIdAndMessage()
        {
            var ex = ItaDataAccessorException.ParseErrorResponse("<req/>",
                "<?xml version=\"1.0\" encoding=\"UTF-16\"?><r><envelope><error><errorId>42</errorId><errorMessage>bad</errorMessage></error></envelope></r>");
            Assert.Equal(42, ex.ID);
            Assert.Equal("bad", ex.Message);
            Assert.Contains("UTF-8", ex.ResponseXml);
            Assert.Null(ItaDataAccessorException.ParseErrorResponse("", "<r><envelope/></r>"));
        }
    }
}
