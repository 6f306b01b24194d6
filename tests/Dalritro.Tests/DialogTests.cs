/*
 * Drives the host client's two dialogs through controls found by name and checks what saving does.
 * The settings are written encrypted to client.xml in the data folder and are read back by a
 * second, new dialog. With a server filled in, the registration dialog sends a register request to
 * it. With no server, it saves and closes. Each test deletes client.xml first, so it starts with
 * no saved settings.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using GALDEVELHostClient;
using Xunit;

namespace Dalritro.Tests
{
    public class DialogTests
    {
        static readonly string ClientXml = Path.Combine(StandIn.DataFolder, "client.xml");

        /// <summary>
        /// Controls.Find also searches nested controls. When no control has the name, the [0] index
        /// throws IndexOutOfRangeException, which fails the test.
        /// </summary>
        static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void RegistrationSaveStoresTheSettingsAndRegisters()
        {
            File.Delete(ClientXml);
            string server;
            using (StandIn galdevel = new StandIn("GALDEVELServer"))
            {
                // The listener's prefix covers every path under the port, so the path part only
                // has to survive the round trip into the saved settings.
                server = "http://127.0.0.1:" + galdevel.Port + "/sydservice/GALDEVELServer.exe";
                registrationF form = new registrationF();
                form.Show();
                Find<TextBox>(form, "pinText").Text = "1234";
                Find<TextBox>(form, "passwordText").Text = "s3cret";
                Find<TextBox>(form, "galdevelServerText").Text = server;

                Find<Button>(form, "saveButton").PerformClick();

                Assert.Contains("<command>register</command><message><client>" + Environment.MachineName +
                    "</client><pin>1234</pin><password>s3cret</password></message>", galdevel.ReadLine());
            }

            XmlDocument stored = new XmlDocument();
            stored.LoadXml(new Encryption().decrypt(ClientXml, true));
            Assert.Equal(Environment.MachineName, stored.SelectSingleNode("/Dalritro/searchyourdesktop/client").InnerText);
            // A new dialog is expected to load the saved values, and to keep the buy-now button
            // visible after the server's refusal.
            using (registrationF again = new registrationF())
            {
                again.Show();
                Assert.Equal("1234", Find<TextBox>(again, "pinText").Text);
                Assert.Equal("s3cret", Find<TextBox>(again, "passwordText").Text);
                Assert.Equal(server, Find<TextBox>(again, "galdevelServerText").Text);
                Assert.True(Find<Button>(again, "buyNowButton").Visible);
            }
        }

        [Fact]
        public void RegistrationWithoutAServerSavesAndCloses()
        {
            File.Delete(ClientXml);
            registrationF form = new registrationF();
            form.Show();
            Find<TextBox>(form, "pinText").Text = "1234";
            Find<TextBox>(form, "galdevelServerText").Text = "";

            Find<Button>(form, "saveButton").PerformClick();

            // IsDisposed shows that the dialog closed itself after saving, with no server to
            // contact.
            Assert.True(form.IsDisposed);
            Assert.Contains("<pin>1234</pin>", new Encryption().decrypt(ClientXml, true));
        }

        [Fact]
        public void ExchangeSaveOnAFreshMachineStoresAllFiveFields()
        {
            File.Delete(ClientXml);
            string[] names = { "emailText", "passwordText", "userText", "domainText", "owaServerText" };
            string[] values = { "ann@corp.example", "pa55", "ann", "CORP", "https://owa.corp.example" };
            exchangeF form = new exchangeF();
            form.Show();
            for (int i = 0; i < names.Length; i++)
            {
                Find<TextBox>(form, names[i]).Text = values[i];
            }

            Find<Button>(form, "saveButton").PerformClick();

            // This only checks that the decrypted file parses as XML. The field values are checked
            // through the fresh dialog below.
            new XmlDocument().LoadXml(new Encryption().decrypt(ClientXml, true));

            using (exchangeF again = new exchangeF())
            {
                for (int i = 0; i < names.Length; i++)
                {
                    Assert.Equal(values[i], Find<TextBox>(again, names[i]).Text);
                }
            }
        }
    }
}
