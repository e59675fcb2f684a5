// Test helpers: each test gets a RacingServer stand-in started in-process on a free loopback port, the app's
// server calls pointed at it by the proxy setting, and phones (the Android stand-in's Device) with fresh data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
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
        protected readonly Device Phone;

        protected PhoneTest()
        {
            WebRequest.DefaultWebProxy = new WebProxy(Server.Url);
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
        }
    }
}
