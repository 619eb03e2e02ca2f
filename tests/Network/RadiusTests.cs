using System.Linq;
using System.Net.Radius;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.Network
{
    // RadiusAuthenticationLayer; an exchange needs a RADIUS server on 127.0.0.1 (e.g. freeradius: client localhost
    // with secret radcheck-secret, user radtest / right-pass).
    public class RadiusTests
    {
        // Every exchange names the user through ActiveDirectoryHelper, which Mono cannot load.
        private const string NoAccountManagement = "Mono has no System.DirectoryServices.AccountManagement: ActiveDirectoryHelper does not load";

        private static RadiusAuthenticationLayer Layer(RadiusAuthenticationLayer.AuthMethod method = RadiusAuthenticationLayer.AuthMethod.Password)
        {
            return new RadiusAuthenticationLayer("127.0.0.1", 1812, "radcheck-secret", method, 3, 1, null, false,
                RadiusAttributeType.NONE, RadiusAttributeType.NONE, null);
        }

        [Fact(Skip = NoAccountManagement)]
        public void RightPasswordIsAcceptedAndWrongOneRejected()
        {
            var ok = Layer().Authenticate("radtest", "right-pass", "127.0.0.1", null, false);
            Assert.Equal(AuthenticationStatus.Succeeded, ok.Status);
            var bad = Layer().Authenticate("radtest", "wrong-pass", "127.0.0.1", null, false);
            Assert.Equal(AuthenticationStatus.Failed, bad.Status);
            Assert.Equal(AuthenticationErrorId.RadiusAccessRejected, bad.ErrorId);
        }

        [Fact]
        public void ValidateNamesEachMissingSetting()
        {
            var errors = RadiusAuthenticationLayer.Validate(" ", 0, "", RadiusAuthenticationLayer.AuthMethod.Password, 0, 0, null, false,
                null, null, stopOnFirstError: false, test: false);
            Assert.Equal(new[] { RadiusAuthenticationLayer.ValidationError.HostNameMissing, RadiusAuthenticationLayer.ValidationError.SharedSecretMissing },
                errors.Select(e => e.Item2).ToArray());
        }

        [Fact]
        public void FirstStepOfACombinedMethodIsPendingWithoutTheServer()
        {
            var layer = new RadiusAuthenticationLayer("no.such.host", 1812, "s", RadiusAuthenticationLayer.AuthMethod.PasswordAndPasscode,
                1, 0, null, false, RadiusAttributeType.NONE, RadiusAttributeType.NONE, null);
            var first = layer.Authenticate("radtest", "right-", null, null, false);
            Assert.Equal(AuthenticationStatus.Pending, first.Status);
            RadiusAuthenticationLayer.ParseKey(first.StateKey, out var user, out var password, out var state, layer.EncDecKey);
            Assert.Equal(new object[] { "radtest", "right-", null }, new object[] { user, password, state });
            Assert.Null(layer.Authenticate("radtest", "right-", null, null, true).StateKey);
        }
    }
}
