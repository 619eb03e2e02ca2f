/*
 * Starts a real freeradius daemon on loopback as a class fixture shared by every RadiusTests test,
 * then drives RadiusAuthenticationLayer against it. The tests cover a plain accept and reject, a
 * challenge answered with the returned StateKey, Validate's setting checks and trial login, and a
 * first step of a combined method that needs no server. The fixture chooses a port, writes the
 * users file and the configuration, and waits for the daemon's ready line; Dispose stops the
 * daemon and removes its folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Radius;
using System.Net.Sockets;
using System.Threading;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.Network
{
    // Debian's freeradius (.ci/run installs it) on a free port of 127.0.0.1, with a configuration written into a temporary
    // folder: user radtest / right-pass, and user chal, whose password "first" is answered with an Access-Challenge and
    // whose passcode 123456 is then accepted with the State of that challenge.
    public sealed class FreeRadiusServer : IDisposable
    {
        public const string Secret = "radcheck-secret";
        /// <summary>
        /// FOLDER and PORT are placeholders that the constructor replaces. For chal without a
        /// State, the password first gets a challenge and anything else is rejected. With a State,
        /// the request falls through to files and pap, which check the Cleartext-Password from the
        /// users file.
        /// </summary>
        private const string Config = @"
raddbdir = FOLDER
confdir = FOLDER
run_dir = FOLDER
logdir = FOLDER
libdir = /usr/lib/freeradius
pidfile = FOLDER/radiusd.pid
log {
  destination = stdout
}
client local {
  ipaddr = 127.0.0.1
  secret = " + Secret + @"
}
modules {
  pap {
  }
  always handled {
    rcode = handled
  }
  always reject {
    rcode = reject
  }
  files {
    filename = FOLDER/users
  }
}
server default {
  listen {
    type = auth
    ipaddr = 127.0.0.1
    port = PORT
  }
  authorize {
    if (&User-Name == ""chal"" && !&State) {
      if (&User-Password == ""first"") {
        update reply {
          &Reply-Message := ""Enter passcode""
          &State := 0x636f6465
        }
        update control {
          &Response-Packet-Type := Access-Challenge
        }
        handled
      }
      reject
    }
    files
    pap
  }
  authenticate {
    Auth-Type PAP {
      pap
    }
  }
}
";
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "freeradius-" + Guid.NewGuid().ToString("N"));
        private readonly Process m_Process;
        public ushort Port { get; }

        public FreeRadiusServer()
        {
            // Binding to port 0 lets the OS pick a free UDP port. The port is read back, and the
            // socket is released on disposal so freeradius can bind the same port.
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                Port = (ushort)((IPEndPoint)probe.Client.LocalEndPoint).Port;
            Directory.CreateDirectory(m_Folder);
            File.WriteAllText(Path.Combine(m_Folder, "users"), "radtest Cleartext-Password := \"right-pass\"\nchal Cleartext-Password := \"123456\"\n");
            File.WriteAllText(Path.Combine(m_Folder, "radiusd.conf"), Config.Replace("FOLDER", m_Folder).Replace("PORT", Port.ToString()));

            var output = new System.Text.StringBuilder();
            var ready = new ManualResetEventSlim();
            m_Process = new Process { StartInfo = new ProcessStartInfo("/usr/sbin/freeradius", "-f -X -d " + m_Folder)
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } };
            // Stdout and stderr share one handler that may run on separate threads, hence the
            // lock. e.Data is null at end of stream, so it is checked before the ready test.
            DataReceivedEventHandler read = (s, e) =>
            {
                lock (output) output.AppendLine(e.Data);
                if (e.Data != null && e.Data.Contains("Ready to process requests")) ready.Set();
            };
            m_Process.OutputDataReceived += read;
            m_Process.ErrorDataReceived += read;
            m_Process.Start();
            m_Process.BeginOutputReadLine();
            m_Process.BeginErrorReadLine();
            // On timeout the daemon is stopped and the folder deleted first, then the collected
            // log is thrown so a failed start shows why.
            if (!ready.Wait(TimeSpan.FromSeconds(20)))
            {
                Dispose();
                lock (output) throw new InvalidOperationException("freeradius did not start:\n" + output);
            }
        }

        public void Dispose()
        {
            // GetProcessById throws ArgumentException once the process has already exited; that
            // case is ignored so cleanup still removes the folder.
            try { Process.GetProcessById(m_Process.Id).Kill(); } catch (ArgumentException) { }
            m_Process.WaitForExit(5000);
            Directory.Delete(m_Folder, true);
        }
    }

    /// <summary>
    /// As a class fixture, one server instance is made for all tests in this class and disposed
    /// after them.
    /// </summary>
    public class RadiusTests : IClassFixture<FreeRadiusServer>
    {
        private readonly FreeRadiusServer m_Server;

        public RadiusTests(FreeRadiusServer server)
        {
            m_Server = server;
        }

        private RadiusAuthenticationLayer Layer()
        {
            return new RadiusAuthenticationLayer("127.0.0.1", m_Server.Port, FreeRadiusServer.Secret, RadiusAuthenticationLayer.AuthMethod.Password,
                3, 1, null, false, RadiusAttributeType.NONE, RadiusAttributeType.NONE, null);
        }

        [Fact]
        public void RightPasswordIsAcceptedAndWrongOneRejected()
        {
            var ok = Layer().Authenticate("radtest", "right-pass", "127.0.0.1", null, false);
            Assert.Equal(AuthenticationStatus.Succeeded, ok.Status);
            var bad = Layer().Authenticate("radtest", "wrong-pass", "127.0.0.1", null, false);
            Assert.Equal(AuthenticationStatus.Failed, bad.Status);
            Assert.Equal(AuthenticationErrorId.RadiusAccessRejected, bad.ErrorId);
        }

        [Fact]
        public void ChallengeAnsweredWithItsStateKeyIsAccepted()
        {
            var layer = Layer();
            // The same layer makes both calls. The challenge comes back as Pending with the
            // server's Reply-Message as ErrorText, and its StateKey is passed to the second call
            // as the state argument.
            var challenge = layer.Authenticate("chal", "first", "127.0.0.1", null, false);
            Assert.Equal(AuthenticationStatus.Pending, challenge.Status);
            Assert.Equal(AuthenticationErrorId.RadiusAccessChallenge, challenge.ErrorId);
            Assert.Equal("Enter passcode", challenge.ErrorText);

            var answer = layer.Authenticate("chal", "123456", "127.0.0.1", challenge.StateKey, false);
            Assert.Equal(AuthenticationStatus.Succeeded, answer.Status);
            // Without the challenge's state the passcode alone is refused.
            Assert.Equal(AuthenticationStatus.Failed, layer.Authenticate("chal", "123456", "127.0.0.1", null, false).Status);
        }

        [Fact]
        public void ValidateNamesEachMissingSetting()
        {
            // A blank host and an empty secret are each reported. Port 0 and the zero numbers give
            // no error, and stopOnFirstError false collects both errors in order. Each error is
            // the second item of its tuple.
            var errors = RadiusAuthenticationLayer.Validate(" ", 0, "", RadiusAuthenticationLayer.AuthMethod.Password, 0, 0, null, false,
                null, null, stopOnFirstError: false, test: false);
            Assert.Equal(new[] { RadiusAuthenticationLayer.ValidationError.HostNameMissing, RadiusAuthenticationLayer.ValidationError.SharedSecretMissing },
                errors.Select(e => e.Item2).ToArray());
        }

        // The trial login of a combined method sends the passcode as the whole secret.
        [Fact]
        public void ValidateLogsInWithThePasscode()
        {
            Assert.Null(RadiusAuthenticationLayer.Validate("127.0.0.1", m_Server.Port, FreeRadiusServer.Secret,
                RadiusAuthenticationLayer.AuthMethod.PasswordAndPasscode, 3, 1, null, false, "radtest", "right-pass"));
        }

        [Fact]
        public void FirstStepOfACombinedMethodIsPendingWithoutTheServer()
        {
            // The host cannot be resolved, yet the first step returns Pending. Its StateKey
            // carries the user, the partial password and no state, which ParseKey reads back with
            // the layer's EncDecKey.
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
