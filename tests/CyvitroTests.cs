using Cyvitro;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    public class CyvitroTests
    {
        [Fact]
        public void LoginRequestUsesLowercaseKeys()
        {
            User user = new User { email = "a@b.c", password = "secret" };

            // Keys keep the members' lowercase names and declaration order.
            Assert.Equal("{\"email\":\"a@b.c\",\"password\":\"secret\"}", JsonConvert.SerializeObject(user));
        }

        [Fact]
        public void AccountReplyIsReadWithAndWithoutData()
        {
            Account full = JsonConvert.DeserializeObject<Account>(
                "{\"success\":true,\"access_token\":\"t\",\"data\":{\"uid\":\"7\",\"plan\":\"pro\",\"amount\":3}}");
            // A reply with no data leaves data null, so uid and plan must be checked before they
            // are read.
            Account bare = JsonConvert.DeserializeObject<Account>("{\"success\":false,\"access_token\":null}");

            Assert.True(full.success);
            Assert.Equal("t", full.access_token);
            Assert.Equal("7", full.data.uid);
            Assert.Equal("pro", full.data.plan);
            Assert.Equal(3, full.data.amount);
            Assert.False(bare.success);
            Assert.Null(bare.data);
        }
    }
}
