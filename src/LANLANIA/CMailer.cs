/*
 * Builds HTML notification messages for each administrator address of a task and sends them over
 * SMTP using the task's server, port and sender settings. The constructor takes the task settings
 * and a prepared report. The attach and addSubject properties must be set before SendMailToAdmins
 * is called to affect the messages. SendMailToAdmins creates one message per recipient and hands
 * it to SendMail, which sets encoding and sender, sends it, and rethrows any failure so the loop
 * can log it and move on to the next address. A wildcard matcher turns patterns with * and ? into
 * anchored, case-insensitive regexes.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.Diagnostics;


namespace LANLANIA
{
	#region
	//alerting/mailing creating/sending class
	public class CMailer
	{
		#region member variables definition
		private CTaskInfo ti = null;
		/// <summary>
		/// Prepared HTML report. When it is empty, SendMailToAdmins builds an error body from
		/// CTaskInfo.strError instead.
		/// </summary>
		private string report = "";
		//
		private string _attach = "";
		private string _reportPolicy = "";
		/// <summary>
		/// Appended after the resource admin subject text.
		/// </summary>
		private string _addSubject = "";
		//
		public string strLastError = "";
		#endregion
	  
		#region member function implementation
		public CMailer(CTaskInfo ti, string report)
		{
			this.ti = ti;
			this.report = report;
		}

		#region properties
		public string attach {
			get {
				return _attach;
			}
			set {
				_attach = value;
			}
		}

		public string reportPolicy {
			get {
				return _reportPolicy;
			}
			set {
				_reportPolicy = value;
			}
		}

		public string addSubject {
			get {
				return _addSubject;
			}
			set {
				_addSubject = value;
			}
		}

		#endregion

		//notification mailing -- message to administrator(s)
		#region notif to admins methods
		public bool SendMailToAdmins()
		{
			#region in
			bool suc = true; 
			#endregion

			#region body
			// Each address gets its own message, so a failure for one recipient does not stop
			// delivery to the rest.
			foreach(string toaddr in ti.lstAdminAddrs)
			{
				MailMessage message = new MailMessage();

				message.Subject = Properties.Resources.STR_MAIL_SUBJ_ADMIN + addSubject;
				message.IsBodyHtml = true;

				if (report.Length > 0)
					message.Body = report;
				else {
					// The error text is wrapped in the same style header and footer as a report so
					// it renders the same way.
					message.Body = Properties.Resources.STR_REPORT_STYLES_HEADER;
					message.Body = message.Body + string.Format(Properties.Resources.STR_MAIL_BODY_ERR, CTaskInfo.strError) + "<br>" + Properties.Resources.STR_MAIL_BODY_ADMIN_FOOTER;
					message.Body += Properties.Resources.STR_REPORT_STYLES_FOOTER;
				}

				if (!string.IsNullOrEmpty(attach))
				{
					Attachment attachment = new Attachment(attach);
					message.Attachments.Add(attachment);
				}

				strLastError = "";
				message.To.Clear();
				try
				{
					message.To.Add(toaddr);
					SendMail(ti, message);
				}
				catch (System.Runtime.InteropServices.COMException ex)
				{
					message.Dispose();
					suc = false;
					// The inner exception message, if any, is appended directly with no separator.
					strLastError = ex.Message + (ex.InnerException == null ? "" : ex.InnerException.Message);
					NetWrixLib.CEventLog.GetInstance().LogEvent("WRN", string.Format(Properties.Resources.STR_WRN_FAIL_NOTIF_ADMIN, toaddr, strLastError));
					Trace.TraceInformation(string.Format(Properties.Resources.STR_WRN_FAIL_NOTIF_ADMIN, toaddr, strLastError), "WRN");
				}
				catch (Exception ex)
				{
					message.Dispose();
					suc = false;
					strLastError = ex.Message + (ex.InnerException == null ? "" : ex.InnerException.Message);
					NetWrixLib.CEventLog.GetInstance().LogEvent("WRN", string.Format(Properties.Resources.STR_WRN_FAIL_NOTIF_ADMIN, toaddr, strLastError));
					Trace.TraceInformation(string.Format(Properties.Resources.STR_WRN_FAIL_NOTIF_ADMIN, toaddr, strLastError), "WRN");
				}
			}

			// The result is false when any recipient failed; strLastError and the event log tell
			// which.
			return suc;
			#endregion
		}
		#endregion

		#region send mail and wildcards methods
		//send mail
		private void SendMail(CTaskInfo ti, MailMessage message)
		{
			#region send mail
			try
			{
				SmtpClient mailClient = new SmtpClient();
                mailClient.Host = ti.strSmtpServer;
                mailClient.Port = ti.nSmtpPort;

                // SmtpClient.Timeout is in milliseconds, so 1000000 gives 1000 seconds.
                mailClient.Timeout = 1000000;
				NetworkCredential credentials = new NetworkCredential();

                mailClient.Credentials = credentials;


				message.SubjectEncoding = Encoding.UTF8;
				message.BodyEncoding = Encoding.UTF8;
                if (ti.strSmtpUser.Contains("@"))
                {
                    message.From = new MailAddress(ti.strSmtpUser);
                }
                else
                {
                    message.From = new MailAddress(ti.strSmtpUser + "@" + ti.strDomainName);
                }
                
				mailClient.Send(message);

				message.Dispose();
			}
			catch (Exception e)
			{
				Trace.TraceError("SendMail: " + e.ToString());
				// Rethrown after tracing so SendMailToAdmins can record the failure for this
				// recipient and continue.
				throw;
			}
			#endregion
		}

		//checks whether a string matches any of the wildcard patterns
		private bool IsInWildcards(string searchedStr, ArrayList wildcards)
		{
			foreach (string wldcrd in wildcards)
			{
				string pat = wldcrd;
				pat = pat.Trim();
				// Turn the pattern into a regex pattern.       
				pat = pat.Replace(".", "\\.");
				pat = pat.Replace("*", ".*");
				pat = pat.Replace("?", ".?");
				// A blank or whitespace-only pattern matches any string.
				if (pat.Length == 0) pat = ".*";
				// Try to match the whole string against the pattern.
				if (Regex.IsMatch(searchedStr, "^" + pat + "$", RegexOptions.IgnoreCase))
				{
					return true;
				}
			}
			return false;
		} 
		#endregion
		#endregion
	} 
	#endregion
}
