/*
 * Runs one library job chosen by the first argument and prints what it returns. encrypt and
 * decrypt take a file path, search wraps its phrase and optional title in the details markup that
 * searchSharepoint reads, download and email pass their argument straight through, and select
 * prints each returned row inside an item element. Each case's when guard checks the argument
 * count, so an unknown verb or a wrong count falls through to the usage text on stderr and exit
 * code 2.
 */
using System;
using Dalritro;

namespace Dalritro.Example
{
	/// <summary>
	/// Calls one of the library's jobs and prints what it returns.
	/// </summary>
	static class Program
	{
		static int Main(string[] args)
		{
			switch (args.Length > 0 ? args[0] : "")
			{
				case "encrypt" when args.Length == 2:
					Console.WriteLine(new Encryption().encrypt(args[1], true));
					return 0;
				case "decrypt" when args.Length == 2:
					Console.WriteLine(new Encryption().decrypt(args[1], true));
					return 0;
				case "search" when args.Length == 3 || args.Length == 4:
					// For example, "search URI budget plan" gives
					// <phrase>budget</phrase><title>plan</title>, and without a TITLE the title
					// element is left empty.
					string details = "<phrase>" + args[2] + "</phrase><title>" + (args.Length == 4 ? args[3] : "") + "</title>";
					Console.WriteLine(new Sharepoint().searchSharepoint("", "", args[1], details));
					return 0;
				case "download" when args.Length == 2:
					Console.WriteLine(new Sharepoint().getSharePointFile(args[1], "", ""));
					return 0;
				case "email" when args.Length == 2:
					Console.WriteLine(new OutlookConnector().saveEmail(args[1]));
					return 0;
				case "select" when args.Length == 4:
					foreach (string item in new OLEDB().select(args[1], args[2], int.Parse(args[3])))
					{
						Console.WriteLine("<item>" + item + "</item>");
					}
					return 0;
			}
			Console.Error.WriteLine("usage: Dalritro.Example encrypt FILE | decrypt FILE | search URI PHRASE [TITLE]" +
				" | download URL | email DETAILS | select CONNECTION SQL COUNT");
			return 2;
		}
	}
}
