/*
 * A Windows Forms dialog that loads encrypted client settings (server address, password, PIN,
 * registration number) from client.xml under the common application data folder and lets the user
 * edit them. Save and Register both pass through updateConfiguration, which decrypts the file,
 * makes sure the node exists, replaces its value, saves the plain text and encrypts it again.
 * Register then posts the machine name, PIN and password as an XML command to the server address
 * and closes the dialog whatever the reply. Buy Now appears only when no registration number is
 * stored and opens a web address.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Windows.Forms;
using Dalritro;

namespace GALDEVELHostClient
{
	public class registrationF : Form
	{
		private Panel panel1;
		private Label label1;
		private TextBox passwordText;
		private Label label2;
		private TextBox pinText;
        
        private TextBox regPcText;
        private Label label3;
        
        private Label label4;
        private TextBox galdevelServerText;
        private Button saveButton;
        private Button closeButton;
        private Button registerButton;
        private TextBox registrationText;
        private Label label5;
        private Button buyNowButton;
        private Container components;
        
        public registrationF()
		{
            // Stays false if any step throws, so the finally block disposes the partly built form
            // instead of leaving it half set up.
            bool constructed = false;
            try
            {
                InitializeComponent();

                Encryption encryption = new Encryption();
                Common common = new Common();

                string xml = String.Empty;

                try
                {
                    // Any failure to read or decrypt leaves xml empty, so every field below gets
                    // its fallback value.
                    xml = encryption.decrypt(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Dalritro\\GALDEVEL" +
                        "\\client.xml", true);
                }
                catch (Exception)
                {
                    xml = "";
                }

                galdevelServerText.Text = common.getElementByTagName(xml, "server", "", "");
                // An empty server node falls back to the same address that InitializeComponent
                // sets as the default.
                if (galdevelServerText.Text == "")
                {
                    galdevelServerText.Text = "https://service.example/sydservice/GALDEVELServer.exe";
                }

                passwordText.Text = common.getElementByTagName(xml, "password", "", "");
                pinText.Text = common.getElementByTagName(xml, "pin", "", "");
                
                regPcText.Text = Environment.MachineName;
                registrationText.Text = common.getElementByTagName(xml, "regnumber", "", "");

                // Buy Now starts hidden in InitializeComponent and is shown only while no
                // registration number is stored.
                if (registrationText.Text == "")
                {
                    buyNowButton.Visible = true;
                }
                
                if (common is IDisposable)
                {
                    ((IDisposable)common).Dispose();
                }

                encryption.Dispose();

                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
		}
        void disposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(registrationF));
            panel1 = new System.Windows.Forms.Panel();
            regPcText = new System.Windows.Forms.TextBox();
            label3 = new System.Windows.Forms.Label();
            passwordText = new System.Windows.Forms.TextBox();
            label2 = new System.Windows.Forms.Label();
            pinText = new System.Windows.Forms.TextBox();
            label1 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            galdevelServerText = new System.Windows.Forms.TextBox();
            saveButton = new System.Windows.Forms.Button();
            closeButton = new System.Windows.Forms.Button();
            registerButton = new System.Windows.Forms.Button();
            registrationText = new System.Windows.Forms.TextBox();
            label5 = new System.Windows.Forms.Label();
            buyNowButton = new System.Windows.Forms.Button();
            panel1.SuspendLayout();
            SuspendLayout();
            panel1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
|System.Windows.Forms.AnchorStyles.Right);
            panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            panel1.Controls.Add(regPcText);
            panel1.Controls.Add(label3);
            panel1.Controls.Add(passwordText);
            panel1.Controls.Add(label2);
            panel1.Controls.Add(pinText);
            panel1.Controls.Add(label1);
            panel1.Location = new System.Drawing.Point(12, 12);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(374, 100);
            panel1.TabIndex = 0;
            regPcText.Location = new System.Drawing.Point(7, 66);
            regPcText.Name = "regPcText";
            regPcText.ReadOnly = true;
            regPcText.Size = new System.Drawing.Size(340, 20);
            regPcText.TabIndex = 5;
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(3, 49);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(75, 13);
            label3.TabIndex = 4;
            label3.Text = "Registered PC";
            passwordText.Location = new System.Drawing.Point(136, 21);
            passwordText.Name = "passwordText";
            passwordText.PasswordChar = '*';
            passwordText.Size = new System.Drawing.Size(211, 20);
            passwordText.TabIndex = 3;
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(133, 4);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(53, 13);
            label2.TabIndex = 2;
            label2.Text = "Password";
            pinText.Location = new System.Drawing.Point(7, 21);
            pinText.MaxLength = 4;
            pinText.Name = "pinText";
            pinText.Size = new System.Drawing.Size(100, 20);
            pinText.TabIndex = 1;
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(4, 4);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(65, 13);
            label1.TabIndex = 0;
            label1.Text = "PIN Number";
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(18, 126);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(143, 13);
            label4.TabIndex = 1;
            label4.Text = "Search Your Desktop Server";
            galdevelServerText.Location = new System.Drawing.Point(20, 142);
            galdevelServerText.Name = "galdevelServerText";
            galdevelServerText.Size = new System.Drawing.Size(341, 20);
            galdevelServerText.TabIndex = 2;
            galdevelServerText.Text = "https://service.example/sydservice/GALDEVELServer.exe";
            saveButton.Location = new System.Drawing.Point(300, 214);
            saveButton.Name = "saveButton";
            saveButton.Size = new System.Drawing.Size(75, 23);
            saveButton.TabIndex = 3;
            saveButton.Text = "Save";
            saveButton.UseVisualStyleBackColor = true;
            saveButton.Click += new System.EventHandler(saveButton_Click);
            closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            closeButton.Location = new System.Drawing.Point(219, 214);
            closeButton.Name = "closeButton";
            closeButton.Size = new System.Drawing.Size(75, 23);
            closeButton.TabIndex = 4;
            closeButton.Text = "Close";
            closeButton.UseVisualStyleBackColor = true;
            registerButton.Location = new System.Drawing.Point(12, 214);
            registerButton.Name = "registerButton";
            registerButton.Size = new System.Drawing.Size(75, 23);
            registerButton.TabIndex = 5;
            registerButton.Text = "Register";
            registerButton.UseVisualStyleBackColor = true;
            registerButton.Click += new System.EventHandler(registerButton_Click);
            registrationText.Location = new System.Drawing.Point(20, 181);
            registrationText.Name = "registrationText";
            registrationText.Size = new System.Drawing.Size(341, 20);
            registrationText.TabIndex = 7;
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(18, 165);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(103, 13);
            label5.TabIndex = 6;
            label5.Text = "Registration Number";
            buyNowButton.Location = new System.Drawing.Point(93, 214);
            buyNowButton.Name = "buyNowButton";
            buyNowButton.Size = new System.Drawing.Size(75, 23);
            buyNowButton.TabIndex = 8;
            buyNowButton.Text = "Buy Now";
            buyNowButton.UseVisualStyleBackColor = true;
            buyNowButton.Visible = false;
            buyNowButton.Click += new System.EventHandler(buyNowButton_Click);
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(398, 244);
            Controls.Add(buyNowButton);
            Controls.Add(registrationText);
            Controls.Add(label5);
            Controls.Add(registerButton);
            Controls.Add(closeButton);
            Controls.Add(saveButton);
            Controls.Add(galdevelServerText);
            Controls.Add(label4);
            Controls.Add(panel1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            Name = "registrationF";
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Search Your Desktop Configuration";
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
		}
        /// <summary>
        /// Save also records the machine name as the client node, then runs the full registration
        /// path, so it also posts to the server and closes the dialog.
        /// </summary>
        void saveButton_Click(object sender, EventArgs e)
        {
            updateConfiguration("client",Environment.MachineName);
            updateConfiguration("password",passwordText.Text);
            updateConfiguration("pin",pinText.Text);
            updateConfiguration("server",galdevelServerText.Text);
            registerButton_Click(new Button(),new EventArgs());
        }
        /// <summary>
        /// Each call is a full decrypt, edit, save and encrypt round trip on client.xml, so saving
        /// four fields reads and writes the file four times.
        /// </summary>
        void updateConfiguration(string _node, string _value)
        {
            string xml = null;
            Common common = new Common();
            
            Encryption encryption = new Encryption();
            
            xml = String.Empty;

            try
            {
                xml = encryption.decrypt(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Dalritro\\GALDEVEL" +
                    "\\client.xml", true);
            }
            catch (Exception)
            {
                xml = "";
            }

            if (!xml.Contains("<"+_node+">"))
            {
                // The value 19 below is the length of "<searchyourdesktop>", so the empty node
                // goes right after that opening tag; with i = 40 it is inserted at 59.
                int i = xml.IndexOf("<searchyourdesktop>");
                // An index of 0 or -1 both fall through to building a new default document, to
                // which the node is then added when it is not one of the defaults.
                if (i>0)
                {
                    xml = xml.Insert(i + 19, "\r\n\t\t<"+_node+"></"+_node+">");
                }
                else
                {
                    // Any existing text is discarded here; the default document carries pin,
                    // password, client (set to the machine name) and server.
                    xml = "<?xml version=\"1.0\"?>" + "\r\n" +
                    "<Dalritro>\r\n" +
                        "\t<searchyourdesktop>\r\n" +
                            "\t\t<pin></pin>\r\n" +
                            "\t\t<password></password>\r\n" +
                            "\t\t<client>"+Environment.MachineName+"</client>\r\n" +
                            "\t\t<server></server>\r\n" +
                        "\t</searchyourdesktop>\r\n" +
                    "</Dalritro>";
                    // Nodes outside the defaults, such as regnumber, are added just after the
                    // opening searchyourdesktop tag.
                    if (!xml.Contains("<"+_node+">"))
                    {
                        xml = xml.Insert(xml.IndexOf("<searchyourdesktop>") + 19, "\r\n\t\t<"+_node+"></"+_node+">");
                    }
                }
            }
            
            string s = common.getElementByTagName(xml, _node, "", "");
            // The whole old element text is swapped for the new one; a pin going from 1234 to 5678
            // turns "<pin>1234</pin>" into "<pin>5678</pin>".
            xml = xml.Replace( "<"+_node+">" + s + "</"+_node+">", "<"+_node+">" + _value + "</"+_node+">");

            // The plain text is written before encrypt is called on the same path, so this order
            // must be kept.
            common.saveTextFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Dalritro\\GALDEVEL" +
                "\\client.xml", xml);
            encryption.encrypt(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Dalritro\\GALDEVEL" +
                "\\client.xml", true);

            if (common is IDisposable)
            {
                ((IDisposable)common).Dispose();
            }

            encryption.Dispose();
        }
        void registerButton_Click(object sender, EventArgs e)
        {
            updateConfiguration("password",passwordText.Text);
            updateConfiguration("pin",pinText.Text);
            updateConfiguration("server",galdevelServerText.Text);
            
            // With PIN 1234 the finished request reads
            // "<dalritro><command>register</command><message><client>PC</client><pin>1234</pin><password>…</password></message></dalritro>".
            string request = "<dalritro><command>register</command><message>";
            string s = "<client>" + regPcText.Text + "</client>" +
                "<pin>" + pinText.Text + "</pin>" +
                "<password>" + passwordText.Text + "</password>";
            
            request = request + s + "</message></dalritro>";

            HttpWebRequest webRequest;
            // An empty or mistyped server address ends the registration as any other failure does.
            try
            {
                webRequest = (HttpWebRequest)WebRequest.Create(galdevelServerText.Text);
            }
            catch (Exception)
            {
                Close();
                return;
            }
            
            webRequest.Method = "POST";
            webRequest.ContentType = "txt/xml";
            
            String text = "<textarea name='content'>" + request + "</textarea>";
            webRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1)";
            
            // Encoding.ASCII turns each non-ASCII character into one '?' byte, so ContentLength
            // equals the character count of text.
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(text);
            webRequest.ContentLength = bytes.Length;
            System.IO.Stream stream = null;
            // Write failures are ignored, and the response is still requested below.
            try
            {
                stream = webRequest.GetRequestStream();
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
                stream.Close();
            }
            catch (Exception)
            {
            }
            String ret = String.Empty;
            // A failed response is replaced by its exception message instead of propagating, so
            // the click handler does not throw from here.
            try
            {
                System.IO.StreamReader reader = new
                    System.IO.StreamReader( webRequest.GetResponse().GetResponseStream());
                
                ret = reader.ReadToEnd();
                
                reader.Dispose();
            }
            catch (Exception _e)
            {
                ret = _e.Message;
            }
            Close();
        }
        /// <summary>
        /// Any failure to start the browser is swallowed; the using block disposes only the Process
        /// object, not the program it started.
        /// </summary>
        void buyNowButton_Click(object sender, EventArgs e)
        {
            try
            {
                using (System.Diagnostics.Process process = new System.Diagnostics.Process())
                {
                    process.StartInfo.FileName = "http://www.vendor.example";
                    process.Start();
                }
            }
            catch (Exception)
            {
            }
        }
        [HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool isDisposing)
		{
			// The form's components are disposed first, and base.Dispose(true) still runs in
			// finally if that throws.
			if (isDisposing)
			{
                try
                {
                    disposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
			}
			else
			{
                base.Dispose(false);
				
			}
		}
	}
}
