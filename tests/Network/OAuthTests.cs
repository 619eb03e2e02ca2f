/*
 * Tests OAuthUtilities.GetAccessTokenByUserPassword against one request served by an HttpListener
 * on a free local port. The form body that was posted is captured and checked. A JWT is also built
 * by hand to check that claims are decoded as UTF-8 and that an absent claim gives null.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.Network
{
    // OAuthUtilities against a token endpoint served by a local HttpListener.
    public class OAuthTests
    {
        [Fact]
        public void PasswordGrantPostsTheFormAndReadsBothTokens()
        {
            // HttpListener prefixes must end with "/", which is why the URL ends in "/token/".
            var url = "http://127.0.0.1:" + NetworkUtilities.GetFreeTcpPort() + "/token/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                string form = null;
                // GetContext blocks until the token request arrives, so the server runs on another
                // task while the test thread makes the call.
                var served = Task.Run(() =>
                {
                    var ctx = listener.GetContext();
                    form = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    var body = Encoding.UTF8.GetBytes("{\"access_token\":\"A1\",\"refresh_token\":\"R1\"}");
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                });
                Assert.True(OAuthUtilities.GetAccessTokenByUserPassword(url, "app", "s3", "ann", "pw", out var access, out var refresh));
                // Waiting for the task makes sure that form has been assigned before it is
                // checked.
                served.Wait();
                Assert.Equal(("A1", "R1"), (access, refresh));
                Assert.Contains("grant_type=password", form);
                Assert.Contains("username=ann", form);
            }
        }

        [Fact]
        public void JwtClaimsAreReadAsUtf8()
        {
            // Encodes the claims JSON as base64url, which means no padding and - and _ in place of
            // + and /, as JWT segments require.
            var payload = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"name\":\"Zoë Ångström\"}")).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            Assert.Equal("Zoë Ångström", OAuthUtilities.ClaimFromJwtToken("e30." + payload + ".sig", "name"));
            // A claim that is not in the payload gives null, not an exception.
            Assert.Null(OAuthUtilities.ClaimFromJwtToken("e30." + payload + ".sig", "email"));
        }
    }
}
