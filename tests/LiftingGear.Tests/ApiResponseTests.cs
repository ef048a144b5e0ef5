/*
 * Checks that BaseResponse.Success ignores ErrorMessage and turns false once AddError has recorded
 * an error.
 */
using ApiManager.Response;
using Xunit;

namespace LiftingGear.Tests
{
    public class ApiResponseTests
    {
        [Fact]
        public void ResponseStopsBeingSuccessfulOnceAnErrorIsAdded()
        {
            var response = new BaseResponse { ErrorMessage = "ignored by Success" };
            Assert.True(response.Success);

            response.AddError("Invalid job");

            Assert.False(response.Success);
        }
    }
}
