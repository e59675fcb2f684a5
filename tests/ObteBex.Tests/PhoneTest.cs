// Test helpers: each test gets a RacingServer stand-in started in-process on a free loopback port, the app's
// server calls pointed at it by the proxy setting (its https calls trusting the stand-in's own certificate), and phones (the Android stand-in's Device) with fresh data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Security;
using Android;
using RacingServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObteBex.Tests
{
    public abstract class PhoneTest : IDisposable
    {
        protected readonly Server Server = new Server("http://127.0.0.1:0");
        private readonly List<Device> _phones = new List<Device>();
        private readonly CultureInfo _culture = CultureInfo.CurrentCulture;
        protected readonly Device Phone;

        protected PhoneTest()
        {
            WebRequest.DefaultWebProxy = new WebProxy(Server.Url);
            ServicePointManager.ServerCertificateValidationCallback = (request, certificate, chain, errors) =>
                (errors & ~SslPolicyErrors.RemoteCertificateChainErrors) == 0 && certificate.GetCertHashString() == Server.Certificate.GetCertHashString();
            Phone = NewPhone();
        }

        /// <summary>A phone started from its launcher; with a data folder it is the same phone started again.</summary>
        protected Device NewPhone(string dataDir = null)
        {
            var phone = new Device(typeof(Resource).Assembly, dataDir ?? Directory.CreateTempSubdirectory("obtebex").FullName);
            phone.Start();
            _phones.Add(phone);
            return phone;
        }

        /// <summary>Runs the action while the server can't be reached: the proxy names a closed loopback port.</summary>
        protected void Offline(Action action)
        {
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
            try
            {
                action();
            }
            finally
            {
                WebRequest.DefaultWebProxy = new WebProxy(Server.Url);
            }
        }

        /// <summary>Whether the path was posted to the server without TLS.</summary>
        protected bool InCleartext(string tool) => Server.State.Posts.Contains(new Post("/tools/csv/" + tool + ".php", false));

        /// <summary>Creates an account from the log-in screen, which then opens the main screen.</summary>
        protected static Device SignUp(Device phone, string name)
        {
            phone.Run("tap btnCreate");
            phone.Run("type txtUsername " + name);
            phone.Run("type txtEmail " + name + "@example.com");
            phone.Run("type txtPassword secret");
            phone.Run("tap btnOK");
            return phone;
        }

        public void Dispose()
        {
            foreach (var phone in _phones)
                phone.Dispose();
            Server.Dispose();
            CultureInfo.CurrentCulture = _culture;
        }
    }
}
