using System;
using System.Windows.Forms;

namespace GALDEVELHostClient
{
	static class Program
	{
		/// <summary>
		/// Opens the registration dialog, or the Exchange setup dialog when the first argument is
		/// "exchange".
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Form dialog = (args.Length > 0 && args[0] == "exchange") ? (Form)new exchangeF() : new registrationF();
			dialog.ShowDialog();
		}
	}
}
