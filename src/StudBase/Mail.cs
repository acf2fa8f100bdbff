/*
 * Builds and sends the acceptance or rejection email for an online application. SendAllow and
 * SendDismiss compose the body from StudentOnlineData values, and Send prefixes a greeting and
 * delivers the message through SMTP to the applicant's Email value, using the host, port and
 * sender from settings.
 */
using System.Net.Mail;

namespace StudBase
{
	// Письма абитуриенту о решении по онлайн заявке
	static class Mail
	{
		public static void SendAllow(StudentOnlineData info)
		{
			Send(info, "Заявление принято",
				"Ваше заявление о приеме утверждено.\n" +
				"Специальность: " + info.GetValue("spec_name") + "\n" +
				"Номер договора: " + info.GetValue("dogovor"));
		}

		public static void SendDismiss(StudentOnlineData info, string reason)
		{
			Send(info, "Заявление отклонено",
				"Ваше заявление о приеме отклонено.\n" +
				"Причина: " + reason);
		}

		static void Send(StudentOnlineData info, string subject, string body)
		{
			body = "Здравствуйте, " + info.GetValue("FirstName") + " " + info.GetValue("SecondName") + "!\n" + body;
			using (var client = new SmtpClient(Properties.Settings.Default.smtp_host, Properties.Settings.Default.smtp_port))
			using (var message = new MailMessage(Properties.Settings.Default.mail_from, info.GetValue("Email"), subject, body))
			{
				client.Send(message);
			}
		}
	}
}
