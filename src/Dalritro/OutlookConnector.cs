/*
 * Finds an Outlook mail item described by a request string and saves either the whole message as
 * HTML or one of its attachments under the common application data folder, returning the saved
 * path or an empty string. The request holds a folder path ending in a subject, optionally
 * followed by " : " and an attachment name, then the separator, then a received time. saveEmail
 * logs on to MAPI, picks a root folder, walks the path's subfolders, searches by subject and
 * accepts the first item whose received time equals the request time or lies exactly one hour
 * either side.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Collections.Generic;


namespace Dalritro
{
public class OutlookConnector
	{
		
		
		public OutlookConnector()
		{
		}
		/// <summary>
		/// Returns "" when logon or root folder lookup fails. A COMException during the walk or
		/// search also gives "", and other per-item failures are skipped.
		/// </summary>
		public string saveEmail(string _details)
		{
			Application objApp = null;
			NameSpace olNamespace = null;
			MAPIFolder oFolder = null;
			string strRetPath = "";
			string strSplitSaveBy = "---GALDEVEL---";
			string strAttachment = "";
			
			try
			{
                objApp = new Application();
                olNamespace = objApp.GetNamespace("MAPI");
                // Logon with no profile, no dialog and no new session uses the profile Outlook
                // already has.
                olNamespace.Logon(null, null, false, false);
				
			}
			catch
			{
				return "";
			}
			object result = null;
			Items Folderitems = null;
			string strRequestDate = null;
			
			
			string strFolder = "";
			if (_details.ToLower().Contains("/archives"))
			{
				try
				{
					// If the public Archives folder cannot be reached, the first top-level folder
					// of the active explorer's session is used instead.
					oFolder = olNamespace.GetDefaultFolder(OlDefaultFolders.olPublicFoldersAllPublicFolders).Folders["Archives"];
				}
				catch
				{
					try
					{
						Explorer expName = objApp.ActiveExplorer();
						oFolder = expName.Session.Folders.GetFirst();
					}
					catch
					{
						return "";
					}
				}
				
			}
			else
			{
				try
				{
					oFolder = olNamespace.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
				}
				catch
				{
					return "";
				}
				
			}
			
			// The request holds the folder path and subject before "---GALDEVEL---" and the received
			// time after it; without the separator this Substring throws.
			string strSubject = _details.Substring(0, _details.IndexOf(strSplitSaveBy));
			try
			{
				strSubject = strSubject.Substring(strSubject.LastIndexOf("/") + 1);
			}
			catch
			{
			}
			
			// The fixed HTML path is overwritten on every save; the result stays empty until a
			// message or attachment is saved.
			string strSaveAs = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Dalritro\GALDEVEL\emailmessage.html";
			strRetPath = "";
			try
			{
				// An archives request walks the path after its Archives segment, any other the path
				// after Inbox.
				strFolder = _details.ToLower().Contains("/archives") ? _details.Substring(_details.ToLower().IndexOf("/archives") + 10) : _details.Substring((_details.IndexOf("/Inbox/") + 7));
			}
			catch
			{
				strFolder = _details;
			}
			try
			{
				// Keeps the path up to and including the slash before "?", so "Clients/2020/?x"
				// becomes "Clients/2020/". Without "/?" IndexOf gives -1, the result is empty and
				// the walk below stays at the root folder.
				strFolder = strFolder.Substring(0, (strFolder.IndexOf("/?") + 1));
			}
			catch
			{
				strFolder = "InBox";
			}
			try
			{
				// Each segment ending in "/" names a child of the current folder, so
				// "Clients/2020/" descends Clients, then 2020. A leading "/" gives pos 0 and stops
				// the walk.
				int pos = strFolder.IndexOf("/");
				
				while ((pos > 0))
				{
					
					oFolder = oFolder.Folders[strFolder.Substring(0, pos)];
					strFolder = strFolder.Remove(0, pos + 1);
					pos = strFolder.IndexOf("/");
				}
				
				Folderitems = oFolder.Items;
				// Forward and reply prefixes are removed before the subject is used in the search
				// filter.
				strSubject = strSubject.Replace("Fw: ", "");
				strSubject = strSubject.Replace("FW: ", "");
				strSubject = strSubject.Replace("Fwd: ", "");
				strSubject = strSubject.Replace("FWD: ", "");
				strSubject = strSubject.Replace("Re: ", "");
				strSubject = strSubject.Replace("RE: ", "");
				
				
				strAttachment = _details.Substring(0,_details.IndexOf(strSplitSaveBy));
			try
			{
				// The attachment name is the text after the last " : " in the part of the request
				// before the separator.
				strAttachment = strAttachment.Substring(strAttachment.LastIndexOf(" : ") + 3);
			}
			catch
			{
			}
			// A name containing "pi:" counts as no attachment, so the whole message is saved
			// instead.
			if(strAttachment.ToLower().Contains("pi:"))
			{
				strAttachment = "";
			}
				try
				{
					// Drops the " : attachment" tail from the subject. With no " :" Remove throws
					// and the subject is kept unchanged.
					strSubject = strSubject.Remove(strSubject.LastIndexOf(" :"));
				}
				catch
				{
				}
				
				// Single quotes are doubled so the subject can sit inside the quoted filter value.
				string strSearch = "[Subject] = '" + strSubject.Replace("'", "''") + "'";
				result = Folderitems.Find(strSearch);
				
				if ((result != null))
				{
					while ((result != null))
					{
						MailItem tItem = result as MailItem;
						
						string strPlus1 = "";
						string strMinus1 = "";
						string strEmaildate = "";
						try
						{
							strEmaildate = Convert.ToString(tItem.ReceivedTime);
							// The times are compared as formatted strings, so a 10:00:00 request
							// matches items received at exactly 09:00:00, 10:00:00 or 11:00:00.
							DateTime dRequest = Convert.ToDateTime(_details.Substring((_details.IndexOf(strSplitSaveBy) + strSplitSaveBy.Length)));
							strRequestDate = Convert.ToString(dRequest);
							strMinus1 = Convert.ToString(dRequest.Subtract(TimeSpan.FromHours(1)));
							strPlus1 = Convert.ToString(dRequest.AddHours(1));
							

	
							if (tItem != null)
							{
								if ((strEmaildate == strRequestDate | strEmaildate == strMinus1 | strEmaildate == strPlus1))
								{
									if(!String.IsNullOrEmpty(strAttachment))
									{
										Attachments attachments = tItem.Attachments;
										// Outlook collections start at 1. File names are compared
										// without regard to case.
										for (int i = 1; i <= attachments.Count; i++) 
										{
											try {
												Attachment att = attachments[i];
												if (strAttachment.ToLower() == att.FileName.ToLower())
												{
													strSaveAs = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Dalritro\GALDEVEL\" + att.FileName;
													
													att.SaveAsFile(strSaveAs);
													strRetPath = strSaveAs;
												}
											} catch {
											}
									
										}
									}
									else
									{
										tItem.SaveAs(strSaveAs, OlSaveAsType.olHTML);
										strSubject = tItem.Subject;
										strFolder = Convert.ToString(tItem.ReceivedTime);
										strRetPath = strSaveAs;
										break;
									}
									// The first item with a matching time ends the search, even
									// when none of its attachments matched.
									break;
								}
							}
						}
						catch (System.Exception)
						{
						}
						result = Folderitems.FindNext();
					}
				}
				else
				{
					// Runs only when Find returns nothing. Every item is scanned and compared with
					// the subject taken straight from the request, with no prefix or attachment
					// stripping.
					foreach (var item in oFolder.Items)
							{
						try
						{
							MailItem tItem = (MailItem) item;
							
							strSubject = _details.Substring(0, _details.IndexOf(strSplitSaveBy));
							try
							{
								strSubject = strSubject.Substring(strSubject.LastIndexOf("/") + 1);
							}
							catch
							{
							}
							string strPlus1 = "";
							string strMinus1 = "";
							string strEmaildate = "";
							
							if (tItem.Subject == strSubject)
							{
								strEmaildate = Convert.ToString(tItem.ReceivedTime);
								DateTime dRequest = Convert.ToDateTime(_details.Substring(_details.IndexOf(strSplitSaveBy) + strSplitSaveBy.Length));
								strRequestDate = Convert.ToString(dRequest);
								strMinus1 = Convert.ToString(dRequest.Subtract(TimeSpan.FromHours(1)));
								strPlus1 = Convert.ToString(dRequest.AddHours(1));
								

								
								if (tItem != null)
								{
									if ((strEmaildate == strRequestDate | strEmaildate == strMinus1 | strEmaildate == strPlus1))
									{
										tItem.SaveAs(strSaveAs, OlSaveAsType.olHTML);
										strSubject = tItem.Subject;
										strFolder = Convert.ToString(tItem.ReceivedTime);
										strRetPath = strSaveAs;
										break;
									}
								}
							}
							
							
						}
						catch
						{
						}
						
					}
				}
				
			}
			catch (COMException)
			{
				strRetPath = "";
			}
			finally
			{
				olNamespace = null;
				objApp = null;
				result = null;
				oFolder = null;
			}
			return strRetPath;
		}
	}

}
