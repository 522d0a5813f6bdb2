using System;
using System.Net.Mail;
using System.Net;
using NetWrixLib;
using System.Text;
using LANLANIA;

/// <summary>
/// Sends one message per admin address and logs each failed send, so the other addresses are still
/// tried.
/// </summary>
sealed public class AdminMailer
{
	// Declare private variables
	CTaskInfo oTaskInfo;
	string strMessage;

	string strExtraInfo;

	/// <summary>
	/// Used as one file path for the attachment. Null or empty means no attachment is added.
	/// </summary>
	string strAttachmentPath = string.Empty;
	string strSubjectSuffix = string.Empty;
	public string errorMessage = string.Empty;

	// Define public constructor for class
	public AdminMailer(CTaskInfo taskInfo, string message)
	{
		oTaskInfo = taskInfo;
		strMessage = message;
	}

	public string GetAttachmentPath()
	{
		return strAttachmentPath;
	}

	// Define SetAttachmentPath public method
	public void SetAttachmentPath(string attachmentPath)
	{
		strAttachmentPath = attachmentPath;
	}

	// Define GetExtraInfo public method
	public string GetExtraInfo()
	{
		return strExtraInfo;
	}

	// Define set method for the extra info
	public void SetExtraInfo(string extraInfo)
	{
		strExtraInfo = extraInfo;
	}

	// Define GetSubjectSuffix public method
	public string GetSubjectSuffix()
	{
		return strSubjectSuffix;
	}

	// Define SetSubjectSuffix public method
	public void SetSubjectSuffix(string subjectSuffix)
	{
		strSubjectSuffix = subjectSuffix;
	}

	// Define SendToAdmins public method
	public bool SendToAdmins()
	{
		MailMessage oMSG;
		Attachment oMailAttachment;

		// Loop through all Email Addresses
		foreach (string strTempSMTPAddr in oTaskInfo.lstAdminAddrs) {

			// Create MailMessage
			oMSG = new MailMessage();

			// Set MSG Subject,Core Text and other settings
			oMSG.Subject = AppResources.ResourceText067() + GetSubjectSuffix();
			oMSG.IsBodyHtml = true;

			// A null message throws here, before any address is tried. An empty message selects
			// the default body.
			if (strMessage.Length > 0) {
				// Using HTML, send from variable body
				oMSG.Body = strMessage;
			} else {
				// Using HTML, build default html body
				oMSG.Body = AppResources.ResourceText083();
				// Puts the shared CTaskInfo.strError into the format placeholder of the default
				// body.
				oMSG.Body = oMSG.Body + string.Format(AppResources.ResourceText053(), CTaskInfo.strError) + "\r\n" + AppResources.ResourceText050();
				oMSG.Body += AppResources.ResourceText082();
			}

			// If an attachment path is set
			if (!string.IsNullOrEmpty(GetAttachmentPath())) {
				// Create Attachment
				oMailAttachment = new Attachment(GetAttachmentPath());

				// Add to message
				oMSG.Attachments.Add(oMailAttachment);
			}

			// Reset for each address, so after the loop it holds only the last address's error, or
			// empty if that send succeeded.
			errorMessage = string.Empty;
			oMSG.To.Clear();
			try {
				// Add Admin
				oMSG.To.Add(strTempSMTPAddr);

				// Send Mail Message to SMTP Server
				SendMessageToMailServer(oTaskInfo, oMSG);
			} catch (System.Runtime.InteropServices.COMException smtpEx) {
				oMSG.Dispose();
				errorMessage = smtpEx.Message + (smtpEx.InnerException != null ? smtpEx.InnerException.Message : string.Empty);
				CEventLog.GetInstance().LogEvent("LANLANIAMail", string.Format(AppResources.ResourceText103(), strTempSMTPAddr, errorMessage));
				System.Diagnostics.Trace.TraceInformation(string.Format(AppResources.ResourceText103(), strTempSMTPAddr, errorMessage), "LANLANIAMail");
			} catch (Exception ex) {
				oMSG.Dispose();
				errorMessage = ex.Message + (ex.InnerException != null ? ex.InnerException.Message : string.Empty);
				CEventLog.GetInstance().LogEvent("LANLANIAMail", string.Format(AppResources.ResourceText103(), strTempSMTPAddr, errorMessage));
				System.Diagnostics.Trace.TraceInformation(string.Format(AppResources.ResourceText103(), strTempSMTPAddr, errorMessage), "LANLANIAMail");
			}
		}

		// Always true, even when every send failed. Callers can see failures only through
		// errorMessage.
		return true;
	}

	private void SendMessageToMailServer(CTaskInfo oTaskInfo, MailMessage oMSG)
	{
		try {
			// Create SMTP Client
			SmtpClient oSMTP = new SmtpClient();

			oSMTP.Host = oTaskInfo.strSmtpServer;
			oSMTP.Port = oTaskInfo.nSmtpPort;
			// Set Timeout to 1000000 ms
			oSMTP.Timeout = 1000000;

			NetworkCredential credentials = new NetworkCredential();

			oSMTP.Credentials = credentials;
			//Best to use UTF8 to support all Euro & other language characters
			oMSG.SubjectEncoding = System.Text.Encoding.UTF8;
			//The BodyEncoding is always best to be set, otherwise weird issues arise with quoted-printable and our message text values
			oMSG.BodyEncoding = System.Text.Encoding.UTF8;

			// Support for username with or without domain name
			if (oTaskInfo.strSmtpUser.Contains("@")) {
				oMSG.From = new MailAddress(oTaskInfo.strSmtpUser);
			} else {
				oMSG.From = new MailAddress(oTaskInfo.strSmtpUser + "@" + oTaskInfo.strDomainName);
			}

			oSMTP.Send(oMSG);

			oMSG.Dispose();
		} catch (Exception ex) {
			System.Diagnostics.Trace.TraceError(ResourceStrings.ResolveString(429113922) + ex.ToString());
			// Rethrows so SendToAdmins can log the failed address and go on to the next one.
			throw;
		}
	}
}
