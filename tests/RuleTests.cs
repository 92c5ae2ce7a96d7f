using System.Collections.Generic;
using System.Threading.Tasks;
using FendaTia;
using Xunit;

public class RuleTests
{
    /// <summary>
    /// Steps are thousands with at most three decimals and trailing zeros dropped: 1234567890 gives
    /// 1.235B, and 999 stays as it is.
    /// </summary>
    [Theory]
    [InlineData(999, "999")]
    [InlineData(1500, "1.5K")]
    [InlineData(2500000, "2.5M")]
    [InlineData(1234567890, "1.235B")]
    public void ToKMBShortensByThousands(long number, string expected) => Assert.Equal(expected, number.ToKMB());

    [Fact]
    public async Task NoServerListeningGivesAFailedRespondWithItsMessage()
    {
        // No server listens at this URL, so the request has to fail.
        NetworkManager.apiUrl = Harness.FreeUrl();

        var respond = await NetworkManager.SendPostRequest<RespondData<RefreshTokenData>>("api/account/auth/refresh-token", new Dictionary<string, object>(), 2);

        Assert.False(respond.IsSuccess);
        Assert.False(string.IsNullOrEmpty(respond.message));
    }
}
