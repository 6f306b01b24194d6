/*
 * Shows a fixed-size dialog of five text boxes for an Exchange account and its OWA server, and
 * fills them at construction from the decrypted client.xml under the common application data
 * folder. Save passes each box to updateConfiguration. That method decrypts the file again, makes
 * sure the element exists, swaps in the new text, writes the plain XML and encrypts it in place.
 * Each read and write creates and disposes its own Encryption and Common objects, so the only
 * state shared between calls is the file itself.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using Dalritro;

namespace GALDEVELHostClient
{
	/// <summary>
	/// Mail settings dialog. It shares the encrypted client.xml with the registration dialog and
	/// keeps its values in elements prefixed "ex".
	/// </summary>
	public class exchangeF : Form
	{
		private Panel panel1;
		private TextBox passwordText;
		private Label label3;
		private TextBox userText;
		private Label label2;
		private TextBox emailText;
		private Label label1;
        private TextBox domainText;
		private Label label4;
		private Label label5;
        private TextBox owaServerText;
        private Button saveButton;
        private Button cancelButton;
        private Container components;
        
        public exchangeF()
		{
            // On failure, the partly built form is disposed and the exception propagates to the
            // caller.
            bool constructed = false;
            try
            {
                InitializeComponent();

                // Both helpers live only for the constructor and are disposed below once the
                // fields are filled.
                Encryption encryption = new Encryption();
                Common common = new Common();
                
                String xml = String.Empty;

                // Missing or undecryptable settings leave all five fields empty.
                try
                {
                    xml = encryption.decrypt(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Dalritro\\GALDEVEL" +
                        "\\client.xml", true);
                }
                catch (Exception)
                {
                    xml = "";
                }

                // These tag names must match the ones written by saveButton_Click, or saved values
                // will not reload into the boxes.
                emailText.Text = common.getElementByTagName(xml, "exemail", "", "");
                passwordText.Text = common.getElementByTagName(xml, "expassword", "", "");
                userText.Text = common.getElementByTagName(xml, "exuser", "", "");
                domainText.Text = common.getElementByTagName(xml, "exdomain", "", "");
                owaServerText.Text = common.getElementByTagName(xml, "exserver", "", "");
                
                // Common is disposed only if it implements IDisposable, while Encryption is
                // disposed directly.
                if (common is IDisposable)
                {
                    ((IDisposable)common).Dispose();
                }

                encryption.Dispose();

                constructed = true;
            }
            finally
            {
                // Calls the base Dispose directly, which skips this class's override and therefore
                // disposeComponents.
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
		/// <summary>
		/// Builds the layout. The email, password and username boxes sit inside panel1, and the
		/// domain and OWA boxes sit on the form itself. The password box masks input with '*'. Save
		/// is wired to saveButton_Click, and Cancel carries DialogResult.Cancel, so a modal dialog
		/// closes without saving.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(exchangeF));
            panel1 = new System.Windows.Forms.Panel();
            passwordText = new System.Windows.Forms.TextBox();
            label3 = new System.Windows.Forms.Label();
            userText = new System.Windows.Forms.TextBox();
            label2 = new System.Windows.Forms.Label();
            emailText = new System.Windows.Forms.TextBox();
            label1 = new System.Windows.Forms.Label();
            domainText = new System.Windows.Forms.TextBox();
            label4 = new System.Windows.Forms.Label();
            label5 = new System.Windows.Forms.Label();
            owaServerText = new System.Windows.Forms.TextBox();
            saveButton = new System.Windows.Forms.Button();
            cancelButton = new System.Windows.Forms.Button();
            panel1.SuspendLayout();
            SuspendLayout();
            panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            panel1.Controls.Add(passwordText);
            panel1.Controls.Add(label3);
            panel1.Controls.Add(userText);
            panel1.Controls.Add(label2);
            panel1.Controls.Add(emailText);
            panel1.Controls.Add(label1);
            panel1.Location = new System.Drawing.Point(12, 12);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(454, 100);
            panel1.TabIndex = 6;
            passwordText.Location = new System.Drawing.Point(15, 69);
            passwordText.Name = "passwordText";
            passwordText.PasswordChar = '*';
            passwordText.Size = new System.Drawing.Size(197, 20);
            passwordText.TabIndex = 9;
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(12, 53);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(53, 13);
            label3.TabIndex = 10;
            label3.Text = "Password";
            userText.Location = new System.Drawing.Point(233, 69);
            userText.Name = "userText";
            userText.Size = new System.Drawing.Size(197, 20);
            userText.TabIndex = 10;
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(230, 53);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(55, 13);
            label2.TabIndex = 8;
            label2.Text = "Username";
            emailText.Location = new System.Drawing.Point(15, 24);
            emailText.Name = "emailText";
            emailText.Size = new System.Drawing.Size(415, 20);
            emailText.TabIndex = 7;
            emailText.TextChanged += new System.EventHandler(emailText_TextChanged);
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 8);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(73, 13);
            label1.TabIndex = 6;
            label1.Text = "Email Address";
            domainText.Location = new System.Drawing.Point(29, 137);
            domainText.Name = "domainText";
            domainText.Size = new System.Drawing.Size(197, 20);
            domainText.TabIndex = 11;
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(26, 121);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(43, 13);
            label4.TabIndex = 10;
            label4.Text = "Domain";
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(26, 164);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(177, 13);
            label5.TabIndex = 12;
            label5.Text = "Outlook Web Access (OWA) Server";
            owaServerText.Location = new System.Drawing.Point(29, 180);
            owaServerText.Name = "owaServerText";
            owaServerText.Size = new System.Drawing.Size(415, 20);
            owaServerText.TabIndex = 12;
            saveButton.Location = new System.Drawing.Point(391, 219);
            saveButton.Name = "saveButton";
            saveButton.Size = new System.Drawing.Size(75, 23);
            saveButton.TabIndex = 13;
            saveButton.Text = "Save";
            saveButton.UseVisualStyleBackColor = true;
            saveButton.Click += new System.EventHandler(saveButton_Click);
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Location = new System.Drawing.Point(310, 219);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(75, 23);
            cancelButton.TabIndex = 15;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(478, 250);
            Controls.Add(cancelButton);
            Controls.Add(saveButton);
            Controls.Add(owaServerText);
            Controls.Add(label5);
            Controls.Add(domainText);
            Controls.Add(label4);
            Controls.Add(panel1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            Name = "exchangeF";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Search Your Desktop Exchange Setup";
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
		}
        /// <summary>
        /// Same read, modify and encrypt cycle as the registration dialog. Both copies write the
        /// same file, so keep them in step.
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

            // Only the bare opening tag, such as <exdomain>, is matched. A tag written with
            // attributes counts as missing, and a second element would then be inserted.
            if (!xml.Contains("<" + _node + ">"))
            {
                int i = xml.IndexOf("<searchyourdesktop>");
                // An index of 0 or -1 both rebuild the default document, to which the node is
                // then added when it is not one of the defaults.
                if (i > 0)
                {
                    // 19 is the length of "<searchyourdesktop>", so the new element follows the
                    // opening tag.
                    xml = xml.Insert(i + 19, "\r\n\t\t<" + _node + "></" + _node + ">");
                }
                else
                {
                    // The default document holds pin, password, client and server, so none of the
                    // five ex names match and each one is added by the insert below. Any earlier
                    // content of xml is discarded on this path.
                    xml = "<?xml version=\"1.0\"?>" + "\r\n" +
                    "<Dalritro>\r\n" +
                        "\t<searchyourdesktop>\r\n" +
                            "\t\t<pin></pin>\r\n" +
                            "\t\t<password></password>\r\n" +
                            "\t\t<client>" + Environment.MachineName + "</client>\r\n" +
                            "\t\t<server></server>\r\n" +
                        "\t</searchyourdesktop>\r\n" +
                    "</Dalritro>";
                    if (!xml.Contains("<" + _node + ">"))
                    {
                        xml = xml.Insert(xml.IndexOf("<searchyourdesktop>") + 19, "\r\n\t\t<" + _node + "></" + _node + ">");
                    }
                }
            }

            // Worked case: if the file holds <exuser>old</exuser> and _value is new, s is old and
            // the Replace below yields <exuser>new</exuser>. A freshly inserted element gives an
            // empty s, which matches <exuser></exuser>.
            String s = common.getElementByTagName(xml, _node, "", "");
            // Every exact match of the old element is replaced. Without a match, the file is saved
            // unchanged.
            xml = xml.Replace( "<" + _node + ">" + s + "</" + _node + ">","<" + _node + ">" + _value + "</" + _node + ">");

            // The plain XML is saved before encrypt is called with only the path.
            common.saveTextFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Dalritro\\GALDEVEL" +
                "\\client.xml", xml);
            // Must follow saveTextFile, because encrypt is given only the path and works on the
            // file as it was just written.
            encryption.encrypt(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Dalritro\\GALDEVEL" +
                "\\client.xml", true);

            if (common is IDisposable)
            {
                ((IDisposable)common).Dispose();
            }

            encryption.Dispose();
        }

        /// <summary>
        /// Runs five full decrypt and encrypt cycles, one per field. Each rereads the file, so
        /// earlier writes survive. If one throws, later fields are not saved and the dialog stays
        /// open.
        /// </summary>
        void saveButton_Click(object sender, EventArgs e)
        {
            updateConfiguration("exemail", emailText.Text);
            updateConfiguration("expassword", passwordText.Text);
            updateConfiguration("exuser", userText.Text);
            updateConfiguration("exdomain", domainText.Text);
            updateConfiguration("exserver", owaServerText.Text);
            Close();
        }

        /// <summary>
        /// Empty handler that stays wired to emailText.TextChanged in InitializeComponent, so
        /// removing it means removing that wiring too.
        /// </summary>
        void emailText_TextChanged(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// The base form is released in the finally block even if disposing the components throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool isDisposing)
		{
			
			// On the false path only the base form is released, and components is not touched.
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
