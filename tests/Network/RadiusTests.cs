using System.IO;
using System.Linq;
using System.Net.Radius;
using System.Xml.Linq;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.Network
{
    // RadiusAuthenticationLayer against freeradius on 127.0.0.1 (.ci/run starts it: client localhost with
    // secret radcheck-secret, user radtest / right-pass). The running mode is process-wide, so all RADIUS
    // tests sit in this one class.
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

        [Fact(Skip = NoAccountManagement)]
        public void PasswordThenPasscodeAreSentAsPasscodeFollowedByPassword()
        {
            var layer = Layer(RadiusAuthenticationLayer.AuthMethod.PasscodeAndPassword);
            var first = layer.Authenticate("radtest", "pass", null, null, false);
            Assert.Equal(AuthenticationStatus.Pending, first.Status);
            Assert.DoesNotContain("pass", first.StateKey);
            var second = layer.Authenticate("radtest", "right-", null, first.StateKey, false);
            Assert.Equal(AuthenticationStatus.Succeeded, second.Status);
        }

        [Fact(Skip = NoAccountManagement)]
        public void StateKeyOfAnotherUserFails()
        {
            var layer = Layer(RadiusAuthenticationLayer.AuthMethod.PasswordAndPasscode);
            var first = layer.Authenticate("radtest", "right-", null, null, false);
            var second = layer.Authenticate("intruder", "pass", null, first.StateKey, false);
            Assert.Equal(AuthenticationErrorId.RadiusAnyOtherRejectReason, second.ErrorId);
        }

        [Fact(Skip = NoAccountManagement)]
        public void RecordedExchangesReplayWithoutTheServer()
        {
            var folder = Path.Combine(Path.GetTempPath(), "radrec-" + System.Guid.NewGuid().ToString("N"));
            try
            {
                RadiusAuthenticationLayer.SetRunningMode(RadiusAuthenticationLayer.Mode.ProductionDebug, "tester", folder);
                Layer().Authenticate("radtest", "right-pass", null, null, false);
                Layer().Authenticate("radtest", "wrong-pass", null, null, false);
                var recorded = File.ReadAllText(Path.Combine(folder, "RadiusAuthenticationRecordings.txt"));
                File.WriteAllText(Path.Combine(folder, "RadiusAuthenticationRecordingsForUnitTests.txt"), recorded);
                var keys = recorded.Split(new[] { "\r\n\r\n" }, System.StringSplitOptions.RemoveEmptyEntries)
                    .Select(r => XElement.Parse(r).Element("Key").Value).ToArray();

                RadiusAuthenticationLayer.SetRunningMode(RadiusAuthenticationLayer.Mode.UnitTest, "tester", folder);
                var layer = new RadiusAuthenticationLayer("no.such.host", 1812, "other", RadiusAuthenticationLayer.AuthMethod.Password,
                    1, 0, null, false, RadiusAttributeType.NONE, RadiusAttributeType.NONE, null);
                Assert.Equal(AuthenticationStatus.Succeeded, layer.Authenticate("radtest", keys[0], null, null, false).Status);
                Assert.Equal(AuthenticationErrorId.RadiusAccessRejected, layer.Authenticate("radtest", keys[1], null, null, false).ErrorId);
            }
            finally
            {
                RadiusAuthenticationLayer.SetRunningMode(RadiusAuthenticationLayer.Mode.Production, "tester", null);
                Directory.Delete(folder, true);
            }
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
