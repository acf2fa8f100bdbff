/*
 * Sends both application emails to an in-process SMTP server and checks the single received
 * message's addresses and body.
 */
using netDumbster.smtp;
using Xunit;

namespace StudBase.Tests
{
	public class MailTests : System.IDisposable
	{
		/// <summary>
		/// A new server starts for each test instance, and the port it listens on is copied into
		/// the settings below.
		/// </summary>
		readonly SimpleSmtpServer server = SimpleSmtpServer.Start();
		readonly StudentOnlineData info = new StudentOnlineData();

		public MailTests()
		{
			// The settings are static, so these values also stay in place for later tests.
			Properties.Settings.Default.smtp_host = "localhost";
			Properties.Settings.Default.smtp_port = server.Configuration.Port;
			Properties.Settings.Default.mail_from = "priem@example.com";
			info.AddValue("FirstName", "Анна");
			info.AddValue("Email", "anna@example.com");
		}

		public void Dispose()
		{
			server.Dispose();
		}

		SmtpMessage Received()
		{
			// Fails unless exactly one message arrived, and only with one recipient.
			var mail = Assert.Single(server.ReceivedEmail);
			Assert.Equal("anna@example.com", Assert.Single(mail.ToAddresses).Address);
			Assert.Equal("priem@example.com", mail.FromAddress.Address);
			return mail;
		}

		[Fact]
		public void SendAllowMailsContractNumber()
		{
			info.AddValue("spec_name", "Программирование");
			info.AddValue("dogovor", "D-15/2026");

			Mail.SendAllow(info);

			string body = Received().MessageParts[0].BodyData;
			Assert.Contains("D-15/2026", body);
			Assert.Contains("Программирование", body);
		}

		[Fact]
		public void SendDismissMailsReason()
		{
			Mail.SendDismiss(info, "Нет копии аттестата");

			Assert.Contains("Нет копии аттестата", Received().MessageParts[0].BodyData);
		}
	}
}
