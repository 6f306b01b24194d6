/*
 * Runs a full-text search against a SharePoint search web service and reshapes the reply into an
 * XML list of results, and separately downloads one file from a URL into a shared application-data
 * folder. searchSharepoint reads phrase and title from an XML fragment through Common and expands
 * the phrase into variants through WordMangle. It then builds a QueryPacket, sends it with
 * QueryService.Query, and walks the Document and Property elements of the reply to emit SYSTEM.*
 * tags. Results whose URL repeats are dropped. getSharePointFile shares no state with the search
 * and returns "" when it fails instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Security.Cryptography;
using Microsoft.Win32;
using Dalritro;
using Dalritro.MOSS;

namespace Dalritro
{
	/// <summary>
	/// This is a class for obtaining the Sharepoint Results for a certain user.<br/>
	/// This class contains the following methods that are of interest to the calling method:<br/>
	/// </summary>
	public class Sharepoint
	{
		/// <summary>
		/// Returns "" when _uri is empty, when the service URL or credentials cannot be set, or
		/// when no result remains; otherwise returns a sharepointresults element with one result
		/// element per distinct item URL.
		/// </summary>
		public string searchSharepoint(String _user, String _password, 
			String _uri, String _details)
		{
			Common _common = new Common();
			WordMangle _wm = new WordMangle();

			string results = "";
			StringBuilder _sb = new StringBuilder();
			string _phrase = _common.getElementByTagName(_details, "phrase", "", "");
			string _author = _common.getElementByTagName(_details, "author", "", "");
			string _title = _common.getElementByTagName(_details, "title", "", "");
			string _domain = "";

			// An empty user name falls back to the process's default network credentials; any
			// failure there is ignored and the empty values stay.
			if (_user == "")
			{
				try
				{
					_user = System.Net.CredentialCache.DefaultNetworkCredentials.UserName;
					_password = System.Net.CredentialCache.DefaultNetworkCredentials.Password;
					_domain = System.Net.CredentialCache.DefaultNetworkCredentials.Domain;
				}
				catch
				{
				}
			}

			// A backslash-qualified name is split so the part before it becomes the domain, e.g.
			// "dom\name" gives domain "dom" and user "name"; a leading backslash (index 0) is not
			// split.
			int _slashIndex = _user.IndexOf("\\");
			if (_slashIndex > 0)
			{
				_domain = _user.Substring(0, _slashIndex);
				_user = _user.Remove(0, _slashIndex + 1);
			}
			Dalritro.MOSS.QueryService _ms;
			string _query = "";
			_ms = new Dalritro.MOSS.QueryService();
			if (_uri != "")
			{
				// A base site URL is extended to the search endpoint; a URL that already contains
				// _vti_bin, in any case, is used as given.
				if (!_uri.ToLower().Contains("_vti_bin"))
				{
					_uri += "/_vti_bin/search.asmx";
				}
				try
				{
					_ms.Url = _uri;
					_ms.Credentials = new NetworkCredential(_user, _password, _domain);

				}
				catch
				{
					return "";
				}

				if (_title != "")
				{
					// Single quotes are doubled so the title stays inside the SQL string literal,
					// and the trailing AND joins it to the phrase clauses appended after it.
					_title = "CONTAINS (title, '" + _title.Replace("'", "''") + "') AND ";
				}

				string _phraseExactMatch = ""; // we'll disable this in this version
				if (_phraseExactMatch != "")
				{
					_phraseExactMatch = "CONTAINS (title, '" + _phraseExactMatch + "') AND ";
				}
				// Each variant becomes a quoted FREETEXT over the default properties, joined by OR
				// with nothing after the last, e.g. variants a and b give
				// FREETEXT(DEFAULTPROPERTIES,'"a"') OR FREETEXT(DEFAULTPROPERTIES,'"b"').
				ArrayList _variants = _wm.mangle(_phrase);
				_phrase = "";
				for (int _phi = 0; _phi < _variants.Count; _phi++)
				{
					try
					{
						if (_phi != _variants.Count - 1)
						{
							_phrase = _phrase + "FREETEXT(DEFAULTPROPERTIES,'\"" + _variants[_phi].ToString().Replace("'", "''") + "\"') OR ";
						}
						else
						{
							_phrase = _phrase + "FREETEXT(DEFAULTPROPERTIES,'\"" + _variants[_phi].ToString().Replace("'", "''") + "\"')";
						}
					}
					catch
					{
					}
				}
				// The packet asks for at most 100 rows from row 1, in document format, and lets
				// the server trim duplicates and ignore noise-only queries.
				_query = "<QueryPacket xmlns='urn:Microsoft.Search.Query'><Query>\n";
				_query += "<SupportedFormats>\n";
				_query += "<Format>urn:Microsoft.Search.Response.Document.Document</Format>\n";
				_query += "</SupportedFormats>\n";
				_query += "<Range><StartAt>1</StartAt>";
				_query += "<Count>" + 100 /* maximum number of rows to return */ + "</Count></Range><Context>\n<QueryText language='en-US' type='MSSQLFT'>";
				_query += "SELECT Title,Path,Description,Write,Rank, Size  FROM Scope() WHERE ";
				if (_title != "")
				{
					_query += _title;
				}
				if (_phraseExactMatch != "")
				{
					_query += _phraseExactMatch;
				}
				_query += _phrase;
				_query += "</QueryText>\n";
				_query += "\n<TrimDuplicates>true</TrimDuplicates>";
				_query += "\n<IgnoreAllNoiseQuery>true</IgnoreAllNoiseQuery>";
				_query += "\n<ImplicitAndBehavior>true</ImplicitAndBehavior>";
				_query += "\n<IncludeRelevanceResults>true</IncludeRelevanceResults>";
				_query += "\n</Context></Query>\n</QueryPacket>";
				String _qResponse = "";

				
				try
				{
					// A failed call leaves _qResponse empty, so no Document elements are found
					// below and the method ends up returning "".
					_qResponse = _ms.Query(_query);

				}
				catch (Exception)
				{
					results = "";
				}
				// Each Document becomes a mossResult element holding only Title, Write, Path and
				// Size, renamed to SYSTEM.* tags; other properties are skipped, and a property
				// that throws is skipped alone.
				ArrayList _documents = _common.getElementsByTagName(_qResponse, "Document", "", "");

				_sb.Append("<results>\n");
				_sb.Append("<count>" + _common.getElementByTagName(_qResponse, "TotalAvailable", "", "") + "</count>");
				for (int _ind = 0; _ind < _documents.Count; _ind++)
				{
					string _resultName = "";
					string _document = "";
					_sb.Append("<mossResult>\n");
					try
					{
						_document = _documents[_ind].ToString();
					}
					catch
					{
					}
					ArrayList _props = _common.getElementsByTagName(_document, "Property", "", "");
					for (int _ind2 = 0; _ind2 < _props.Count; _ind2++)
					{
						try
						{
							string _prop = _props[_ind2].ToString();
							_resultName = _common.getElementByTagName(_prop, "Name", "", "");
							string _tempValue = null;
							if (_resultName.ToUpper() == "TITLE")
							{
								_tempValue = _common.getElementByTagName(_prop, "Value", "", "");

								// Ampersands are replaced first so the entities added by the later
								// replacements are not escaped a second time.
								_tempValue = _tempValue.Replace("&", "&amp;");
								_tempValue = _tempValue.Replace("\"", "&quot;");
								_tempValue = _tempValue.Replace("'", "&apos;");
								_tempValue = _tempValue.Replace(">", "&gt;");
								_tempValue = _tempValue.Replace("<", "&lt;");

								_sb.Append("<SYSTEM.ITEMNAME>" + _tempValue + "</SYSTEM.ITEMNAME>\r\n");
							}
							else if (_resultName.ToUpper() == "WRITE")
							{
								_tempValue = _common.getElementByTagName(_prop, "Value", "", "");

								_tempValue = _tempValue.Replace("&", "&amp;");
								_tempValue = _tempValue.Replace("\"", "&quot;");
								_tempValue = _tempValue.Replace("'", "&apos;");
								_tempValue = _tempValue.Replace(">", "&gt;");
								_tempValue = _tempValue.Replace("<", "&lt;");

								_sb.Append("<SYSTEM.DATEMODIFIED>" + _tempValue + "</SYSTEM.DATEMODIFIED>\r\n");
							}
							else if (_resultName.ToUpper() == "PATH")
							{
								_tempValue = _common.getElementByTagName(_prop, "Value", "", "");

								_tempValue = _tempValue.Replace("&", "&amp;");
								_tempValue = _tempValue.Replace("\"", "&quot;");
								_tempValue = _tempValue.Replace("'", "&apos;");
								_tempValue = _tempValue.Replace(">", "&gt;");
								_tempValue = _tempValue.Replace("<", "&lt;");

								// Path is written twice, as the display path and as the URL that
								// the duplicate check below reads.
								_sb.Append("<SYSTEM.ITEMPATHDISPLAY>" + _tempValue + "</SYSTEM.ITEMPATHDISPLAY>\r\n");
								_sb.Append("<SYSTEM.ITEMURL>" + _tempValue + "</SYSTEM.ITEMURL>\r\n");
							}
							else if (_resultName.ToUpper() == "SIZE")
							{
								_tempValue = _common.getElementByTagName(_prop, "Value", "", "");

								_tempValue = _tempValue.Replace("&", "&amp;");
								_tempValue = _tempValue.Replace("\"", "&quot;");
								_tempValue = _tempValue.Replace("'", "&apos;");
								_tempValue = _tempValue.Replace(">", "&gt;");
								_tempValue = _tempValue.Replace("<", "&lt;");
								_sb.Append("<SYSTEM.SIZE>" + _tempValue + "</SYSTEM.SIZE>\r\n");
							}
						}
						catch
						{
						}
					}
					_sb.Append("</mossResult>\n");
				}
				// The built text is parsed again into mossResult fragments; a result is kept only
				// if its ITEMURL differs from every URL kept so far, so the first occurrence wins.
				ArrayList _mossResults = _common.getElementsByTagName(_sb.ToString(), "mossResult", "", "");
				ArrayList _resultURLs = new ArrayList(); // for removing duplicates
				for (int _ind = 0; _ind < _mossResults.Count; _ind++)
				{
					try
					{
						bool _duplicate = false;
						String _res = _common.getElementByTagName((String)_mossResults[_ind], "SYSTEM.ITEMURL", "", "");
						for (int _ind2 = 0; _ind2 < _resultURLs.Count; _ind2++)
						{
							try
							{
								if ((String)_resultURLs[_ind2] == _res)
								{

									_duplicate = true;
									break;
								}
							}
							catch
							{
							}
						}
						if (!_duplicate)
						{
							results = results + "<result>" + (String)_mossResults[_ind] + "</result>\r\n";
							_resultURLs.Add(_res);
						}
					}
					catch
					{
					}
				}
			}
			if (results != "")
			{
				results = "<sharepointresults>" + results + "</sharepointresults>";
			}
			return results;

		}
		
		/// <summary>
		/// Downloads _url into the CommonApplicationData\Dalritro\GALDEVEL folder under the last URL
		/// segment as the file name, returning the local path, or "" on empty input or any failure.
		/// </summary>
		public string getSharePointFile(String _url, String _user, String _password)
		{
			Common _common = new Common();
			string results = _url;
			if (_url != "")
			{

				// Closed in the finally block, also when the copy fails.
				WebResponse _resp = null;
				FileStream _fs = null;
				try
				{
					if (_url != "")
					{
						try
						{
							// The file name is the text after the last slash; a URL with no slash
							// is used whole, because LastIndexOf gives -1 and Substring(0) keeps
							// everything.
							results = results.Substring(results.LastIndexOf("/") + 1);
						}
						catch
						{
						}

						WebRequest _req = WebRequest.Create(_url);
						_req.Credentials = new NetworkCredential(_user, _password);
						// The timeout is in milliseconds, so the request gives up after five
						// seconds.
						_req.Timeout = 5000;

						_resp = _req.GetResponse();
						Stream _stream = _resp.GetResponseStream();

						String _downloadFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
						// The resolved target must lie inside this folder and be longer than it; a
						// name of ".." resolves outside and a URL ending in a slash resolves to
						// the folder itself, so both return "" without writing, and the finally
						// block still closes the response.
						String _downloadFolder = Path.GetFullPath(_downloadFilePath + "\\Dalritro\\GALDEVEL\\");
						
						_downloadFilePath += "\\Dalritro\\GALDEVEL\\" + results; 

						String _fullDownloadPath = Path.GetFullPath(_downloadFilePath);
						if (!_fullDownloadPath.StartsWith(_downloadFolder, StringComparison.OrdinalIgnoreCase)
							|| _fullDownloadPath.Length == _downloadFolder.Length)
						{
							_stream.Close();
							return "";
						}

						// FileMode.Create overwrites any existing file of the same name; bytes are
						// copied one at a time until ReadByte returns -1 at end of stream.
						_fs = new FileStream(_downloadFilePath, FileMode.Create, FileAccess.Write);
						BinaryWriter _bw = new BinaryWriter(_fs);
						int _byte;
						while ((_byte = _stream.ReadByte()) != -1)
							_bw.Write(Convert.ToByte(_byte));

						_bw.Close();
						_stream.Close();

						// On success the returned path is the one built by concatenation, not the
						// normalized one used for the check.
						results = _downloadFilePath;
					}
				}
				catch (Exception)
				{
					// Any network or file error gives "", and the finally block still closes the
					// file and the response.
					return "";
				}
				finally
				{
					if (_fs != null)
						_fs.Close();
					if (_resp != null)
						_resp.Close();
				}
			}
			else
			{
				return "";
			}
			return results;
		}
	}
}
